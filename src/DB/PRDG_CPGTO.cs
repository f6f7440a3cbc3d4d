/*
 * Maps a SQLite table linking ID_COND_PGTO to ID_PRODGRUPO with a QUANT, an ID_TABPRECO, an
 * ID_ESTOQUELOC and two bool columns, EXIGETODOSGRUPOS and IGNORAORDEM.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDG_CPGTO : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRDG_CPGTO_ID { get; set; }
        public Guid ID_COND_PGTO { get; set; }
        public Guid ID_PRODGRUPO { get; set; }
        public decimal QUANT { get; set; }
        public Guid ID_TABPRECO { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
        /// <summary>
        /// sqlite-net stores bool properties as integer columns holding 0 or 1.
        /// </summary>
        public bool EXIGETODOSGRUPOS { get; set; }
        public bool IGNORAORDEM { get; set; }
    }
}
