/*
 * Maps a SQLite join row that pairs ID_KITPROM, indexed for lookups by that id, with an
 * ID_ESTOQUELOC.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMESTLOC : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMESTLOC_ID { get; set; }

        [Indexed]
        public Guid ID_KITPROM { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
    }
};
