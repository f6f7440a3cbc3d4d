/*
 * Code-behind for a XAML page derived from BasePage; the constructor only builds the markup.
 */
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Clientes {
    
    
    public partial class Clientes_FiltroPage : BasePage {
        
        public Clientes_FiltroPage() {
            // Builds the controls declared in the paired XAML before the page is used.
            InitializeComponent();
        }
    }
}
