/*
 * Maps a SQLite row keyed by HOLDING_ID that holds only a NOME of up to 50 characters.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class HOLDING : SQLiteObject
    {
        [PrimaryKey]
        public Guid HOLDING_ID { get; set; }

        [MaxLength(50)]
        public string NOME { get; set; }
    }
};
