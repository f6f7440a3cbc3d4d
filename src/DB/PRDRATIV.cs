/*
 * Maps a SQLite table of rows pairing ID_PRODUTO with ID_RAMOATIVIDADE, each keyed by its own
 * Guid.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDRATIV : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRDRATIV_ID { get; set; }
        public Guid ID_PRODUTO { get; set; }
        public Guid ID_RAMOATIVIDADE { get; set; }
    }
}
