using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls;
using commerce.Services;
using Plugin.Connectivity;
using Nextdata.Extensions;
using Newtonsoft.Json;
using Syncfusion.SfDataGrid.XForms;
using Acr.UserDialogs;



namespace commerce.Pages.Relatorios
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    public partial class Relatorio_GraficoBarras : BasePage
    {

        /// <summary>
        /// The page sets no data in code; title, axis titles and the Dados series all come through
        /// bindings, so the report object must be the binding context.
        /// </summary>
        public Relatorio_GraficoBarras()
        {
            InitializeComponent();
        }


    }
}
