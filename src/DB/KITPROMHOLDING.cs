/*
 * Maps a SQLite join row that pairs ID_KITPROM with ID_HOLDING; neither column is indexed.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMHOLDING : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMHOLDING_ID { get; set; }
        public Guid ID_KITPROM { get; set; }
        public Guid ID_HOLDING { get; set; }
    }
};
