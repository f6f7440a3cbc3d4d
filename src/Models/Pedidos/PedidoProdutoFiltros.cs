namespace commerce.Models.Pedidos
{
    /// <summary>
    /// Helper of the products screen of one sub-order (PedidoSubpedido.Lista).
    /// </summary>
    internal class PedidoProdutoFiltros
    {
        internal int SUBPEDIDO { get; }

        internal PedidoProdutoFiltros(int subpedido)
        {
            SUBPEDIDO = subpedido;
        }
    }
}
