/*
 * SQLite row keyed by ZONA_ID, with a DESCRICAO of up to 20 characters, day counts, DateTime
 * cut-off and lunch times, a PEDMIN amount and three boolean flags.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class ZONA : SQLiteObject
    {
        [PrimaryKey]
        public Guid ZONA_ID { get; set; }

        [MaxLength(20)]
        public string DESCRICAO { get; set; }
        public int MINDIASENT { get; set; }
        public int DIASENT { get; set; }
        public bool PEDURGENTE { get; set; }
        public DateTime HORAMAX { get; set; }
        public decimal PEDMIN { get; set; }
        public DateTime HORA_ALMOCO_INI { get; set; }
        public DateTime HORA_ALMOCO_FIM { get; set; }
        public bool LIBCTRLNUMVIS { get; set; }
        public bool LIBCONTROLESINC { get; set; }
    }
}
