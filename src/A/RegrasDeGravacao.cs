using System.Threading.Tasks;
using commerce.Resources;

namespace A
{
    /// <summary>
    /// Rules checked before an order is saved: a total below zero is refused, and a zero total
    /// unless the setting allows a zero subtotal; then the order's validation (ValidacaoPedido),
    /// which shows its own refusals or leaves its message for MensagemBloqueio.
    /// </summary>
    internal class RegrasDeGravacao
    {
        private readonly S sessao;

        internal RegrasDeGravacao(S sessao)
        {
            this.sessao = sessao;
        }

        internal async Task<bool> PermiteGravarAsync() => TotalPermitido() && await sessao.c().ValidaPedido();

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
