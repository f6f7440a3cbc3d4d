/*
 * Maps a SQLite row keyed by ESTOQUELOC_ID, the same key name that ESTOQUELOC uses, with a
 * DESCRICAO of up to 60 characters.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class ESTOQUELOC_INAT : SQLiteObject
    {
        [PrimaryKey]
        public Guid ESTOQUELOC_ID { get; set; }

        [MaxLength(60)]
        public string DESCRICAO { get; set; }
    }
};
