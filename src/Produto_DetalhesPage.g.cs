using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace commerce {
	/// <summary>
	/// Page que exibe os detalhes de um produto
	/// </summary>
	[XamlFilePath("Pages/Produtos/Produto_DetalhesPage.xaml")]
	public partial class Produto_DetalhesPage : ContentPage {
		private void InitializeComponent(){
			var nameScope = new global::Xamarin.Forms.Internals.NameScope();
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			var listSection = new TableSection();
			((INameScope)nameScope).RegisterName(aka.bje.aU(), listSection);
			m_MainSection = listSection;

			Title = Translate(aka.bje.t());
			SetValue(Page.IconProperty, new FileImageSourceConverter().ConvertFromInvariantString(aka.bje.au()));

			var table = new global::commerce.Controls.TableView();
			table.SetValue(Xamarin.Forms.TableView.HasUnevenRowsProperty, true);
			var root = new TableRoot();

			var section1 = new TableSection();
			section1.Title = Translate(aka.bje.aV());
			section1.Add(DetailCell(aka.bje.av(), new Binding(aka.bje.aW()), 0));
			section1.Add(DetailCell(aka.bje.aX(), new Binding(aka.bje.ax()), 20));
			section1.Add(DetailCell(aka.bje.aY(), new Binding(aka.bje.aG()), 1));
			section1.Add(DetailCell(aka.bje.ay(), new Binding(aka.bje.aZ()), 9));
			section1.Add(DetailCell(aka.bje.az(), new Binding(aka.bje.BA()), 13));
			root.Add(section1);

			var section2 = new TableSection();
			section2.Title = Translate(aka.bje.Ba());
			section2.Add(DetailCell(aka.bje.BB(), new Binding(aka.bje.Bb()), 14));
			section2.Add(DetailCell(aka.bje.BC(), new Binding(aka.bje.Bc()), 3));
			section2.Add(DetailCell(aka.bje.BD(), new Binding(aka.bje.Bd()), 4));
			section2.Add(DetailCell(aka.bje.BE(), new Binding(aka.bje.Be()), 19));
			section2.Add(DetailCell(aka.bje.BF(), new Binding(aka.bje.Bf()), 21));
			section2.Add(DetailCell(aka.bje.BG(), new Binding(aka.bje.Bg()), 25));
			section2.Add(DetailCell(aka.bje.BH(), new Binding(aka.bje.Bh()), 26));
			section2.Add(DetailCell(aka.bje.BI(), new Binding(aka.bje.Bi()), 31));
			root.Add(section2);

			var section3 = new TableSection();
			section3.Title = Translate(aka.bje.BJ());
			section3.Add(DetailCell(aka.bje.Bj(), new Binding(aka.bje.BK()), 27));
			section3.Add(DetailCell(aka.bje.Bk(), new Binding(aka.bje.BL()), 28));
			root.Add(section3);

			var section4 = new TableSection();
			section4.Title = Translate(aka.bje.Bl());
			section4.Add(DetailCell(aka.bje.Bl(), new Binding(aka.bje.BM()), 5));
			section4.Add(DetailCell(aka.bje.Bm(), new Binding(aka.bje.BN()), 2));
			root.Add(section4);

			var section5 = new TableSection();
			section5.Title = Translate(aka.bje.Bn());
			section5.Add(DetailCell(aka.bje.BO(), new Binding(aka.bje.Bo()), 29));
			section5.Add(DetailCell(aka.bje.BP(), new Binding(aka.bje.Bp()), 6));
			section5.Add(DetailCell(aka.bje.BQ(), new Binding(aka.bje.Bq()), 7));
			section5.Add(DetailCell(aka.bje.BR(), new Binding(aka.bje.Br()), 22));
			section5.Add(DetailCell(aka.bje.BS(), new Binding(aka.bje.Bs()), 23));
			root.Add(section5);

			var section6 = new TableSection();
			section6.Title = Translate(aka.bje.BT());
			section6.Add(DetailCell(aka.bje.Bt(), new Binding(aka.bje.BU()), 11));
			section6.Add(DetailCell(aka.bje.Bu(), new Binding(aka.bje.Bv(), stringFormat: aka.bje.BV()), 10));
			section6.Add(DetailCell(aka.bje.BW(), new Binding(aka.bje.Bw(), stringFormat: aka.bje.BV()), 12));
			section6.Add(DetailCell(aka.bje.BX(), new Binding(aka.bje.Bx(), stringFormat: aka.bje.aK()), 16));
			section6.Add(DetailCell(aka.bje.BY(), new Binding(aka.bje.By(), stringFormat: aka.bje.aK()), 16));
			section6.Add(DetailCell(aka.bje.BZ(), new Binding(aka.bje.Bz(), stringFormat: aka.bje.aK()), 30));
			root.Add(section6);

			var section7 = new TableSection();
			section7.Title = Translate(aka.bje.v());
			section7.Add(DetailCell(aka.bje.bA(), new Binding(aka.bje.ba()), 15));
			section7.Add(DetailCell(aka.bje.bB(), new Binding(aka.bje.bb(), stringFormat: aka.bje.BV()), 15));
			section7.Add(DetailCell(aka.bje.bC(), new Binding(aka.bje.bc(), stringFormat: aka.bje.BV()), 15));
			root.Add(section7);

			listSection.Title = Translate(aka.bje.bD());
			listSection.SetBinding(BindableObject.BindingContextProperty, aka.bje.bd());
			listSection.BindingContextChanged += TableSection_PropertyChanged;
			var listCell = new global::commerce.Controls.TextDetailViewCell();
			listCell.IsVisible = ConfigFlag(18);
			listSection.Add(listCell);
			root.Add(listSection);

			var noteSection = new TableSection();
			noteSection.Title = Translate(aka.bje.bE());
			var noteCell = new global::commerce.Controls.ViewCell();
			noteCell.IsVisible = ConfigFlag(17);
			var noteLayout = new StackLayout();
			noteLayout.Padding = new Thickness(10);
			var noteLabel = new Label();
			noteLabel.SetBinding(Label.TextProperty, aka.bje.be());
			noteLabel.LineBreakMode = LineBreakMode.WordWrap;
			noteLayout.Children.Add(noteLabel);
			noteCell.View = noteLayout;
			noteSection.Add(noteCell);
			root.Add(noteSection);

			table.Root = root;
			Content = table;
		}

		private static global::commerce.Controls.TextDetailViewCell DetailCell(string textKey, BindingBase detail, int configIndex) {
			var cell = new global::commerce.Controls.TextDetailViewCell();
			cell.Text = Translate(textKey);
			cell.SetBinding(TextCell.DetailProperty, detail);
			cell.IsVisible = ConfigFlag(configIndex);
			return cell;
		}

		private static string Translate(string key) {
			var extension = new global::commerce.Controls.Xaml.TranslateExtension();
			extension.Text = key;
			return (string)((IMarkupExtension)extension).ProvideValue(null);
		}

		private static bool ConfigFlag(int index) {
			var extension = new global::commerce.Controls.Xaml.Config();
			extension.Parametro = aka.bje.aw();
			extension.Tipo = global::commerce.Controls.Xaml.Config.ConfigReturnType.BooleanArray;
			extension.Indice = index;
			return (bool)((IMarkupExtension)extension).ProvideValue(null);
		}
	}
}
