/*
 * Maps a SQLite row keyed by FLASHCANAL_ID with a DESCRICAO of up to 60 characters.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class FLASHCANAL : SQLiteObject
    {
        [PrimaryKey]
        public Guid FLASHCANAL_ID { get; set; }

        [MaxLength(60)]
        public string DESCRICAO { get; set; }
    }
};
