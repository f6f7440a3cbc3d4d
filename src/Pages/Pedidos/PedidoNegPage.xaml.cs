/*
 * Code-behind for a BaseTabbedPage whose content is defined entirely in its compiled XAML markup.
 */
using commerce.Controls;
using commerce.Pages.Pedidos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;
using Acr.UserDialogs;
using Plugin.Geolocator;
using System.Net.Http;
using Plugin.Media;
using Plugin.Media.Abstractions;
namespace commerce.Pages.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoNegPage : BaseTabbedPage
    {
        public PedidoNegPage()
        {
            // Loads the XAML and creates any children it declares, so it must run before any code
            // that uses named elements.
            InitializeComponent();
        }
    }
}
