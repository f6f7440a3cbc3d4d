/*
 * Code-behind for a compiled-XAML page whose list clears its selection after every tap, so tapped
 * rows don't stay highlighted.
 */
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Sistema
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuscaPageEx : BasePage
    {
        public BuscaPageEx()
        {
            InitializeComponent();
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Setting null deselects the tapped row right away.
            ListView.SelectedItem = null;
        }
    }
}
