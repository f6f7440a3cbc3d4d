/*
 * Code-behind for a Xamarin.Forms page derived from BasePage, with its layout compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce;
using commerce.Controls;

namespace commerce.Pages.Pedidos.Kits
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Pedido_KitFixoPage : BasePage
	{
        internal Pedido_KitFixoPage()
		{
			// Builds the XAML-declared controls; named elements stay null until this call returns.
			InitializeComponent();
		}
	}
}
