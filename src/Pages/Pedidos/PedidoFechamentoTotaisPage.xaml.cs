/*
 * Xamarin.Forms page whose content comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoFechamentoTotaisPage : ContentPage
    {
        public PedidoFechamentoTotaisPage()
        {
            // Builds the XAML-declared elements, which cannot be used before this runs.
            InitializeComponent();
        }
    }
}
