/*
 * Maps a SQLite table of rows pairing ID_PRODUTO with ID_CLICONCEITO, each row keyed by its own
 * Guid.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDCCONC : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRDCCONC_ID { get; set; }
        public Guid ID_PRODUTO { get; set; }
        public Guid ID_CLICONCEITO { get; set; }
    }
}
