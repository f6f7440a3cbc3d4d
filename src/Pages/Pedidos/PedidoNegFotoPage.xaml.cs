/*
 * Code-behind for a BasePage whose layout and controls are all defined in its compiled XAML
 * markup.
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
    public partial class PedidoNegFotoPage : BasePage
    {
        public PedidoNegFotoPage()
        {
            // Builds the controls from the XAML; named elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
