using commerce.Pages.Ciclos;
 using commerce.ClientBOBase;
using commerce.Controls;
using commerce.Model.Offline;
using commerce.Pages.Auditorias;
using commerce.Pages.AvisoDesempeno;
using commerce.Pages.BusinessIntelligence;
using commerce.Pages.Cuentas;
using commerce.Pages.DashboardPages;
using commerce.Pages.DBCC;
using commerce.Pages.DemoMobil;
using commerce.Pages.Operaciones;
using commerce.Pages.Pedidos;
using commerce.Pages.Precios;
using commerce.Pages.Productos;
using commerce.Pages.Rutas;
using commerce.Pages.Sync;
using commerce.Pages.Usuarios;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Pages.SecurityPages;
using Syncfusion.SfChart.XForms;
using Acr.UserDialogs;
using commerce.Servicios;
using Plugin.Geolocator;
using commerce.Model;
using System.Net.Http;
using Plugin.Media;
using Plugin.Media.Abstractions;
using commerce.Model.PostModels;

namespace commerce.Pages.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoNegFotoPage : BasePage
    {
        /// <summary>
        /// Code-behind only loads the XAML; the photo list, the delete menu item and the bottom
        /// button all bind to the inherited BindingContext, so the view model set on the parent tab
        /// supplies Fotos, EliminarFotoCommand and TomarFotoCommand.
        /// </summary>
        public PedidoNegFotoPage()
        {
            // Must run first: it builds the named root "This" that each row's delete item
            // references to reach the page's context instead of the photo itself.
            InitializeComponent();
        }
    }
}
