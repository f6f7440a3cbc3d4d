/*
 * Exposes the multi-view named in this layout's XAML, and passes each tapped item's value to the
 * binding context's product-details command; if the context is not that view model, a tap does
 * nothing.
 */
using commerce.Controls;
using Xamarin.Forms;

namespace commerce.Pages.Pedidos
{
    public partial class PedidoListaPrecos_ListagemProdutos : StackLayout
    {
        public MultiView mView { get; set; }

        public PedidoListaPrecos_ListagemProdutos()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which is where Xamarin.Forms fills XAML-named fields
            // such as _mView.
            mView = _mView;
        }

        /// <summary>A tapped product opens in the price list's detail and sale fields.</summary>
        private void MView_ItemTapped(object sender, commerce.Infrastructure.EventArgs<object> e)
        {
            (BindingContext as global::a.PedidoListaPrecosViewModel)?.ProdutoDetalhesCommand.Execute(e.Value);
        }
    }
}
