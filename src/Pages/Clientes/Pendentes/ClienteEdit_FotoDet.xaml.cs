/*
 * Code-behind for a page whose content is declared entirely in its XAML.
 */
using Nextdata.Extensions;
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls.Behaviors;

namespace commerce.Pages.Clientes.Pendentes
{
	public partial class ClienteEdit_FotoDet : BasePage
	{
		public ClienteEdit_FotoDet()
		{
			// Builds the XAML-declared controls; without this call the page stays empty.
			InitializeComponent();
		}
	}
}
