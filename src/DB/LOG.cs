/*
 * Maps a SQLite row whose Guid key is marked AutoIncrement, holding a DATA timestamp and a TEXTO
 * of up to 500 characters.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class LOG : SQLiteObject
    {
        [PrimaryKey]
        [AutoIncrement]
        public Guid LOG_ID { get; set; }
        public DateTime DATA { get; set; }

        [MaxLength(500)]
        public string TEXTO { get; set; }
    }
}
