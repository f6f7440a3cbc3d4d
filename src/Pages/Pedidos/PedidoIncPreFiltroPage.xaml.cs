/*
 * Forwards list item taps on a XAML page to its bound hierarchy view model.
 */
using commerce.ViewModels;

using commerce.Controls;
using Xamarin.Forms;

namespace commerce.Pages.Pedidos {
    public partial class PedidoIncPreFiltroPage : BasePage {

        public PedidoIncPreFiltroPage() {
            InitializeComponent();
        }

        protected void ListView_ItemTapped(object sender, ItemTappedEventArgs e) {
            // Taps are ignored when the binding context is null or another type.
            if (BindingContext is PedidoIncHierarquiaViewModel viewModel) {
                viewModel.ListDatasource_ItemTapped(sender, e);
            }
        }
    }
}
