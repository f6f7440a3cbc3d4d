/*
 * Maps a SQLite table pairing two ID_PRODSUBGRUPO values under one ID_PEDPRODOPERACAO; where
 * PRDGBLQPRDG scopes its pair by ID_ESTOQUELOC, this table scopes it by that column instead.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDSGBLQPRDSG : SQLiteObject
    { 
        [SQLite.PrimaryKey]
        public Guid PRDSGBLQPRDSG_ID { get; set; }
        public Guid ID_PRODSUBGRUPO1 { get; set; }
        public Guid ID_PRODSUBGRUPO2 { get; set; }
        public Guid ID_PEDPRODOPERACAO { get; set; }
    }
}
