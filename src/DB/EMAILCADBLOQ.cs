/*
 * Maps a SQLite row keyed by a Guid that pairs an EMAIL text of up to 100 characters with an
 * integer REGRA.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class EMAILCADBLOQ : SQLiteObject
    {
        [PrimaryKey]
        public Guid EMAILCADBLOQ_ID { get; set; }
        public int REGRA { get; set; }

        [MaxLength(100)]
        public string EMAIL { get; set; }
    }
};
