using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Cities per state for the client filter's city picker; F_E_E = 'S' marks the cities listed.
    /// </summary>
    public class CIDADES : SQLiteObject
    {
        [MaxLength(60)]
        public string CIDADE { get; set; }

        public string COD_IBGE { get; set; }

        [MaxLength(1)]
        public string F_E_E { get; set; }

        public Guid UF_ID { get; set; }
    }
}
