/*
 * Maps a SQLite join row that pairs ID_KITPROM with ID_RAMOATIV under its own Guid key.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMRAMOATIV : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMRAMOATIV_ID { get; set; }

        public Guid ID_KITPROM { get; set; }
        public Guid ID_RAMOATIV { get; set; }

    }
};
