/*
 * Code-behind for a page derived from BasePage that only loads its XAML layout.
 */
using commerce.Controls;
using Xamarin.Forms;

namespace commerce.Pages.Pedidos
{
    public partial class PedidoListaPrecos_GradePage : BasePage
    {
        public PedidoListaPrecos_GradePage()
        {
            // Builds the XAML-declared elements, so named controls exist only after this call.
            InitializeComponent();
        }
    }
}
