/*
 * Code-behind for a BasePage subclass whose layout comes from build-compiled XAML.
 */
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoConfirmaModifItensPage : BasePage
    {
        public PedidoConfirmaModifItensPage() : base()
        {
            // The base constructor runs first, then the XAML controls load.
            InitializeComponent();
        }
    }
}
