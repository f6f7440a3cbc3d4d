/*
 * Maps a SQLite table of rows pairing ID_PRODSUBGRUPO with ID_CLICONCEITO.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDSUBGCCONC : SQLiteObject
    {
        /// <summary>
        /// The key column takes the property's name, PRDCONC_ID, and queries must use that name.
        /// </summary>
        [SQLite.PrimaryKey]
        public Guid PRDCONC_ID { get; set; }
        public Guid ID_PRODSUBGRUPO { get; set; }
        public Guid ID_CLICONCEITO { get; set; }
    }

}
