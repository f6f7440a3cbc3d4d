/*
 * SQLite-net table keyed by OUTBOX_ID that holds an integer ATRIB, a DATA timestamp, and FROM, TO,
 * STO, SUBJ and BODY strings whose declared MaxLength ranges from 60 to 500.
 */
using commerce.Util;
using SQLite;
using System;

namespace commerce.DB
{
    public class OUTBOX : SQLiteObject
    {

        [PrimaryKey]
        public Guid OUTBOX_ID { get; set; }

        public int ATRIB { get; set; }

		public DateTime DATA { get; set; }

        [MaxLength(60)]
        public string FROM { get; set; }

        [MaxLength(60)]
        public string TO { get; set; }

        [MaxLength(160)]
        public string STO { get; set; }

        [MaxLength(80)]
        public string SUBJ { get; set; }

        [MaxLength(500)]
        public string BODY { get; set; }

    }
}
