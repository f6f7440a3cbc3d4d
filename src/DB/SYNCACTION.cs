/*
 * Maps a sync entry: a table name of up to 50 characters and an integer action code.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class SYNCACTION : SQLiteObject
    {
        [PrimaryKey]
        public Guid SYNCACTION_ID { get; set; }

        [MaxLength(50)]
        public string TABLE { get; set; }

        public int ACTION { get; set; }
    }
}
