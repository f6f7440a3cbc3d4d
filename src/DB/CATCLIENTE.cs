using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Client category (group) lookup; CLIENTE.ID_CATCLI and CLIENTE_PND.ID_CATCLI point here.
    /// </summary>
    public class CATCLIENTE : SQLiteObject
    {
        [PrimaryKey]
        public Guid CATCLI_ID { get; set; }

        [MaxLength(60)]
        public string DESCRICAO { get; set; }
    }
}
