/*
 * SQLite-net table holding a VALOR and a DATA for a given ID_PEDIDO and SUBPEDIDO number.
 */
using commerce.Resources;
using commerce.Util;
using System;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    public class PEDIDO_PARCELA : SQLiteObject
    {
        [PrimaryKey]
        public Guid PEDIDO_PARCELA_ID { get; set; }
        public Guid ID_PEDIDO { get; set; }
        /// <summary>
        /// Only PEDIDO_PARCELA_ID is unique, so nothing here limits rows to one per ID_PEDIDO and
        /// SUBPEDIDO.
        /// </summary>
        public int SUBPEDIDO { get; set; }
        public DateTime DATA { get; set; }
        public decimal VALOR { get; set; }

        // Column names, under which PedidoParcela notifies its changes.
        public const string DATAColumn = nameof(DATA), VALORColumn = nameof(VALOR), SUBPEDIDOColumn = nameof(SUBPEDIDO);
    }
}
