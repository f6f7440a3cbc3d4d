/*
 * Backs a page holding a list whose tapped rows are deselected at once, so no row stays
 * highlighted.
 */
using commerce.Classes;
using Newtonsoft.Json;
using Xamarin.Forms;
using commerce.Services;
using commerce.Controls;
using ZXing.Net.Mobile.Forms;
using Plugin.Permissions.Abstractions;
using Acr.UserDialogs;

namespace commerce.Pages.Sistema
{
    public partial class Legendas : BasePage
    {
        public Legendas()
        {
            // Builds the XAML-declared elements, such as LegendaListView, which must exist before
            // any handler touches them.
            InitializeComponent();
        }


        public void LegendaListView_HandleItemTapped(object sender, ItemTappedEventArgs e)
        {
            
            // A null selection removes the highlight after each tap.
            LegendaListView.SelectedItem = null;
        }
    }
}
