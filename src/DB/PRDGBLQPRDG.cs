/*
 * Maps a SQLite table pairing two ID_PRODGRUPO values with an ID_ESTOQUELOC, one Guid-keyed row
 * per pairing.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDGBLQPRDG : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRDGBLQPRDG_ID { get; set; }
        public Guid ID_PRODGRUPO1 { get; set; }
        public Guid ID_PRODGRUPO2 { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
    }
}
