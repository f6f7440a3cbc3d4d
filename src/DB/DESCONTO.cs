/*
 * Maps a SQLite row keyed by a Guid that pairs a decimal FATOR with a DESCRICAO of up to 30
 * characters.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class DESCONTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid DESCONTO_ID { get; set; }
        public decimal FATOR { get; set; }

        [MaxLength(30)]
        public string DESCRICAO { get; set; }
    }
};
