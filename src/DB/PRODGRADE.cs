/*
 * Maps a SQLite table whose rows have a DESCRICAO and twenty numbered label columns, DESC_1 to
 * DESC_20, each declared with a 30-character length. The slots are fixed columns, not child rows.
 * Every row therefore holds all twenty, filled or not, and a twenty-first slot would need a new
 * property and a schema change.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRODGRADE : SQLiteObject
    {
        [PrimaryKey]
        public Guid PRODGRADE_ID { get; set; }
        /// <summary>
        /// MaxLength(30) on this and each DESC_n column sets the declared length in the generated
        /// column type.
        /// </summary>
        [MaxLength(30)]
        public string DESCRICAO { get; set; }
        [MaxLength(30)]
        public string DESC_1 { get; set; }
        [MaxLength(30)]
        public string DESC_2 { get; set; }
        [MaxLength(30)]
        public string DESC_3 { get; set; }
        [MaxLength(30)]
        public string DESC_4 { get; set; }
        [MaxLength(30)]
        public string DESC_5 { get; set; }
        [MaxLength(30)]
        public string DESC_6 { get; set; }
        [MaxLength(30)]
        public string DESC_7 { get; set; }
        [MaxLength(30)]
        public string DESC_8 { get; set; }
        [MaxLength(30)]
        public string DESC_9 { get; set; }
        [MaxLength(30)]
        public string DESC_10 { get; set; }
        [MaxLength(30)]
        public string DESC_11 { get; set; }
        [MaxLength(30)]
        public string DESC_12 { get; set; }
        [MaxLength(30)]
        public string DESC_13 { get; set; }
        [MaxLength(30)]
        public string DESC_14 { get; set; }
        [MaxLength(30)]
        public string DESC_15 { get; set; }
        [MaxLength(30)]
        public string DESC_16 { get; set; }
        [MaxLength(30)]
        public string DESC_17 { get; set; }
        [MaxLength(30)]
        public string DESC_18 { get; set; }
        [MaxLength(30)]
        public string DESC_19 { get; set; }
        [MaxLength(30)]
        public string DESC_20 { get; set; }
    }
}
