/*
 * Own SQLite-net table with exactly the PEDIDO_PARCELA columns, adding none.
 */
using SQLite;

namespace commerce.DB
{
    public class ORCAMENT_PARCELA : PEDIDO_PARCELA
    {
    }
}
