/*
 * Maps a SQLite table of rows that tie ID_COND_PGTO, ID_PRODGRUPO, ID_TABPRECO and ID_ESTOQUELOC
 * to a decimal VLRMBLQ, each row keyed by its own Guid.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDGBCPGTO : SQLiteObject
    {
        
        [SQLite.PrimaryKey]
        public Guid PRDGBCPGTO_ID { get; set; }
        public Guid ID_COND_PGTO { get; set; }
        public Guid ID_PRODGRUPO { get; set; }
        /// <summary>
        /// This single-column index serves lookups filtered by ID_TABPRECO; the other reference
        /// columns carry no index.
        /// </summary>
        [SQLite.Indexed]
        public Guid ID_TABPRECO { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
        public decimal VLRMBLQ { get; set; }

    }
}
