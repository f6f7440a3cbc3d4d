/*
 * Lists pending clients, removing the delete action from cells whose record is no longer new, and
 * sizes the list's rows from measured text. The constructor builds the UI, then computes the row
 * height once.
 */
using System;
using System.Linq;
using commerce.Controls;
using commerce.Helpers;

namespace commerce.Pages.Clientes.Pendentes {
	public partial class ClienteEditListPage:BasePage {

		public ClienteEditListPage() {
			InitializeComponent();
			GetRowHeight();
		}

		private void ViewCell_OnBindingContextChanged(object sender, EventArgs e) {
			base.OnBindingContextChanged();
			//Se o cliente já foi sincronizado
			if(((Xamarin.Forms.ViewCell)sender).BindingContext != null && ((DB.CLIENTE_PND)((Xamarin.Forms.ViewCell)sender).BindingContext).__ATTRIB__ != SQLiteObject.enuAttrib.New) {
				var sendercell = (Xamarin.Forms.ViewCell)sender;

				//Então não mostra a opção de excluir
				var menuitem = sendercell.ContextActions.FirstOrDefault(x => x.Text == commerce.Resources.AppResources.Apagar);
				if(menuitem != null)
					sendercell.ContextActions.Remove(menuitem);
			}
		}

		/// <summary>
		/// Row height is one bold large line plus two small lines, each preceded by default
		/// spacing, plus a final spacing: spacing 6, large 30, small 18 gives 90.
		/// </summary>
		private void GetRowHeight() {
			int top=(int)new Xamarin.Forms.StackLayout().Spacing;
			var height = 0;

			var lbl = new Xamarin.Forms.Label() { Text = aka.bje.M(), FontAttributes = Xamarin.Forms.FontAttributes.Bold, FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Large, typeof(Xamarin.Forms.Label)) };
			height += top+(int)Xamarin.Forms.DependencyService.Get<commerce.Helpers.TextMeter>().MeasureTextSize(lbl.Text, 4000, lbl.FontSize, lbl.FontFamily).Height;

			var lbl2 = new Xamarin.Forms.Label() { Text = aka.bje.M(), FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Small, typeof(Xamarin.Forms.Label)) };
			var HT = (int)Xamarin.Forms.DependencyService.Get<commerce.Helpers.TextMeter>().MeasureTextSize(lbl2.Text, 4000, lbl2.FontSize, lbl2.FontFamily).Height;
			// The small line is measured once and counted for both small rows.
			height += top+HT;
			height += top+HT;

			CLIENTESPNDListView.RowHeight = height+top;
		}
	}
}
