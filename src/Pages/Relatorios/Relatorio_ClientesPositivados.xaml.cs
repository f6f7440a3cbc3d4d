using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Relatorios
{
	[XamlFilePath("Pages/Relatorios/Relatorio_ClientesPositivados.xaml")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Relatorio_ClientesPositivados : RelatorioBasePage
	{
		public Relatorio_ClientesPositivados() => InitializeComponent();
	}
}
