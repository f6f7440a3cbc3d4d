/*
 * Maps a SQLite row keyed by a Guid with an integer TIPO, a range from DTINI to DTFIM, the
 * integers LIMITAR_COTA and METADIARIA, and a DESCRICAO of up to 200 characters.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class META : SQLiteObject
    {
        [PrimaryKey]
        public Guid META_ID { get; set; }
        public Int32 TIPO { get; set; }
        public DateTime DTINI { get; set; }
        public DateTime DTFIM { get; set; }
        public Int32 LIMITAR_COTA { get; set; }
        public Int32 METADIARIA { get; set; }

        [MaxLength(200)]
        public string DESCRICAO { get; set; }
    }
};
