/*
 * Maps a SQLite row keyed by a Guid that holds a decimal ESTOQUE for an ID_KITPROM.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMEST : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMEST_ID { get; set; }

        public Guid ID_KITPROM { get; set; }

        [MaxLength(8)]
        public decimal ESTOQUE { get; set; }
    }
};
