/*
 * Maps a SQLite row that attaches one ID_PRODUTO to an ID_KITPROM. It holds DESCMAX, ACRESMAX and
 * QNTMIN, the REQUISITO and BENEFICIO flags, QNTMINBENEF to QNTMAXBENEF, a VALOR, a CONTROLAFLEX
 * flag, operation and location ids, and OBS text.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMITM : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMITM_ID { get; set; }

        public Guid ID_KITPROM { get; set; }
        public Guid ID_PRODUTO { get; set; }
        public decimal DESCMAX { get; set; }
        public decimal ACRESMAX { get; set; }
        public decimal QNTMIN { get; set; }
        /// <summary>
        /// REQUISITO and BENEFICIO are independent booleans, so one row can carry both, either or
        /// neither.
        /// </summary>
        public bool REQUISITO { get; set; }
        public bool BENEFICIO { get; set; }
        public Guid ID_PEDPRODOPERACAO { get; set; }
        public decimal VALOR { get; set; }
        public decimal QNTMAXBENEF { get; set; }
        public decimal QNTMINBENEF { get; set; }
        public bool CONTROLAFLEX { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
        public String OBS { get; set; }
    }
};
