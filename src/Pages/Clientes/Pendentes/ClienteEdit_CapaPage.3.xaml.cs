using Nextdata.Extensions;
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controllers;

namespace commerce.Pages.Clientes.Pendentes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClienteEdit_CapaPage : BasePage
	{
		
	}
}
