/*
 * SQLite row with a reduced set of CLIENTE columns, with code, names, CNPJ, CIDADE and the
 * ID_CATCLI and ID_UF links, keyed by CLIENTE_ID. It has no computed properties, and CIDADE allows
 * 70 characters where CLIENTE allows 30.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class CLIENTE_INAT : SQLiteObject
    {
        [PrimaryKey]
        public Guid CLIENTE_ID { get; set; }

        [MaxLength(10)]
        public string CODIGO { get; set; }

        [MaxLength(50)]
        public string NOME { get; set; }

        [MaxLength(50)]
        public string RSOCIAL { get; set; }

        [MaxLength(20)]
        public string CNPJ { get; set; }

        [MaxLength(70)]
        public string CIDADE { get; set; }

        public Guid ID_CATCLI { get; set; }

        public Guid ID_UF { get; set; }
    }
}
