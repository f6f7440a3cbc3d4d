/*
 * Maps a SQLite row keyed by a Guid that pairs a NOME of up to 20 characters with a decimal VALOR.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class IMPOSTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid IMPOSTO_ID { get; set; }

        [MaxLength(20)]
        public string NOME { get; set; }

        public decimal VALOR { get; set; }
    }
};
