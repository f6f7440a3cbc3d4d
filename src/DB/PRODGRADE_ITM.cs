/*
 * Maps a SQLite table of rows for an ID_PRODUTO, each with a DESCRICAO of up to 30 characters and
 * twenty decimal columns, QNT_1 to QNT_20. As with the DESC_n columns of PRODGRADE, these are
 * fixed columns, so a row always stores all twenty values, and adding a slot means adding a
 * property.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRODGRADE_ITM : SQLiteObject
    {
        [PrimaryKey]
        public Guid PRODGRADEITM_ID { get; set; }
        /// <summary>
        /// This index lets a lookup find the rows for one ID_PRODUTO without scanning the whole
        /// table.
        /// </summary>
        [Indexed]
        public Guid ID_PRODUTO { get; set; }
        [MaxLength(30)]
        public string DESCRICAO { get; set; }
        public decimal QNT_1 { get; set; }
        public decimal QNT_2 { get; set; }
        public decimal QNT_3 { get; set; }
        public decimal QNT_4 { get; set; }
        public decimal QNT_5 { get; set; }
        public decimal QNT_6 { get; set; }
        public decimal QNT_7 { get; set; }
        public decimal QNT_8 { get; set; }
        public decimal QNT_9 { get; set; }
        public decimal QNT_10 { get; set; }
        public decimal QNT_11 { get; set; }
        public decimal QNT_12 { get; set; }
        public decimal QNT_13 { get; set; }
        public decimal QNT_14 { get; set; }
        public decimal QNT_15 { get; set; }
        public decimal QNT_16 { get; set; }
        public decimal QNT_17 { get; set; }
        public decimal QNT_18 { get; set; }
        public decimal QNT_19 { get; set; }
        public decimal QNT_20 { get; set; }
    }
}
