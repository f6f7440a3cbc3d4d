/*
 * Shows messages in two lists whose row height comes from measuring a bold sample text. Taps go to
 * the bound view model's select command, and cell context actions are dropped unless terminal
 * parameters turn them on.
 */
using System;
using commerce.Controls;
using commerce.Helpers;
using System.Linq;
using commerce.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.ViewModels.Mensagens;
using commerce.Terminal;
using ListView = Xamarin.Forms.ListView;
using ViewCell = Xamarin.Forms.ViewCell;

namespace commerce
{
	using S = commerce.Resources.S;

	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class MensagensPage : BaseTabbedPage
	{
		public MensagensPage ()
		{
			InitializeComponent ();
			// Must follow InitializeComponent, because it sets RowHeight on the lists the XAML
			// creates.
			AjustarTamanhoCelula ();
		}

		private void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			((ListView)sender).SelectedItem = null;
			(BindingContext as Mensagens)?.SelectCommand.Execute (e.Item);
		}

		private void OnCellBindingContextChanged(object sender, EventArgs e)
		{
			OnBindingContextChanged();

			var cell = (ViewCell)sender;

			// Both flags default to false, so each action is removed unless its parameter is set.
			bool mostrarCap = TerminalParams.Instance.getBoolean (S.MostrarCancelarPedido, false);
			bool mostrarEp = TerminalParams.Instance.getBoolean (S.MostrarExcluirPedido, false);

			if (!mostrarCap)
			{
				cell.ContextActions.Remove (cell.ContextActions.FirstOrDefault (item => (string)item.Icon == S.setcor));
			}
			if (!mostrarEp)
			{
				cell.ContextActions.Remove(cell.ContextActions.FirstOrDefault(item => (string)item.Icon == S.OC));
			}
		}
	
		private void AjustarTamanhoCelula()
		{

			var baseLabel = new Label
			{
				Text = S.M,
				FontAttributes = FontAttributes.Bold
			};

			// The 4000 width keeps the sample on one line, so only its line height is measured.
			var measureCell = DependencyService.Get<TextMeter>()
												 .MeasureTextSize(
													 baseLabel.Text,
													 4000,
													 baseLabel.FontSize,
													 baseLabel.FontFamily);

			var altura = measureCell.Height;
			var spacing = new StackLayout().Spacing;
			altura += spacing;
			// Three text lines plus spacing: height 20 and spacing 6 give (20+6)*3+6 = 84.
			altura *= 3;
			altura += spacing;

			ListaMensagens.RowHeight = (int)altura;
			ListaMensagensNaoLidas.RowHeight = (int)altura;
		}
	}
}
