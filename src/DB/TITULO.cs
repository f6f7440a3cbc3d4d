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

        // Read by the client's titles list (ViewModels/Clientes/Cliente.cs).
        public string SERIE { get; set; }
        public string PARCELA { get; set; }
        public string TIPO { get; set; }
        public string DESCRICAO { get; set; }
        public Guid ID_TPTIT { get; set; }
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

        // Read by the client's titles list: the status key it joins on, the ledger flag and
        // whether bills of the status are shown.
        public Guid ID_TITULOSTATUS { get; set; }
        public int LEDGER { get; set; }
        public int EXIBIR_MOVIMENTO { get; set; }
    }

    /// <summary>
    /// Bill type, named in the client's titles list.
    /// </summary>
    public class TPTIT : SQLiteObject
    {
        [PrimaryKey]
        public Guid ID_TPTIT { get; set; }

        public string NOME { get; set; }
    }
}
