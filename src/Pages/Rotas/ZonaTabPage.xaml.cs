using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls.Xaml;

namespace commerce.Pages.Rotas
{
    public partial class ZonaTabPage : TabbedPage
    {

        public ZonaTabPage()
        {
            // Builds the zoning and extra-customers tabs and the toolbar Add item bound to
            // AddVisitaExtraCommand.
            InitializeComponent();
        }
        
    }
}
