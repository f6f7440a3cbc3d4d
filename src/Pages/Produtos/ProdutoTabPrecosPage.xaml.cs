/*
 * A Xamarin.Forms page derived from BasePage; its layout comes entirely from its compiled XAML.
 */
using commerce.Classes;
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Produtos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProdutoTabPrecosPage : BasePage
    {
        public ProdutoTabPrecosPage()
        {
            // Builds the XAML-declared controls; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
