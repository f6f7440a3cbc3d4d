using System.Threading.Tasks;
using commerce.Models.Pedidos;
using commerce.Resources;

namespace A
{
    /// <summary>
    /// Rules checked before an order is saved: a total below zero is refused, and a zero total
    /// unless the setting allows a zero subtotal; then each sub-order's installments are made
    /// from its items as they stand, and the order's validation (ValidacaoPedido) runs, which
    /// shows its own refusals or leaves its message for MensagemBloqueio.
    /// </summary>
    internal class RegrasDeGravacao
    {
        private readonly S sessao;

        internal RegrasDeGravacao(S sessao)
        {
            this.sessao = sessao;
        }

        internal async Task<bool> PermiteGravarAsync()
        {
            if (!TotalPermitido())
                return false;
            // Each sub-order's installments, as the payment condition page makes them: over its
            // total under its own condition and carrier, or the order's (the client's by default)
            // where its items have none.
            foreach (var subpedido in sessao.H())
            {
                var opcoes = subpedido.OpcoesDeFaturamento();
                var condicao = opcoes.Condicao ?? sessao.OpcoesDeFaturamento.Condicao;
                subpedido.Negociacao().CalculaTotais(condicao, opcoes.Portador ?? sessao.OpcoesDeFaturamento.Portador, sessao.OpcoesDeTransporte.Frete, out decimal _, out _, out _, out _, out _, out _, out _, out _, out _, out decimal total);
                new PedidoParcelas(subpedido.SUBPEDIDO).AdicionarParcelas(condicao, total, true);
            }
            return await sessao.c().ValidaPedido();
        }

        /// <summary>
        /// Empty when the validation has already told the user why.
        /// </summary>
        internal string MensagemBloqueio() => TotalPermitido() ? sessao.c().Mensagem : AppResources.PedidoNegativado;

        private bool TotalPermitido()
        {
            var total = sessao.Totais.TotalFinal;
            return total > 0 || (total == 0 && sessao.C().OptPedido_PermSubtotalZero);
        }
    }
}
