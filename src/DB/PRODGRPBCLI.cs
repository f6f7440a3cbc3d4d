/*
 * Maps a SQLite table of rows pairing ID_PRODGRUPO with ID_CLIENTE, each keyed by its own Guid.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRODGRPBCLI : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRODGRPBCLI_ID { get; set; }
        public Guid ID_PRODGRUPO { get; set; }
        public Guid ID_CLIENTE { get; set; }
    }
}
