/*
 * Builds a customer details page in code as a table of sections whose cells bind to the page's
 * binding context, each cell's visibility read by index from a boolean-array config. Two sections
 * rebuild their own cells whenever their binding context changes. One lists string pairs. The
 * other lists bills up to a configured count, then adds a cell that runs a command for the rest.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using aka;
using commerce.Classes;
using commerce.Controls.Xaml;

using commerce.Controls;
using commerce.ViewModels.Clientes;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Terminal;
using Button = Xamarin.Forms.Button;
using TableView = Xamarin.Forms.TableView;

namespace commerce.Pages.Clientes {

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Cliente_DetalhesPage : BasePage {

		public Cliente_DetalhesPage () {
			InitializeComponent ();
		}

		// Set at the end of InitializeComponent.
		private Cliente_DetalhesPage thisPage;
		private TableSection InfoAddTableSection, ConfirmarTitulosTableSection;

		/// <summary>
		/// Setting with the number of bills listed before the "more" cell.
		/// </summary>
		static class KEYS { public const string LIST_TITULOS_QTD_ITENS = nameof(LIST_TITULOS_QTD_ITENS); }

		/// <summary>
		/// Texts of the cell that opens the remaining bills.
		/// </summary>
		static class METHODS { public const string L1 = "Mais 1 título", L2 = "Mais {0} títulos"; }

        /// <summary>
        /// Sections are added to the root in display order. The integer passed to DetailCell is the
        /// config index that decides whether that row is shown.
        /// </summary>
        private void InitializeComponent()
        {
            Title = Translate(aka.bje.t());
            Icon = aka.bje.au();

            var tableView = new Controls.TableView { HasUnevenRows = true };
            var root = new TableRoot();

            var geralSection = new TableSection(Translate(aka.bje.aV()));
            geralSection.Add(DetailCell(aka.bje.av(), NullableBinding(aka.bje.aW()), 0));
            geralSection.Add(DetailCell(aka.bje.Sj(), new Binding(aka.bje.yP()), 26));
            geralSection.Add(DetailCell(aka.bje.aY(), NullableBinding(aka.bje.aG()), 1));
            geralSection.Add(DetailCell(aka.bje.oY(), NullableBinding(aka.bje.xy()), 2));
            geralSection.Add(DetailCell(aka.bje.az(), new Binding(aka.bje.yp()), 13));
            geralSection.Add(DetailCell(aka.bje.SM(), new Binding(aka.bje.yQ()), 4));
            geralSection.Add(DetailCell(aka.bje.SN(), NullableBinding(aka.bje.yq()), 8));
            root.Add(geralSection);

            var enderecoSection = new TableSection(Translate(aka.bje.Pr()));
            enderecoSection.Add(DetailCell(aka.bje.SO(), NullableBinding(aka.bje.ik()), 5));
            enderecoSection.Add(DetailCell(aka.bje.SP(), NullableBinding(aka.bje.yR()), 5));
            enderecoSection.Add(DetailCell(aka.bje.SQ(), NullableBinding(aka.bje.yr()), 5));
            enderecoSection.Add(DetailCell(aka.bje.Ps(), NullableBinding(aka.bje.@in()), 23));
            enderecoSection.Add(DetailCell(aka.bje.PA(), NullableBinding(aka.bje.il()), 6));
            enderecoSection.Add(DetailCell(aka.bje.io(), new Binding(aka.bje.yS()), 12));
            enderecoSection.Add(DetailCell(aka.bje.Ss(), new Binding(aka.bje.ys()), 7));
            enderecoSection.Add(DetailCell(aka.bje.ef(), NullableBinding(aka.bje.iD()), 10));
            enderecoSection.Add(DetailCell(aka.bje.aH(), NullableBinding(aka.bje.ia()), 9));
            enderecoSection.Add(DetailCell(aka.bje.PW(), NullableBinding(aka.bje.iq()), 11));
            root.Add(enderecoSection);

            var contatoSection = new TableSection(Translate(aka.bje.Ba()));
            contatoSection.Add(DetailCell(aka.bje.BC(), new Binding(aka.bje.yT()), 19));
            contatoSection.Add(DetailCell(aka.bje.sK(), new Binding(aka.bje.yt()), 21));
            contatoSection.Add(DetailCell(aka.bje.sL(), new Binding(aka.bje.yU()), 24));
            contatoSection.Add(DetailCell(aka.bje.oZ(), new Binding(aka.bje.yu()), 27));
            root.Add(contatoSection);

            var comercialSection = new TableSection(Translate(aka.bje.yV()));
            comercialSection.Add(DetailCell(aka.bje.PF(), new Binding(aka.bje.yv()), 13));
            comercialSection.Add(DetailCell(aka.bje.yW(), new Binding(aka.bje.yw()), 14));
            comercialSection.Add(DetailCell(aka.bje.PG(), new Binding(aka.bje.yX()), 15));
            comercialSection.Add(DetailCell(aka.bje.ac(), new Binding(aka.bje.yx()), 20));
            comercialSection.Add(DetailCell(aka.bje.Pj(), new Binding(aka.bje.yY()), 25));
            root.Add(comercialSection);

            var infoAddSection = new TableSection(Translate(aka.bje.bD()));
            infoAddSection.SetBinding(BindableObject.BindingContextProperty, new Binding(aka.bje.bd()));
            infoAddSection.BindingContextChanged += InfoAddTableSection_OnBindingContextChanged;
            infoAddSection.Add(new TextDetailViewCell { IsVisible = ConfigVisible(22) });
            root.Add(infoAddSection);

            var observacaoSection = new TableSection(Translate(aka.bje.bE()));
            var observacaoCell = new Controls.ViewCell();
            observacaoCell.SetBinding(Controls.ViewCell.IsVisibleProperty, new Binding(aka.bje.yy()));
            var observacaoLayout = new StackLayout { Padding = new Thickness(10d) };
            var observacaoLabel = new Label { LineBreakMode = LineBreakMode.WordWrap };
            observacaoLabel.SetBinding(Label.TextProperty, new Binding(aka.bje.be()));
            observacaoLayout.Children.Add(observacaoLabel);
            observacaoCell.View = observacaoLayout;
            observacaoSection.Add(observacaoCell);
            root.Add(observacaoSection);

            var confirmarTitulosSection = new TableSection(aka.bje.yZ());
            confirmarTitulosSection.SetBinding(BindableObject.BindingContextProperty, new Binding(aka.bje.yz()));
            confirmarTitulosSection.BindingContextChanged += ConfirmarTitulosTableSection_OnBindingContextChanged;
            var confirmarTitulosCell = new TextDetailViewCell();
            confirmarTitulosCell.SetBinding(TextDetailViewCell.IsVisibleProperty, new Binding(aka.bje.ZA(), source: this));
            confirmarTitulosSection.Add(confirmarTitulosCell);
            root.Add(confirmarTitulosSection);

            var financeiroSection = new TableSection(aka.bje.Za());
            financeiroSection.Add(ValueCell(aka.bje.ZB(), aka.bje.Zb()));
            financeiroSection.Add(ValueCell(aka.bje.ZC(), aka.bje.Zc()));
            financeiroSection.Add(ValueCell(aka.bje.ZD(), aka.bje.Zd()));
            root.Add(financeiroSection);

            var botoesSection = new TableSection();
            var botoesCell = new Controls.ViewCell();
            botoesCell.SetBinding(Controls.ViewCell.IsVisibleProperty, new Binding(aka.bje.yy()));
            var botoesLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10d),
                Orientation = StackOrientation.Horizontal
            };
            var primeiroButton = new Button
            {
                Style = (Style)Application.Current.Resources[aka.bje.ES()],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = aka.bje.aE()
            };
            primeiroButton.SetBinding(Button.CommandProperty, new Binding(aka.bje.Nj()));
            botoesLayout.Children.Add(primeiroButton);
            var segundoButton = new Button
            {
                Style = (Style)Application.Current.Resources[aka.bje.En()],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = aka.bje.aD()
            };
            segundoButton.SetBinding(Button.CommandProperty, new Binding(aka.bje.NK()));
            botoesLayout.Children.Add(segundoButton);
            botoesCell.View = botoesLayout;
            botoesSection.Add(botoesCell);
            root.Add(botoesSection);

            tableView.Root = root;
            Content = tableView;

            thisPage = this;
            InfoAddTableSection = infoAddSection;
            ConfirmarTitulosTableSection = confirmarTitulosSection;
        }

        private static string Translate(string key)
        {
            // The extension is called directly with a null service provider, so translation here
            // cannot rely on any XAML context.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static bool ConfigVisible(int indice)
        {
            var config = new Config
            {
                Parametro = aka.bje.SJ(),
                Tipo = Config.ConfigReturnType.BooleanArray,
                Indice = indice
            };
            // The extension's result is cast straight to bool, so the chosen index must resolve to
            // a boolean.
            return (bool)((IMarkupExtension)config).ProvideValue(null);
        }

        private static Binding NullableBinding(string path)
        {
            // When the bound value is null, the cell shows a translated placeholder instead of an
            // empty detail.
            return new Binding(path) { TargetNullValue = Translate(aka.bje.yO()) };
        }

        private static TextDetailViewCell DetailCell(string textKey, Binding detail, int indice)
        {
            var cell = new TextDetailViewCell { Text = Translate(textKey) };
            cell.SetBinding(TextCell.DetailProperty, detail);
            cell.IsVisible = ConfigVisible(indice);
            return cell;
        }

        private static TextDetailViewCell ValueCell(string textKey, string path)
        {
            var cell = new TextDetailViewCell();
            cell.SetBinding(TextDetailViewCell.IsVisibleProperty, new Binding(aka.bje.yy()));
            cell.Text = Translate(textKey);
            cell.SetBinding(TextCell.DetailProperty, new Binding(path, stringFormat: aka.bje.aK()));
            return cell;
        }


		void InfoAddTableSection_OnBindingContextChanged(object sender, EventArgs e) {
			TableSection ts = sender as TableSection;
			Dictionary<string, string> info = ts?.BindingContext as Dictionary<string, string>;
			if (info == null) { return; }

			// Clearing drops the placeholder cell built in InitializeComponent. An empty
			// dictionary therefore leaves the section with no cells.
			ts.Clear();

			foreach (var item in info) {
				ts.Add(new TextDetailViewCell { Text = item.Key, Detail = item.Value });
			}
		}

		void ConfirmarTitulosTableSection_OnBindingContextChanged(object sender, EventArgs e) {
			TableSection ts = sender as TableSection;
			ClienteTitulos titulos = ts?.BindingContext as ClienteTitulos;
			if (titulos == null) { return; }

			// The table is reached through the first cell's parent, so it must be read before
			// Clear empties the section.
			TableView tv = ts[0].Parent as TableView;
			ts.Clear();

			// The counter starts at minus the limit and rises once per bill, so a bill is added
			// only while it is still negative. With a limit of 3 and 5 bills, three rows are added
			// and the counter ends at 2.
			int qdt = -TerminalParams.Instance.getInt(KEYS.LIST_TITULOS_QTD_ITENS);

			foreach (ClienteTitulo ttl in titulos.Titulos) {
				if (qdt++ < 0)
					ts.Add(new TextDetailViewCell { Text = ttl.VENCIMENTO.ToString("d"), Detail = ttl.VALOR.ToString("c") });
			}

			// When there is no titulo at all, the whole section is removed from the table.
			if (qdt <= 0) {
				// Removal happens only when nothing was listed, for example with an empty bill
				// list.
				if (ts.Count == 0)
					tv.Root.Remove(ts);
				return;
			}
			if (qdt == 1) {
				// The command is null when the page's binding context is not a Cliente.
				ts.Add(new TextDetailViewCell { Text = METHODS.L1, Command = (this.BindingContext as Cliente)?.ConfirmPageTitulosCommand, ShowDisclousure = true });
			}
			else {
				ts.Add(new TextDetailViewCell { Text = string.Format(METHODS.L2, qdt), Command = (this.BindingContext as Cliente)?.ConfirmPageTitulosCommand, ShowDisclousure = true });
			}
		}
	}
}
