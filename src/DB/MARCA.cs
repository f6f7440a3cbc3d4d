/*
 * Maps a SQLite row keyed by a Guid with a DESCRICAO of up to 50 characters and two integers,
 * MINFOTOS and ORDEM.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class MARCA : SQLiteObject
    {
        [PrimaryKey]
        public Guid MARCA_ID { get; set; }

        [MaxLength(50)]
        public string DESCRICAO { get; set; }
        public int MINFOTOS { get; set; }
        public int ORDEM { get; set; }
    }
};
