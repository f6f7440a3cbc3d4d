/*
 * Code-behind for a promotions list that passes each tapped item to the bound Promocoes view model
 * and clears every selection so rows never stay highlighted.
 */
namespace commerce.Pages.Produtos {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using commerce.Controls;
    using commerce.ViewModels.Produtos;
    using ListView = Xamarin.Forms.ListView;
    
    
    public partial class PromocoesPage : BasePage {
        
        public PromocoesPage() {
            this.InitializeComponent();
        }

        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e) {
            ((ListView)sender).SelectedItem = null;

            // Taps are ignored unless the page is bound to a Promocoes view model.
            if (BindingContext is Promocoes promocoesVM) {
                promocoesVM.setResult((Promocao)e.Item);
            }
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
            // Clearing SelectedItem below raises this event again with null, so this return stops
            // it from repeating.
            if (e.SelectedItem == null)
                return; // ignore deselection

            ((ListView)sender).SelectedItem = null;
        }
    }
}
