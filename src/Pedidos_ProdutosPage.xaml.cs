/*
 * Code-behind for a XAML page compiled at build time, whose constructor only loads the markup
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls.Xaml;
using Syncfusion.SfDataGrid.XForms;
using commerce.Converters;
using commerce.Controls;
using static commerce.Controls.Xaml.Config;

namespace commerce
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Pedidos_ProdutosPage : BasePage
	{
		public Pedidos_ProdutosPage()
		{
			// Builds the elements declared in the paired XAML, so named elements are unset until
			// this call.
			InitializeComponent();
        }
    }
}
