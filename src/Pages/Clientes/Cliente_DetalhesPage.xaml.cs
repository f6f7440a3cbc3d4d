using System;
using System.Collections.Generic;

using commerce.Controls;
using commerce.ViewModels.Clientes;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Terminal;

namespace commerce.Pages.Clientes {

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Cliente_DetalhesPage : BasePage {

		public Cliente_DetalhesPage () {
			InitializeComponent ();
		}

		void InfoAddTableSection_OnBindingContextChanged(object sender, EventArgs e) {
			TableSection ts = sender as TableSection;
			Dictionary<string, string> info = ts?.BindingContext as Dictionary<string, string>;
			if (info == null) { return; }

			ts.Clear();

			foreach (var item in info) {
				ts.Add(new TextDetailViewCell { Text = item.Key, Detail = item.Value });
			}
		}

		void ConfirmarTitulosTableSection_OnBindingContextChanged(object sender, EventArgs e) {
			TableSection ts = sender as TableSection;
			ClienteTitulos titulos = ts?.BindingContext as ClienteTitulos;
			if (titulos == null) { return; }

			// The TableView is taken from the first cell before Clear removes it.
			TableView tv = ts[0].Parent as TableView;
			ts.Clear();

			// qdt starts at minus the configured limit. Each titulo increments it, and only those
			// seen while it is still negative get a cell. Afterwards it equals the count not
			// shown. For example, with a limit of 3 and 5 titulos, 3 cells are added and qdt ends
			// at 2.
			int qdt = -TerminalParams.Instance.getInt(KEYS.LIST_TITULOS_QTD_ITENS);

			foreach (ClienteTitulo ttl in titulos.Titulos) {
				if (qdt++ < 0)
					ts.Add(new TextDetailViewCell { Text = ttl.VENCIMENTO.ToString("d"), Detail = ttl.VALOR.ToString("c") });
			}

			// When no titulo is left over, the whole section is removed from the table.
			if (qdt <= 0) {
				tv.Root.Remove(ts);
				return;
			}
			if (qdt == 1) {
				ts.Add(new TextDetailViewCell { Text = METHODS.L1, Command = (this.BindingContext as Cliente)?.ConfirmPageTitulosCommand, ShowDisclousure = true });
			}
			else {
				ts.Add(new TextDetailViewCell { Text = string.Format(METHODS.L2, qdt), Command = (this.BindingContext as Cliente)?.ConfirmPageTitulosCommand, ShowDisclousure = true });
			}
		}
	}
}
