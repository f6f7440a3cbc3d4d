using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Client category (CLIENTE.ID_CATCLI).
    /// </summary>
    public class CATCLIENTE : SQLiteObject
    {
        [PrimaryKey]
        public Guid CATCLI_ID { get; set; }
        [MaxLength(50)]
        public string DESCRICAO { get; set; }
    }
}
