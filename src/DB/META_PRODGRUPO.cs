/*
 * Maps a SQLite join row that pairs ID_META with ID_PRODGRUPO; neither column is indexed.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class META_PRODGRUPO : SQLiteObject
    {
        [PrimaryKey]
        public Guid META_PRODGRUPO_ID { get; set; }
        public Guid ID_META { get; set; }
        public Guid ID_PRODGRUPO { get; set; }

    }
};
