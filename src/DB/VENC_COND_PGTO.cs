/*
 * SQLite row keyed by VENC_COND_PGTO_ID. Rows share an ID_COND_PGTO and carry an ORDEM plus short
 * values for QUANTREP, DIA_MES and DIA_SEMANA.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class VENC_COND_PGTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid VENC_COND_PGTO_ID { get; set; }

        public Guid ID_COND_PGTO { get; set; }
        public short ORDEM { get; set; }
        public Guid ID_VENC_TIPO_REP { get; set; }
        public short QUANTREP { get; set; }
        public short DIA_MES { get; set; }
        public short DIA_SEMANA { get; set; }
    }
}
