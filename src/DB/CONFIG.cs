/*
 * Maps a SQLite row that pairs a DESCRICAO of up to 60 characters with a VALOR text of up to 500
 * characters, keyed by a Guid.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class CONFIG : SQLiteObject
    {
        [PrimaryKey]
        [AutoIncrement]
        public Guid CONFIG_ID { get; set; }

        [MaxLength(60)]
        public string DESCRICAO { get; set; }

        [MaxLength(500)]
        public string VALOR { get; set; }
    }
};
