/*
 * Row recording one entry for an ID_CLIENTEPND, ordered by ORDEM, with MARCA, SITUACAO, DATA,
 * CONTATO and OBS. DATAFORTMAT is [Ignore], so it exists only in memory.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class CLIPND_APROV : SQLiteObject
    {
        [PrimaryKey]
        public Guid CLIPNDAPROV_ID { get; set; }

        public Guid ID_CLIENTEPND { get; set; }

        public string MARCA { get; set; }

        public int ORDEM { get; set; }

        public string SITUACAO { get; set; }

        public DateTime DATA { get; set; }

        [Ignore]
        public string DATAFORTMAT { get; set; }

        public string CONTATO { get; set; }

        public string OBS { get; set; }
    }
}
