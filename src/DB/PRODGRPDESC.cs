/*
 * Maps a SQLite table of dated rows for an ID_PRODGRUPO that carry DESCMAX, QNTMIN and ACRESCMAX,
 * scoped by ID_ESTOQUELOC, ID_TABPRECO, ID_UF and ID_PRODORIGEM.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRODGRPDESC : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRODGRPDESC_ID { get; set; }
        public Guid ID_PRODGRUPO { get; set; }
        /// <summary>
        /// The composite index runs ID_ESTOQUELOC, ID_TABPRECO, ID_UF. A filter on ID_ESTOQUELOC,
        /// on it plus ID_TABPRECO, or on all three can use it. A filter on ID_TABPRECO or ID_UF
        /// without ID_ESTOQUELOC cannot use it as a leading prefix.
        /// </summary>
        [SQLite.Indexed("IX_PRODGRPDESC_ID_ESTOQUELOC_ID_TABPRECO_ID_UF", 1)]
        public Guid ID_ESTOQUELOC { get; set; }
        [SQLite.Indexed("IX_PRODGRPDESC_ID_ESTOQUELOC_ID_TABPRECO_ID_UF", 2)]
        public Guid ID_TABPRECO { get; set; }
        [SQLite.Indexed("IX_PRODGRPDESC_ID_ESTOQUELOC_ID_TABPRECO_ID_UF", 3)]
        public Guid ID_UF { get; set; }
        public Guid ID_PRODORIGEM { get; set; }
        public DateTime DATA_INI { get; set; }
        public DateTime DATA_FIM { get; set; }
        public decimal DESCMAX { get; set; }
        public decimal QNTMIN { get; set; }
        public decimal ACRESCMAX { get; set; }
    }
}
