/*
 * Code-behind for a Xamarin.Forms page derived from BasePage, whose constructor just loads its
 * compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using commerce.Controls;

namespace commerce.Pages.Relatorios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Relatorio_BuscaPedidoFiltroPage : BasePage
    {
        public Relatorio_BuscaPedidoFiltroPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();

        }
    }
}
