/*
 * Maps a SQLite join row that pairs ID_KITPROM with ID_ZONA; neither column is indexed.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMZONA : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMZONA_ID { get; set; }

        public Guid ID_KITPROM { get; set; }
        public Guid ID_ZONA { get; set; }
    }
};
