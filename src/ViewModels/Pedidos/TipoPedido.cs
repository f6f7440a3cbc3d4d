/*
 * Explicit values 1 to 5; no member is 0, so default(TipoPedido) has no name.
 */
namespace commerce.ViewModels.Pedidos
{
    public enum TipoPedido
    {
        PedidoPalm  = 1,
        PedidoAnt   = 2,
        PedidoPnd   = 3,
        Orcamento   = 4,
        OrcamentoB2B = 5
    }
}
