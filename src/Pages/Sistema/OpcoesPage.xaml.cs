/*
 * Code-behind for a Xamarin.Forms tabbed page whose content comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Sistema
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpcoesPage : TabbedPage
    {
        public OpcoesPage()
        {
            // Builds the page's tabs and controls from that XAML.
            InitializeComponent();
        }
    }
}
