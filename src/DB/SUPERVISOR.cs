/*
 * Maps a supervisor row with a Guid key and a name of up to 100 characters.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class SUPERVISOR : SQLiteObject
    {
        [PrimaryKey]
        public Guid SUPERVISOR_ID { get; set; }

        [MaxLength(100)]
        public string NOME { get; set; }
    }
}
