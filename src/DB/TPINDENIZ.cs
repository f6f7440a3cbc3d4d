/*
 * Maps a type lookup row with a description of up to 100 characters and an integer COR.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class TPINDENIZ : SQLiteObject
    {
        [PrimaryKey]
        public Guid TPINDENIZ_ID { get; set; }

        [MaxLength(100)]
        public string DESCRICAO { get; set; }

        public int COR { get; set; }
    }
}
