/*
 * SQLite row pairing a CHAVE Guid with a DATA date, keyed by CHAVELIB_ID.
 */
using System;

namespace commerce.DB
{
    public class CHAVELIB : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid CHAVELIB_ID { get; set; }
        public DateTime DATA { get; set; }
        public Guid CHAVE { get; set; }
    }
}
