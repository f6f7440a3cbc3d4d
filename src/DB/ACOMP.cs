using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Follow-up note written about a client.
    /// </summary>
    public class ACOMP : SQLiteObject
    {
        [PrimaryKey]
        public Guid ACOMP_ID { get; set; }
        [Indexed]
        public Guid ID_CLIENTE { get; set; }
        public DateTime DATA { get; set; }
        public string OBS { get; set; }
    }
}
