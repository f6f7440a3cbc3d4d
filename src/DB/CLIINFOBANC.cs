/*
 * Row holding AGENCIA, CONTA and OBS for an ID_CLIENTE and ID_BANCO pair; unlike its neighbours,
 * it does not derive from SQLiteObject.
 */
using System;
using SQLite;
namespace commerce.DB
{
    public class CLIINFOBANC
    {
        [PrimaryKey]
        public Guid CLIINFOBANC_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }

        public Guid ID_BANCO { get; set; }

        [MaxLength(10)]
        public string AGENCIA { get; set; }

        [MaxLength(20)]
        public string CONTA  { get; set; }

        [MaxLength(500)]
        public string OBS { get; set; }
    }
}
