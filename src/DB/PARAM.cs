/*
 * Holds one labelled setting that has both a decimal VNUM and a text VSTR value.
 */
using commerce.Resources;
using SQLite;
using System;

namespace commerce.DB
{
    public class PARAM : SQLiteObject
    {
        [PrimaryKey]
        public System.Guid PARAM_ID { get; set; }
        /// <summary>
        /// The SQL column is named PARAM, not PARAM_DESC, so raw queries must use PARAM.
        /// </summary>
        [MaxLength(40)]
        [Column("PARAM")]
        public string PARAM_DESC { get; set; }

        public decimal VNUM { get; set; }

        [MaxLength(500)]
        public string VSTR { get; set; }
    }
}
