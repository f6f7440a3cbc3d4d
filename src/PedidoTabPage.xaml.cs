/*
 * Code-behind for a tabbed page built on BaseTabbedPage; its constructor only loads the
 * XAML-declared layout through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls;
using commerce.Controls.Xaml;
using commerce.Models.Pedidos;
using commerce;
using commerce.Util;


namespace commerce
{
	[XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public partial class PedidoTabPage : BaseTabbedPage
    {
        public PedidoTabPage ()
        {
            InitializeComponent();
        }
    }
}
