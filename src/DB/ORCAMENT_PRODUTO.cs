/*
 * Own SQLite-net table with exactly the PEDIDO_PRODUTO columns, adding none.
 */
using SQLite;

namespace commerce.DB
{
    public class ORCAMENT_PRODUTO : PEDIDO_PRODUTO
    {
    }
}
