/*
 * Maps the SQLite row whose KITPROM_ID the other KITPROM tables here hold in a column named
 * ID_KITPROM. It carries a DESCRICAO, the decimal thresholds QTD_MIN and VL_MIN, the integer codes
 * TIPO and TP_BENEF, and the range VLFATINI to VLFATFIM. It also has QNTMAXKITCLIENTE, five
 * boolean switches, the window DATA_INI to DATA_FIM, and ACRESMAX and DESCMAX.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROM : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROM_ID { get; set; }

        [MaxLength(500)]
        public string DESCRICAO { get; set; }

        public decimal QTD_MIN { get; set; }
        public decimal VL_MIN { get; set; }
        public int TIPO { get; set; }
        public int TP_BENEF { get; set; }
        public decimal VL_BENEF { get; set; }

        [MaxLength(500)]
        public string OBS { get; set; }
        public decimal VLFATINI { get; set; }
        public decimal VLFATFIM { get; set; }
        public decimal QNTMAXKITCLIENTE { get; set; }
        public bool TESTARESTOQUE { get; set; }
        public bool CONTROLAFLEX { get; set; }
        public bool PERMKITPRDINAT { get; set; }
        public bool PERMKITPRDSEST { get; set; }
        public bool ADESTDISP { get; set; }
        /// <summary>
        /// Both dates are non-nullable, so a row saved without them holds DateTime.MinValue in
        /// each.
        /// </summary>
        public DateTime DATA_INI { get; set; }
        public DateTime DATA_FIM { get; set; }
        public decimal ACRESMAX { get; set; }
        public decimal DESCMAX { get; set; }
    }
};
