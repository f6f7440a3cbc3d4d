using System;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Infrastructure;
using commerce.Pages.Pedidos;
using commerce.Resources;
using Xamarin.Forms;

namespace commerce.ViewModels.Rotas
{
    /// <summary>
    /// The visit being attended and the order started in it.
    /// </summary>
    class Atendimento
    {
        internal static Atendimento Instance { get; } = new Atendimento();

        /// <summary>
        /// The visit the next order belongs to; IniciarPedido hands it to the order session.
        /// </summary>
        internal VISITA Visita { get; set; }

        /// <summary>
        /// Opens an order (or a quote) for the client on the order session, once the session's
        /// credit-limit check lets it, and shows the order's items as the main page. A refusal that
        /// check has already shown comes back as handled (ErrorCode 2, nothing more to show).
        /// </summary>
        internal static async Task<ReturnMessage> IniciarPedido(Guid idCliente, bool orcamento)
        {
            if (await Util.Database.GetAsyncConnection(false).FindAsync<CLIENTE>(idCliente) == null)
                return new ReturnMessage(1, false, AppResources.PedClienteNaoEncontrado);
            if (!await A.S.VerificarLimiteCredito(idCliente, orcamento))
                return new ReturnMessage(2, true, null);
            A.S.Abre(A.S.Instance.Cliente, orcamento, A.S.Instance.IDTabPreco, Instance.Visita);
            await ((App)Application.Current).trocaMainPage(new PedidoProdutosPage());
            return new ReturnMessage(0, true, null);
        }
    }
}
