/*
 * Maps a report definition row: a type, a name, and table, id and column names for a filter and
 * for a grouping. Column names, types and sizes are each packed into one string of up to 100
 * characters. RELAT_ITM rows point back to it through ID_RELAT.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class RELAT : SQLiteObject
    {
        [PrimaryKey]
        public Guid RELAT_ID { get; set; }

        public int TIPO { get; set; }

        [MaxLength(80)]
        public string NOME { get; set; }

        [MaxLength(50)]
        public string TAB_FILT { get; set; }

        [MaxLength(50)]
        public string ID_FILT { get; set; }
        
        [MaxLength(50)]
        public string COL_FILT { get; set; }

        [MaxLength(50)]
        public string TAB_AGRP { get; set; }

        [MaxLength(50)]
        public string ID_AGRP { get; set; }

        [MaxLength(50)]
        public string COL_AGRP { get; set; }

        [MaxLength(100)]
        public string NOM_COLS { get; set; }

        [MaxLength(100)]
        public string TIPO_COLS { get; set; }

        [MaxLength(100)]
        public string TAM_COLS { get; set; }

        public int BUSCA { get; set; }
    }
}
