/*
 * Code-behind for a BasePage whose whole content comes from its compiled XAML, built in the
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls;

namespace commerce.Pages.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoNegDetPage : BasePage
    {
        public PedidoNegDetPage()
        {
            InitializeComponent();
        }
    }
}
