/*
 * Maps a SQLite row keyed by a Guid that holds twenty decimal quantity columns, QNT_1 to QNT_20,
 * for an ID_PRODUTO and ID_ESTOQUELOC pair.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class ESTOQUEGRADE : SQLiteObject
    {
        [PrimaryKey]
        public Guid ESTOQUEGRADE_ID { get; set; }
        public Guid ID_PRODUTO { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }

        /// <summary>
        /// The quantities are fixed numbered columns, not child rows, so there are exactly twenty
        /// slots. Code that walks through them must name each property, and a slot that was never
        /// set reads as 0.
        /// </summary>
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
};
