/*
 * Builds a settings-style page in code, with a title, two toolbar items, a section of picker,
 * detail and switch cells, and an apply button. Labels come from translation keys. Most values and
 * commands are bound by path strings to the page's binding context. Each picker cell goes through
 * SetupPickerCell and then usually BindState, so its items, selection, visibility and enabled
 * state follow the view model. A few cells instead get a one-time visibility from a configuration
 * flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls;
using commerce.Controls.Xaml;
using Button = Xamarin.Forms.Button;

namespace commerce.Pages.Produtos
{
	public partial class ProdutosFiltroPage : BasePage
	{

		public ProdutosFiltroPage ()
		{
			// Must run first because it creates the named elements such as leftToolbarItem and
			// pickerCell1; touching them earlier would find null fields.
			InitializeComponent ();

			this.SetBinding(TitleProperty, aka.bje.cW());

			leftToolbarItem.Text = Translate(aka.bje.aD());
			leftToolbarItem.SetBinding(MenuItem.CommandProperty, aka.bje.NK());
			// The converter turns the file name string into a FileImageSource, the same conversion
			// XAML applies to an Icon attribute.
			leftToolbarItem.SetValue(MenuItem.IconProperty, new FileImageSourceConverter().ConvertFromInvariantString(aka.bje.ad()));

			rightToolbarItem.Text = Translate(aka.bje.aE());
			rightToolbarItem.SetBinding(MenuItem.CommandProperty, aka.bje.Nj());
			rightToolbarItem.SetValue(MenuItem.IconProperty, new FileImageSourceConverter().ConvertFromInvariantString(aka.bje.ae()));

			filterSection.Title = Translate(aka.bje.Ot());

			SetupPickerCell(pickerCell1, aka.bje.oW(), aka.bje.aJ(), aka.bje.tF(), aka.bje.ow());
			BindState(pickerCell1, aka.bje.tf(), aka.bje.tG());

			SetupPickerCell(pickerCell2, aka.bje.tg(), aka.bje.aJ(), aka.bje.tH(), aka.bje.Pc());
			BindState(pickerCell2, aka.bje.th(), aka.bje.tI());

			SetupPickerCell(pickerCell3, aka.bje.BF(), aka.bje.aJ(), aka.bje.ti(), aka.bje.tJ());
			BindState(pickerCell3, aka.bje.tj(), aka.bje.tK());

			SetupPickerCell(pickerCell4, aka.bje.BC(), aka.bje.aJ(), aka.bje.tk(), aka.bje.tL());
			BindState(pickerCell4, aka.bje.tl(), aka.bje.tM());

			SetupPickerCell(pickerCell5, aka.bje.BD(), aka.bje.aJ(), aka.bje.tm(), aka.bje.tN());
			BindState(pickerCell5, aka.bje.tn(), aka.bje.tO());

			SetupPickerCell(pickerCell6, aka.bje.BG(), aka.bje.aJ(), aka.bje.to(), aka.bje.tP());
			BindState(pickerCell6, aka.bje.tp(), aka.bje.tQ());

			SetupPickerCell(pickerCell7, aka.bje.BH(), aka.bje.aJ(), aka.bje.tq(), aka.bje.tR());
			BindState(pickerCell7, aka.bje.tr(), aka.bje.tS());

			SetupPickerCell(pickerCell8, aka.bje.BI(), aka.bje.aJ(), aka.bje.ts(), aka.bje.tT());
			BindState(pickerCell8, aka.bje.tt(), aka.bje.tU());

			SetupPickerCell(pickerCell9, aka.bje.BE(), aka.bje.aJ(), aka.bje.tu(), aka.bje.tV());
			BindState(pickerCell9, aka.bje.tv(), aka.bje.tW());

			SetupPickerCell(pickerCell10, aka.bje.tw(), aka.bje.aJ(), aka.bje.tX(), aka.bje.tx());
			BindState(pickerCell10, aka.bje.tY(), aka.bje.ty());

			// No BindState here, so this cell's visibility is fixed once from configuration and
			// does not follow any view-model property; it is also not bound for IsEnabled.
			SetupPickerCell(pickerCell11, aka.bje.GX(), aka.bje.tZ(), aka.bje.tz(), aka.bje.UA());
			pickerCell11.IsVisible = IsConfigEnabled(aka.bje.Ua());

			detailCell1.Text = Translate(aka.bje.UB());
			detailCell1.SetBinding(TextCell.DetailProperty, aka.bje.Ub());
			detailCell1.SetBinding(TextCell.CommandProperty, aka.bje.UC());
			BindState(detailCell1, aka.bje.Uc(), aka.bje.UD());

			switchCell1.Text = Translate(aka.bje.Ud());
			switchCell1.SetBinding(SwitchCell.OnProperty, aka.bje.UE());
			switchCell1.IsVisible = IsConfigEnabled(aka.bje.Ue());

			switchCell2.Text = Translate(aka.bje.UF());
			switchCell2.SetBinding(SwitchCell.OnProperty, aka.bje.Uf());
			switchCell2.IsVisible = IsConfigEnabled(aka.bje.UG());

			SetupPickerCell(pickerCell12, aka.bje.Ug(), aka.bje.dj(), aka.bje.UH(), aka.bje.Uh());
			BindState(pickerCell12, aka.bje.HR(), aka.bje.UI());

			detailCell2.Text = Translate(aka.bje.Ui());
			detailCell2.SetBinding(TextCell.DetailProperty, aka.bje.UJ());
			detailCell2.SetBinding(TextCell.CommandProperty, aka.bje.Uj());
			// A null enabled path leaves this cell's IsEnabled at its default instead of binding
			// it.
			BindState(detailCell2, aka.bje.UK(), null);

			applyButton.Text = Translate(aka.bje.sO());
			applyButton.SetBinding(Button.CommandProperty, aka.bje.Uk());
		}

		/// <summary>
		/// DisplayMember is set as a plain value, naming the item property to show, while
		/// ItemsSource and SelectedValue are live bindings. Every picker gets the same translated
		/// none label.
		/// </summary>
		private static void SetupPickerCell(PickerCell cell, string textKey, string displayMember, string itemsSourcePath, string selectedValuePath)
		{
			cell.Text = Translate(textKey);
			cell.SetValue(PickerCell.DisplayMemberProperty, displayMember);
			cell.NoneLabel = Translate(aka.bje.TP());
			cell.SetBinding(PickerCell.ItemsSourceProperty, itemsSourcePath);
			cell.SetBinding(PickerCell.SelectedValueProperty, selectedValuePath);
		}

		/// <summary>
		/// Visibility is always bound; IsEnabled is bound only when a path is given.
		/// </summary>
		private static void BindState(Cell cell, string isVisiblePath, string isEnabledPath)
		{
			cell.SetBinding(TextDetailViewCell.IsVisibleProperty, isVisiblePath);
			if (isEnabledPath != null)
			{
				cell.SetBinding(Cell.IsEnabledProperty, isEnabledPath);
			}
		}

		/// <summary>
		/// Calls the markup extension directly with a null service provider, outside XAML, and
		/// casts its result to string.
		/// </summary>
		private static string Translate(string key)
		{
			IMarkupExtension extension = new TranslateExtension { Text = key };
			return (string)extension.ProvideValue(null);
		}

		/// <summary>
		/// Reads element 0 of a boolean-array configuration value once; the cast throws if
		/// ProvideValue returns null or a non-bool.
		/// </summary>
		private static bool IsConfigEnabled(string parameter)
		{
			IMarkupExtension config = new Config
			{
				Parametro = parameter,
				Tipo = Config.ConfigReturnType.BooleanArray,
				Indice = 0
			};
			return (bool)config.ProvideValue(null);
		}
	}
}
