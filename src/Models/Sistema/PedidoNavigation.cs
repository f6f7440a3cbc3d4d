using System;
using System.Threading.Tasks;
using commerce.Common;
using commerce.Models.Pedidos;
using commerce.ViewModels.Services;
using Xamarin.Forms;

namespace commerce.Models.Sistema
{
    /// <summary>
    /// Reopens an order left unfinished.
    /// </summary>
    static class PedidoNavigation
    {
        /// <summary>
        /// Reopens the order kept in the backup (A.S.Retoma) when it is the one given, or any with
        /// Guid.Empty, and shows its items: over the main menu (sobreMenu) or as the main page.
        /// An order that cannot be reopened leaves the main menu.
        /// </summary>
        internal static Task Resume(Guid idPedido, bool sobreMenu) => Device.InvokeOnMainThreadAsync(async () =>
        {
            var cabecalho = PedidoBck.Cabecalho();
            if (cabecalho == null || (idPedido != Guid.Empty && cabecalho.PEDIDO_ID != idPedido) || global::A.S.Retoma() == null)
            {
                await DependencyService.Get<INavigationService>().SetMainPageAsync(PageName.PrincipalPage, null, true);
                return;
            }
            var app = (commerce.App)Application.Current;
            var pagina = new Pages.Pedidos.PedidoProdutosPage();
            await (sobreMenu ? app.PushAsync(pagina) : app.trocaMainPage(pagina));
        });
    }
}
