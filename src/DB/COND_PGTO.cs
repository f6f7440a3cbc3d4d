/*
 * Maps one SQLite row keyed by a Guid, with integer and decimal columns, length-capped text,
 * boolean flags and a date. A computed property that is not stored builds display text from
 * DESCRICAO and VALORMIN, and ToString adds DESCRICAO to the inherited text.
 */
using SQLite;
using commerce.Resources;
using System;

namespace commerce.DB
{
    public class COND_PGTO : SQLiteObject
     {
        [PrimaryKey]
        public Guid COND_PGTO_ID { get; set; }
        public Guid ID_REPRES { get; set; }
        public int NPARC { get; set; }
        public decimal FATOR { get; set; }
        public decimal VALORMIN { get; set; }

        [MaxLength(12)]
        public string CODIGO { get; set; }
        public int ORDEM { get; set; }

        [MaxLength(30)]
        public string DESCRICAO { get; set; }

        /// <summary>
        /// [Ignore] keeps this out of the table, and it is rebuilt on each read. A VALORMIN of 0 or
        /// less gives just DESCRICAO. Otherwise the minimoos resource is formatted with VALORMIN
        /// and appended, so VALORMIN 50 gives DESCRICAO followed by that text with 50 filled in.
        /// </summary>
        [Ignore]
        public string DESCRICAOCOMVALORMIN => DESCRICAO + (VALORMIN > 0 ? string.Format(commerce.Resources.AppResources.minimoos, VALORMIN) : string.Empty);
        
        public bool IGNORA_LIMCRED { get; set; }
        public bool SOMENTEORC { get; set; }
        public DateTime VALIDADE { get; set; }

        public bool REQUERGATEWAYPAGAMENTO { get; set; }
        public int GATEWAYPAGAMENTO { get; set; }

        /// <summary>
        /// Appends the inherited PrimaryKey value and DESCRICAO to the base text, so a printed row
        /// shows which description it holds.
        /// </summary>
        public override string ToString()
        {
            return $"{base.ToString()}, PrimaryKey: {PrimaryKey}, DESCRICAO: {DESCRICAO}";
        }
    }
};
