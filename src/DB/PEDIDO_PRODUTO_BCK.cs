/*
 * Own SQLite-net table with the full PEDIDO_PRODUTO column set and no extra fields.
 */
using SQLite;

namespace commerce.DB
{
    public class PEDIDO_PRODUTO_BCK : PEDIDO_PRODUTO
    {
    }
}
