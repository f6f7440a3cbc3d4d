/*
 * SQLite-net table keyed by a Guid, with NOME and EMAIL strings each declared MaxLength 60.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class MSGDEST : SQLiteObject
    {
        [PrimaryKey]
        public Guid MSGDEST_ID { get; set; }
        [MaxLength(60)]
        public string NOME { get; set; }
        [MaxLength(60)]
        public string EMAIL { get; set; }
    }
}
