/*
 * Code-behind for a page with a client list: it sizes each list row from a terminal setting of
 * which fields are visible, and scrolls the list to the next client named by the bound Zonas view
 * model whenever the list's refresh state changes. Row height comes from measuring one line of
 * sample text per visible group through a platform text-measuring service.
 */
using commerce.Controls;
using commerce.Models.Rotas;
using commerce.Util;
using commerce.Terminal;
using commerce.ViewModels.Rotas;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Rotas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RotasZoneamentoPage : BasePage
    {
        public RotasZoneamentoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts from a base of 20 and adds one measured line height per visible field group; e.g.
        /// with only index 1 visible, the result is 20 plus one bold default-size line.
        /// </summary>
        public int ClientesListView_GetRowHeight()
        {
            int row_height = 20;
            ConfigBooleanArray campos_visiveis = TerminalParams.Instance.getBooleanArray(TerminalParams.CamposVisiveis);

            // padding stays 0, so it adds nothing to the two bold lines.
            int padding = 0;
            if (campos_visiveis[3]
                || campos_visiveis[0]
                || campos_visiveis[6])
            {
                Label label = new Label() { Text = "A", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                // Measuring one "A" within a 4000-wide box gives the height of a single unwrapped
                // line at this font; the height is truncated to int.
                row_height += (int)DependencyService.Get<Helpers.TextMeter>().MeasureTextSize(label.Text, 4000, label.FontSize, label.FontFamily).Height;
            }
            
            if (campos_visiveis[1])
            {
                Label label2 = new Label() { Text = "A", FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) };
                row_height += padding + (int)DependencyService.Get<Helpers.TextMeter>().MeasureTextSize(label2.Text, 4000, label2.FontSize, label2.FontFamily).Height;
            }

            if (campos_visiveis[2])
            {
                Label label3 = new Label() { Text = "A", FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) };
                row_height += padding + (int)DependencyService.Get<Helpers.TextMeter>().MeasureTextSize(label3.Text, 4000, label3.FontSize, label3.FontFamily).Height;
            }

            // This small line is added once if any of indexes 10, 11 or 9 is visible, not once per
            // field.
            if (campos_visiveis[10]
                || campos_visiveis[11]
                || campos_visiveis[9])
            {
                Label label = new Label() { Text = "A", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                row_height += (int)DependencyService.Get<Helpers.TextMeter>().MeasureTextSize(label.Text, 4000, label.FontSize, label.FontFamily).Height;
            }

            return row_height;
        }

        public void ClientesListView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The handler sees every property change of the list, so only a change of IsRefreshing
            // leads to the scroll.
            if (e.PropertyName == "IsRefreshing")
            {
                if (BindingContext is Zonas vm)
                {
                    // Matches the list item to the next client by CLIENTE_ID; with no match, the
                    // list is not scrolled.
                    VisitaViewModel cliente_atual = vm.ItemsSourceClientes.FirstOrDefault(x => x.ID_CLIENTE.CLIENTE_ID == vm.ProximoCliente.CLIENTE_ID);
                    if (cliente_atual != null)
                    {
                        ((Xamarin.Forms.ListView)sender).ScrollTo(cliente_atual, ScrollToPosition.MakeVisible, false);
                    }
                }
            }
        }
    }
}
