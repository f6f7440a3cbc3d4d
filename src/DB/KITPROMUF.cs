/*
 * Maps a SQLite row that pairs ID_KITPROM, indexed for lookups by that id, with an ID_UF and a
 * CIDADE of up to 100 characters.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMUF : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMUF_ID { get; set; }

        [Indexed]
        public Guid ID_KITPROM { get; set; }

        public Guid ID_UF { get; set; }

        [MaxLength(100)]
        public string CIDADE { get; set; }
    }
};
