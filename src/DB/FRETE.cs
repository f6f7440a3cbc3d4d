/*
 * Maps a SQLite row keyed by a Guid that holds a DESCRICAO of up to 30 characters and two
 * decimals, FATOR and VALOR.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class FRETE : SQLiteObject
    {
        [PrimaryKey]
        public Guid FRETE_ID { get; set; }

        [MaxLength(30)]
        public string DESCRICAO { get; set; }

        public decimal FATOR { get; set; }
        public decimal VALOR { get; set; }
    }
};
