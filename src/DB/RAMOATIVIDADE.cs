/*
 * Maps a lookup row with a Guid key and a description of at most 60 characters.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class RAMOATIVIDADE : SQLiteObject
    {
        [PrimaryKey]
        public Guid RAMOATIVIDADE_ID { get; set; }

        [MaxLength(60)]
        public string DESCRICAO { get; set; }
    }
}
