/*
 * Maps a SQLite row keyed by a Guid. It holds an ID_CLIENTE, the dates DATA_NF, DATA_ENT and
 * PAGOEM, the texts NUM_DOC, NF_ORIGEM and BANCO, a decimal VALOR, an ID_TPINDENIZ and OBS notes.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class INDENIZ : SQLiteObject
    {
        [PrimaryKey]
        public Guid INDENIZ_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }
        public DateTime DATA_NF { get; set; }
        public DateTime DATA_ENT { get; set; }

        [MaxLength(20)]
        public string NUM_DOC { get; set; }
        public decimal VALOR { get; set; }

        [MaxLength(20)]
        public string NF_ORIGEM { get; set; }

        [MaxLength(200)]
        public string BANCO { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime, so an unset value reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime PAGOEM { get; set; }
        public Guid ID_TPINDENIZ { get; set; }

        [MaxLength(500)]
        public string OBS { get; set; }
    }
};
