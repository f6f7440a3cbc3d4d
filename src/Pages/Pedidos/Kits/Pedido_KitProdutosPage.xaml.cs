/*
 * Xamarin.Forms page with XAML compiled at build time, whose only behaviour is building that
 * layout when constructed.
 */
using commerce.Controls;
using commerce.Controls.Xaml;
using commerce.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Pedidos.Kits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pedido_KitProdutosPage : BasePage
    {
        /// <summary>
        /// Internal, so only code in the same assembly can create this page.
        /// </summary>
        internal Pedido_KitProdutosPage()
        {
            // Builds the XAML-defined elements, which stay unset until this call runs.
            InitializeComponent();
        }
    }
}
