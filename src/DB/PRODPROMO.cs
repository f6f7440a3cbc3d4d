/*
 * Maps a SQLite table of rows pairing ID_PROD with ID_TBPRO, each keyed by its own Guid.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class PRODPROMO : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRODPROMO_ID { get; set; }
        public Guid ID_PROD { get; set; }
        public Guid ID_TBPRO { get; set; }

    }
}
