/*
 * Own SQLite-net table with the full PEDIDO column set and no extra fields.
 */
using SQLite;

namespace commerce.DB
{
    public class PEDIDO_PND : PEDIDO
    {
    }
}
