/*
 * SQLite-net table keyed by PEDIDOSUG_ID that pairs an ID_CLIENTE with an ID_PRODUTO and holds
 * decimal QUANT and BONIF amounts; nothing declared makes that pair unique.
 */
using commerce.Resources;
using commerce.Util;
using System;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    public class PEDIDO_SUG : SQLiteObject
    {
        [PrimaryKey]
        public Guid PEDIDOSUG_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }
        public Guid ID_PRODUTO { get; set; }
        public decimal QUANT { get; set; }
        public decimal BONIF { get; set; }
    }
}
