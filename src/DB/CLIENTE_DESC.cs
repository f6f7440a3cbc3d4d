/*
 * SQLite row giving a decimal DESCONTO for one ID_CLIENTE, ID_TABPRECO and ID_PRODGRUPO
 * combination; ID_CLIENTE is indexed so rows can be found by that column.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class CLIENTE_DESC : SQLiteObject
    {
        [PrimaryKey]
        public Guid CLIENTEDESC_ID { get; set; }

        [Indexed]
        public Guid ID_CLIENTE { get; set; }

        public Guid ID_TABPRECO { get; set; }

        public Guid ID_PRODGRUPO { get; set; }

        public decimal DESCONTO { get; set; }

    }
}
