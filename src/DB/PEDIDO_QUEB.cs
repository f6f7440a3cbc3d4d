/*
 * SQLite-net table keyed by PEDIDOQUEB_ID that records an ID_CLIENTE, a DATA and an ID_PEDIDO
 * Guid.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PEDIDO_QUEB : SQLiteObject
    {
        [PrimaryKey]
        public Guid PEDIDOQUEB_ID { get; set; }
        public Guid ID_CLIENTE { get; set; }
        public DateTime DATA { get; set; }
        public Guid ID_PEDIDO { get; set; }
    }
}
