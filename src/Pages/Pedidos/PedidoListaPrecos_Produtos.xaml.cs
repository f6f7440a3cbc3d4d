/*
 * Code-behind for a StackLayout that forwards each tapped item's value to the product-details
 * command of its bound view model; taps do nothing if the binding context is another type.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls;

namespace commerce.Pages.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoListaPrecos_Produtos : StackLayout
    {
        public PedidoListaPrecos_Produtos()
        {
            // Builds the children declared in the compiled XAML; without this call the layout
            // shows nothing.
            InitializeComponent();
        }

        /// <summary>A tapped product opens in the price list's detail and sale fields.</summary>
        private void MView_ItemTapped(object sender, commerce.Infrastructure.EventArgs<object> e)
        {
            (BindingContext as global::a.PedidoListaPrecosViewModel)?.ProdutoDetalhesCommand.Execute(e.Value);
        }
    }
}
