/*
 * Maps a route row with a name, a day count, a start date and an interval. ROTACLI rows attach
 * clients through ID_ROTA.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class ROTA : SQLiteObject
    {
        [PrimaryKey]
        public Guid ROTA_ID { get; set; }

        [MaxLength(50)]
        public string NOME { get; set; }

        public int DIAS { get; set; }

        public DateTime DATAINICIAL { get; set; }

        public int INTERVALO { get; set; }
    }
}
