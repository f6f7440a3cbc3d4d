/*
 * Maps a SQLite table of rows pairing ID_PRODGRUPO with ID_CLICONCEITO, each keyed by its own
 * Guid.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDGRPCCONC : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRDGRPCCONC_ID { get; set; }
        public Guid ID_PRODGRUPO { get; set; }
        public Guid ID_CLICONCEITO { get; set; }
    }
}
