/*
 * Page derived from BasePage whose constructor only loads its XAML-defined layout.
 */
using System.Runtime.CompilerServices;
using commerce.Controls;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Rotas
{
	public partial class Rota_SolicitaClientePage : BasePage
	{
		public Rota_SolicitaClientePage()
		{
			// Builds the controls declared in the page's XAML markup.
			InitializeComponent();
		}
	}
}
