/*
 * Maps a SQLite table linking ID_COND_PGTO and ID_PRODGRPESP, with a decimal QUANT, to an
 * ID_TABPRECO and ID_ESTOQUELOC; unlike PRDGBCPGTO, its ID_TABPRECO has no index.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDGE_CPGTO : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRDGE_CPGTO_ID { get; set; }
        public Guid ID_COND_PGTO { get; set; }
        public Guid ID_PRODGRPESP { get; set; }
        public decimal QUANT { get; set; }
        public Guid ID_TABPRECO { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
    }
}
