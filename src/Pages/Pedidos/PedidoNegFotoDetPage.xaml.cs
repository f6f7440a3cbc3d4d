/*
 * Code-behind for a BasePage with no logic of its own; the constructor builds the compiled XAML
 * content.
 */
using Xamarin.Forms.Xaml;
using commerce.Controls;

namespace commerce.Pages.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoNegFotoDetPage : BasePage
    {
        public PedidoNegFotoDetPage()
        {
            InitializeComponent();
        }
    }
}
