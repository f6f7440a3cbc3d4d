/*
 * Code-behind for a ContentView whose constructor only loads its XAML-declared layout through
 * InitializeComponent.
 */
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce
{
	[XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public partial class ProdutosViewCell_Listagem : ContentView
    {
        public ProdutosViewCell_Listagem ()
        {
            InitializeComponent ();
        }
    }
}
