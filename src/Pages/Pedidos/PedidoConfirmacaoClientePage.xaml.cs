/*
 * Code-behind for a page whose layout comes from compiled XAML, built after the BasePage
 * constructor runs.
 */
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoConfirmacaoClientePage : BasePage
    {
        public PedidoConfirmacaoClientePage() : base()
        {
            // Named XAML elements stay null until this loads the layout.
            InitializeComponent();
        }
    }
}
