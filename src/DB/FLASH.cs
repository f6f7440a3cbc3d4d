/*
 * Maps a SQLite row keyed by a Guid. It holds a window from DATA_INICIO to DATA_FIM, two integer
 * counters QTD_VEZES and QTD_VISTA, an ASSUNTO, a TEXTO of up to 500 characters and an
 * ID_FLASHCANAL whose name matches the FLASHCANAL key.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class FLASH : SQLiteObject
    {
        [PrimaryKey]
        public Guid FLASH_ID { get; set; }

        public DateTime DATA_INICIO { get; set; }
        public DateTime DATA_FIM { get; set; }

        public int QTD_VEZES { get; set; }
        public int QTD_VISTA { get; set; }

        [MaxLength(60)]
        public string ASSUNTO { get; set; }
        public Guid ID_FLASHCANAL { get; set; }

        [MaxLength(500)]
        public string TEXTO { get; set; }
    }
};
