/*
 * Maps a SQLite table of rows pairing ID_PRODGRUPO with ID_RAMOATIVIDADE, each keyed by its own
 * Guid.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDGRPRATIV : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRDGRPRATIV_ID { get; set; }
        public Guid ID_PRODGRUPO { get; set; }
        public Guid ID_RAMOATIVIDADE { get; set; }
    }
}
