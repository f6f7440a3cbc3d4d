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
    public partial class PedidoNegPage : BaseTabbedPage
    {
        /// <summary>
        /// Both child tabs receive this page's own BindingContext, so one view model must expose
        /// the detail data, MostrarFotos and the photo commands together.
        /// </summary>
        public PedidoNegPage()
        {
            // Creates both tabs and applies MostrarFotos; the photo tab stays hidden while that
            // value is false.
            InitializeComponent();
        }
    }
}
