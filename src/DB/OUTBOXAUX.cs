/*
 * SQLite-net table keyed by a Guid that carries an ID_OUTBOX Guid and a TO string declared
 * MaxLength 500.
 */
using commerce.Util;
using SQLite;
using System;

namespace commerce.DB
{
    public class OUTBOXAUX : SQLiteObject
    {

        [PrimaryKey]
        public Guid OUTBOXAUX_ID { get; set; }

        public Guid ID_OUTBOX { get; set; }

        [MaxLength(500)]
        public string TO { get; set; }
    }
}
