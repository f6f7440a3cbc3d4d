/*
 * Tabbed page whose contents are declared in its paired XAML file.
 */
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Rotas
{
    public partial class RotaTabPage : TabbedPage
    {
		public RotaTabPage ()
		{
			// Builds the XAML-declared tabs; without it the page has none.
			InitializeComponent ();
        }
	}
}
