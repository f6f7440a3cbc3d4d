using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls;
using commerce.Services;
using Plugin.Connectivity;
using Nextdata.Extensions;
using Newtonsoft.Json;
using Syncfusion.SfDataGrid.XForms;
using Acr.UserDialogs;

using Syncfusion.SfChart.XForms;

namespace commerce.Pages.Relatorios
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Relatorio_GraficoBarrasSeries : RelatorioBasePage
    {

        /// <summary>
        /// Both column series share the Descricao category axis, so Dados and Dados2 should use the
        /// same Descricao values to line up side by side.
        /// </summary>
        public Relatorio_GraficoBarrasSeries()
        {
            InitializeComponent();
        }



    }
}
