/*
 * SQLite-net table keyed by PEDCARRINHO_ID that records an ID_CLIENTE, a DATA timestamp and an OBS
 * note declared MaxLength 500.
 */
using commerce.Models.Sistema;
using commerce.Util;
using SQLite;
using System;

namespace commerce.DB
{
    public class PEDCARRINHO : SQLiteObject
    {
        [PrimaryKey]
        public Guid PEDCARRINHO_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }

        public DateTime DATA { get; set; }

        [MaxLength(500)]
        public string OBS { get; set; }
    }
}
