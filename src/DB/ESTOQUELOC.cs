/*
 * Maps a SQLite row keyed by a Guid. It holds a DESCRICAO, a date range from DT_FATINI to
 * DT_FATFIM, boolean flags, two unsigned counters, an ORDEM sort value and a VISIVEL flag.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class ESTOQUELOC : SQLiteObject
    {
        [PrimaryKey]
        public Guid ESTOQUELOC_ID { get; set; }

        [MaxLength(60)]
        public string DESCRICAO { get; set; }

        public DateTime DT_FATINI { get; set; }
        public DateTime DT_FATFIM { get; set; }
        public Boolean USARDTFAT { get; set; }
        public Boolean FATMESATUAL { get; set; }
        public UInt32 USARSEMANAFAT { get; set; }
        public UInt32 PESQSEMFAT { get; set; }
        public Int32 ORDEM { get; set; }
        public Boolean PADRAO { get; set; }
        /// <summary>
        /// Unlike the other flags this one is nullable, so a row can hold no value here, which is
        /// distinct from false.
        /// </summary>
        public Boolean? VISIVEL { get; set; }
    }
};
