/*
 * Maps a link from a representative to a payment condition, carrying a quantity, a price table and
 * a stock location under its own Guid key.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class REPRES_CPGTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid REPRES_CPGTO_ID { get; set; }

        public Guid ID_COND_PGTO { get; set; }

        public Guid ID_REPRES { get; set; }

        public decimal QUANT { get; set; }

        public Guid ID_TABPRECO { get; set; }

        public Guid ID_ESTOQUELOC { get; set; }
    }
}
