using commerce.Controls;
using commerce.Services;
using commerce.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce
{
	public partial class Pedidos_DetalhesPage : BasePage
    {
		/// <summary>
		/// Partial class; InitializeComponent loads the matching XAML layout and creates named
		/// elements.
		/// </summary>
		public Pedidos_DetalhesPage ()
		{
			InitializeComponent ();
		}
    }
}
