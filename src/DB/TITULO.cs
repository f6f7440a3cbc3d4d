using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Receivable for a client. SALDO is the amount still open out of VALOR.
    /// </summary>
    public class TITULO : SQLiteObject
    {
        [PrimaryKey]
        public Guid TITULO_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }

        [MaxLength(20)]
        public string NUMERO { get; set; }

        public decimal VALOR { get; set; }

        public decimal SALDO { get; set; }

        public DateTime VENCIMENTO { get; set; }

        public Guid ID_PEDIDO { get; set; }

        public Guid ID_TITULOSTATUS { get; set; }

        public int ORDEM { get; set; }

        public int ATRIB { get; set; }

        public DateTime DT_QUIT { get; set; }

        [MaxLength(200)]
        public string OBS { get; set; }
    }

    /// <summary>
    /// Status lookup for receivables.
    /// </summary>
    public class TITULOSTATUS : SQLiteObject
    {
        [PrimaryKey]
        public Guid TITULOSTATUS_ID { get; set; }

        [MaxLength(60)]
        public string DESCRICAO { get; set; }
    }
}
