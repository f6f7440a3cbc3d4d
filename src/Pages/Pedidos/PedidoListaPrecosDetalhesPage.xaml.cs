/*
 * Code-behind for a XAML page that adds nothing to BasePage beyond loading its compiled markup.
 */
using commerce.Controls;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Pedidos
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PedidoListaPrecosDetalhesPage : BasePage
	{
		public PedidoListaPrecosDetalhesPage ()
		{
			// Named XAML elements stay null until this call builds them.
			InitializeComponent();
		} 
	}
}
