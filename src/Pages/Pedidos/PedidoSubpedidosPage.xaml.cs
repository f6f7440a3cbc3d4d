/*
 * Code-behind that creates the PedidoSubpedidos view model, gives it access to the signature
 * view's image, opens a tapped row's item through it, and refreshes its list each time the page
 * reappears after the first showing.
 */
using commerce.Infrastructure;
using commerce.ViewModels.Pedidos;
using Xamarin.Forms;

namespace commerce.Pages.Pedidos
{
    public partial class PedidoSubpedidosPage
    {
        private bool PrimeiraAparicao;

        public PedidoSubpedidosPage()
        {
            PrimeiraAparicao = true;
            InitializeComponent();

            var viewModel = new PedidoSubpedidos();
            // Passing the method as a delegate lets the view model read the drawn signature image
            // without referencing the view.
            viewModel.ObterImagemAssinaturaAsync = signatureView.GetImageStreamAsync;
            BindingContext = viewModel;
        }

        void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var viewModel = BindingContext as PedidoSubpedidos;
            // Each list item must be this exact tuple type or the cast throws; Item1 is the value
            // passed to AbrirSubpedido.
            var ent = (Tuple<int, string, decimal, Color>) e.Item;
            viewModel?.AbrirSubpedido(ent.Item1);
            ((ListView) sender).SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            // The first appearance skips the refresh and returns immediately.
            if (PrimeiraAparicao)
            {
                PrimeiraAparicao = false;
                return;
            }

            var viewModel = BindingContext as PedidoSubpedidos;
            viewModel?.RefreshSubpedidos();
            base.OnAppearing();
        }
    }
}
