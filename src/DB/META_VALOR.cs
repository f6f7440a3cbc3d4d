/*
 * Maps a SQLite row of decimal META, PREVISAO and ATINGIDO values for a PERIODO date. It is
 * indexed on ID_META so that all rows sharing one ID_META can be found through the index.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class META_VALOR : SQLiteObject
    {
        [PrimaryKey]
        public Guid METAVALOR_ID { get; set; }

        [Indexed]
        public Guid ID_META { get; set; }
        public decimal META { get; set; }
        public decimal PREVISAO { get; set; }
        public decimal ATINGIDO { get; set; }
        public DateTime PERIODO { get; set; }

    }
};
