/*
 * Maps a SQLite row keyed by a Guid under an ID_INDENIZ, with a CODIGO, a DESCRICAO and decimal
 * QUANTIDADE, PRECOUNIT and SUBTOTAL.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class INDENIZITM : SQLiteObject
    {
        [PrimaryKey]
        public Guid INDENIZITM_ID { get; set; }
        public Guid ID_INDENIZ { get; set; }

        [MaxLength(20)]
        public string CODIGO { get; set; }

        [MaxLength(200)]
        public string DESCRICAO { get; set; }
        public decimal QUANTIDADE { get; set; }
        public decimal PRECOUNIT { get; set; }
        /// <summary>
        /// SUBTOTAL is stored, not computed, so nothing here keeps it equal to QUANTIDADE times
        /// PRECOUNIT; the code that writes the row sets it.
        /// </summary>
        public decimal SUBTOTAL { get; set; }
    }
};
