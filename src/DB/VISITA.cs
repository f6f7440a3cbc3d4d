/*
 * SQLite row for one visit, keyed by VISITA_ID. It links ID_CLIENTE, ID_PEDIDO, ID_PEDIDONEG and
 * ID_ROTACLI, and stores open and close times, a location fix, a ZONA number and scheduling data.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class VISITA : SQLiteObject
    {
        [PrimaryKey]
        public Guid VISITA_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }
        public DateTime DATA { get; set; }
        public DateTime DATA_ABERTURA { get; set; }
        public DateTime DATA_FECHAMENTO { get; set; }
        public Guid ID_PEDIDO { get; set; }
        public Guid ID_PEDIDONEG { get; set; }
        public Guid ID_ROTACLI { get; set; }
        [MaxLength(4)]
        public string ESTADO { get; set; }
        public int ORDEM { get; set; }

        /// <summary>
        /// The location fix is spread over five plain columns: LATITUDE, LONGITUDE, the precision,
        /// the time taken and a timeout.
        /// </summary>
        public double LATITUDE { get; set; }
        public double LONGITUDE { get; set; }
        public double LATLONGPREC { get; set; }
        public DateTime LATLONGDATA { get; set; }
        public int LATLONGTIMEOUT { get; set; }
        public int ZONA { get; set; }

        public DateTime DT_SOLICITACAO { get; set; }
        [MaxLength(110)]
        public string MOTIVO_AGENDAMENTO { get; set; }
    }
}
