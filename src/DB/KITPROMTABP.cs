/*
 * Maps a SQLite join row that pairs ID_KITPROM, indexed for lookups by that id, with an
 * ID_TABPRECO.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMTABP : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMTABP_ID { get; set; }

        [Indexed]
        public Guid ID_KITPROM { get; set; }
        public Guid ID_TABPRECO { get; set; }
    }
};
