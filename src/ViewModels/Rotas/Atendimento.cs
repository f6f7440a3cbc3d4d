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
        /// The visit the next order belongs to; IniciarPedido hands it to the order session and
        /// clears it, so a later order started elsewhere is in no visit.
        /// </summary>
        internal VISITA Visita { get; set; }

        /// <summary>
        /// Opens an order (or a quote) for the client, in the visit, on the order session and
        /// shows the order's items as the main page.
        /// </summary>
        internal static async Task<ReturnMessage> IniciarPedido(Guid idCliente, bool orcamento)
        {
            var visita = Instance.Visita;
            Instance.Visita = null;
            if (!await A.S.VerificarLimiteCredito(idCliente, orcamento, visita))
                return new ReturnMessage(1, false, AppResources.PedClienteNaoEncontrado);
            await ((App)Application.Current).trocaMainPage(new PedidoProdutosPage());
            return new ReturnMessage(0, true, null);
        }
    }
}
