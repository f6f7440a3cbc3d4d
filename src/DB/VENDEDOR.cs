/*
 * SQLite row keyed by VENDEDOR_ID, with a NOME of up to 100 characters and a decimal FLEX.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class VENDEDOR : SQLiteObject
    {
        [PrimaryKey]
        public Guid VENDEDOR_ID { get; set; }

        [MaxLength(100)]
        public string NOME { get; set; }
        public decimal FLEX { get; set; }
    }
}
