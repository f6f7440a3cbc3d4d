/*
 * Maps a SQLite table of rows with a DESCRICAO of up to 100 characters and an integer ORDEM.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRODCOLECAO : SQLiteObject
    {
        [PrimaryKey]
        public Guid PRODCOLECAO_ID { get; set; }
        [MaxLength(100)]
        public string DESCRICAO { get; set; }
        public int ORDEM { get; set; }
    }
}
