/*
 * Maps a SQLite table of rows holding only a DESCRICAO of up to 100 characters.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRODORIG : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRODORIG_ID { get; set; }
        [SQLite.MaxLength(100)]
        public string DESCRICAO { get; set; }
    }
}
