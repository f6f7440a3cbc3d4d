/*
 * Code-behind for a BasePage subclass whose XAML is compiled ahead of time; construction only
 * builds the markup.
 */
using commerce.Controls;
using commerce.Controls.Xaml;
using commerce.Models;
using Nextdata.Extensions;
using Xamarin.Forms;

namespace commerce.Pages.Pedidos
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PedidoListaPrecosPageT : BasePage
    {
        public PedidoListaPrecosPageT()
        {
            // Builds the controls declared in the page's XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
