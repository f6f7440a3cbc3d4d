/*
 * Own SQLite-net table that repeats every PEDIDO column and adds none.
 */
using SQLite;

namespace commerce.DB
{
    public class PEDIDO_BCK : PEDIDO
    {
    }
}
