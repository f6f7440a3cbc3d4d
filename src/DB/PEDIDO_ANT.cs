using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Tabela auxiliar para fazer o filtro no historico de alteração de pedido
    /// </summary>
    public class PEDIDO_ANT : PEDIDO
    {
    }
}
