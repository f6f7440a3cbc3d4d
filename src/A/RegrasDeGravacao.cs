using System.Threading.Tasks;
using commerce.Resources;

namespace A
{
    /// <summary>
    /// Rules checked before an order is saved: a total below zero is refused, and a zero total
    /// unless the setting allows a zero subtotal.
    /// </summary>
    internal class RegrasDeGravacao
    {
        private readonly S sessao;

        internal RegrasDeGravacao(S sessao)
        {
            this.sessao = sessao;
        }

        internal Task<bool> PermiteGravarAsync()
        {
            var total = sessao.Totais.TotalFinal;
            return Task.FromResult(total > 0 || (total == 0 && sessao.C().OptPedido_PermSubtotalZero));
        }

        internal string MensagemBloqueio() => AppResources.PedidoNegativado;
    }
}
