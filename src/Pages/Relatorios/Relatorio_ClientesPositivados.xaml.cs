/*
 * Report page whose XAML is compiled at build time; the constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Relatorios
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Relatorio_ClientesPositivados : RelatorioBasePage
	{
		public Relatorio_ClientesPositivados() => InitializeComponent();
	}
}
