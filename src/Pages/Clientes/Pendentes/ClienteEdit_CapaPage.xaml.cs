using commerce.Controls;
using commerce.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Clientes.Pendentes
{
	public partial class ClienteEdit_CapaPage : BasePage
	{
		
		
		/// <summary>
		/// Building the layout happens only here, so it runs once per page instance.
		/// </summary>
		public ClienteEdit_CapaPage()
		{
			// Loads the XAML layout; controls are null until this call returns.
			InitializeComponent();
		
			
		}
		

		

		
		
		
		
	}
}
