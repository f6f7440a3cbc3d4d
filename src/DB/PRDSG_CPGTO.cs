/*
 * Maps a SQLite table linking ID_COND_PGTO to ID_PRODSUBGRUPO with a QUANT, an ID_TABPRECO, an
 * ID_ESTOQUELOC and the EXIGETODOSGRUPOS and IGNORAORDEM flags.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDSG_CPGTO : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRDSG_CPGTO_ID { get; set; }
        public Guid ID_COND_PGTO { get; set; }
        /// <summary>
        /// PRDG_CPGTO has the same columns, with ID_PRODGRUPO in this column's place.
        /// </summary>
        public Guid ID_PRODSUBGRUPO { get; set; }
        public decimal QUANT { get; set; }
        public Guid ID_TABPRECO { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
        public bool EXIGETODOSGRUPOS { get; set; }
        public bool IGNORAORDEM { get; set; }
    }
}
