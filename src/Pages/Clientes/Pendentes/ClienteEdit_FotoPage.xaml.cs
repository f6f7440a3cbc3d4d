/*
 * Code-behind for a page whose layout comes entirely from its XAML, compiled ahead of time by the
 * class attribute.
 */
using Nextdata.Extensions;
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls.Behaviors;

namespace commerce.Pages.Clientes.Pendentes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClienteEdit_FotoPage : BasePage
	{
		public ClienteEdit_FotoPage()
		{
			// Builds the controls declared in XAML; skipping it leaves the page blank.
			InitializeComponent();
		}
	}
}
