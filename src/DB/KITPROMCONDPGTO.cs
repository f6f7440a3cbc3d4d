/*
 * Maps a SQLite join row that pairs ID_KITPROM with ID_COND_PGTO, both Guids, under its own Guid
 * key.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMCONDPGTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMCONDPGTO_ID { get; set; }

        public Guid ID_KITPROM { get; set; }

        public Guid ID_COND_PGTO { get; set; }
    }
};
