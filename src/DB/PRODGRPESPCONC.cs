/*
 * Maps a SQLite table that gives each ID_PRODGRPESP and ID_CLICONCEITO pair several decimal
 * minimums and integer settings.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRODGRPESPCONC : SQLiteObject
    {
        /// <summary>
        /// The key column takes the property's name exactly as spelt, PRODGRPESPONC_ID, and queries
        /// must match it.
        /// </summary>
        [SQLite.PrimaryKey]
        public Guid PRODGRPESPONC_ID { get; set; }
        public Guid ID_PRODGRPESP { get; set; }
        public Guid ID_CLICONCEITO { get; set; }
        public decimal COBERTURAMULTMIN { get; set; }
        public decimal QTDMINOBRIGATORIA { get; set; }
        public int REQUEROUTROGRUPOESPECIAL { get; set; }
        public int OBRIGATORIO { get; set; }
        public int REQVALIDTODOSGRPESP { get; set; }
        public decimal VALORMINOBRIGATORIO { get; set; }
    }
}
