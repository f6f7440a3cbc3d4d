/*
 * Maps a SQLite row keyed by a Guid. It holds DATAINI and DATAFIM, KMINICIAL and KMFINAL, the four
 * decimal amounts VLALMOCO, VLJANTA, VLPEDAGIO and VLHOTEL, and LATITUDE and LONGITUDE with
 * LATLONGPREC. It also has the integers AUTINICIAL and AUTFINAL and OCORRENCIAS text of up to 500
 * characters.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class KM : SQLiteObject
    {
        [PrimaryKey]
        public Guid KM_ID { get; set; }
        public DateTime DATAINI { get; set; }
        public DateTime DATAFIM { get; set; }
        public decimal KMINICIAL { get; set; }
        public decimal KMFINAL { get; set; }
        public decimal VLALMOCO { get; set; }
        public decimal VLJANTA { get; set; }
        public decimal VLPEDAGIO { get; set; }
        public decimal VLHOTEL { get; set; }
        public decimal LATITUDE { get; set; }
        public decimal LONGITUDE { get; set; }
        public decimal LATLONGPREC { get; set; }
        public int AUTINICIAL { get; set; }
        public int AUTFINAL { get; set; }

        [MaxLength(500)]
        public string OCORRENCIAS { get; set; }
    }
}
