/*
 * Code-behind for a XAML-compiled page derived from BasePage that adds no logic beyond loading its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls;
using commerce.Views;
using commerce.Helpers;

namespace commerce.Pages.Produtos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProdutosFiltroPage_Precos : BasePage
    {

        #region Métodos

        public ProdutosFiltroPage_Precos()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }

        #endregion
    }
}
