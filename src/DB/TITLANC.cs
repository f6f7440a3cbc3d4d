/*
 * Maps one entry against a bill: the TITULO id, a carrier id, a date and an amount.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class TITLANC : SQLiteObject
    {
        [PrimaryKey]
        public Guid TITLANC_ID { get; set; }

        public Guid ID_TITULO { get; set; }

        public Guid ID_PORTADOR { get; set; }

        public DateTime DATA { get; set; }

        public decimal VALOR { get; set; }
    }
}
