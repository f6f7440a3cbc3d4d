using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// PRODUTOS DE BONIFICAÇÃO POR CLIENTE (PRODUTOBRINDECLI)
    /// </summary>
    public class PRODUTOBCLI : SQLiteObject
    {
        public PRODUTOBCLI() { }

        [PrimaryKey]
        public Guid PRODUTOBCLI_ID { get; set; }

        public Guid ID_PRODUTO { get; set; }

        public Guid ID_CLIENTE { get; set; }
    }
}
