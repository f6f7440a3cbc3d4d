using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// One follow-up note on a client, listed newest first on the client's follow-up tab.
    /// </summary>
    public class ACOMP : SQLiteObject
    {
        [PrimaryKey]
        public Guid ACOMP_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }

        public DateTime DATA { get; set; }

        public string OBS { get; set; }
    }
}
