/*
 * Xamarin.Forms page deriving from BasePage whose constructor builds its layout from compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.Data.Extensions;
using Syncfusion.SfDataGrid.XForms;
using SQLite;
using commerce.Controls;


namespace commerce.Pages.Produtos
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Produto_EmbalagemPage : BasePage
	{
		public Produto_EmbalagemPage()
		{
			// Creates the controls declared in the XAML, so they exist only after this call.
			InitializeComponent();
		}
	}
}
