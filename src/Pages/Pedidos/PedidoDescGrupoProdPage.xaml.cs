/*
 * Same pattern: a BasePage subclass laid out entirely in compiled XAML.
 */
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoDescGrupoProdPage : BasePage
    {
        public PedidoDescGrupoProdPage() : base()
        {
            // Named XAML elements stay unset until this call.
            InitializeComponent();
        }
    }
}
