/*
 * Maps a SQLite table of rows pairing ID_PRODGRUPO with a CIDADE name.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDGRPBCID : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRDGRPBCID_ID { get; set; }
        public Guid ID_PRODGRUPO { get; set; }
        /// <summary>
        /// MaxLength(100) sets the declared length in the generated column type.
        /// </summary>
        [SQLite.MaxLength(100)]
        public string CIDADE { get; set; }
    }
}
