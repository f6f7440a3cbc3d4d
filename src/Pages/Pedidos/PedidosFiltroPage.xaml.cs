/*
 * Code-behind for a Xamarin.Forms page built on BasePage, with its XAML compiled at build time;
 * the constructor just loads that markup.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using Nextdata.Extensions;
using commerce.Controls.Xaml;
using commerce.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json.Linq;
using commerce.Controls;

namespace commerce.Pages.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidosFiltroPage : BasePage
    {
        public PedidosFiltroPage ()
        {
            // Builds the controls declared in the page's XAML, so any named element stays null
            // until this call has run.
            InitializeComponent ();
        }
    }
}
