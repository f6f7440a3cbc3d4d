/*
 * Builds a client-editing form entirely in code as one table section whose cells bind their text
 * or selected value and their enabled state to properties of the page's binding context. Two rows
 * are custom horizontal layouts (label, entry, button bound to a command); the rest come from the
 * entry-cell and picker-cell helpers. Each row's visibility is read once at construction from a
 * configuration flag indexed per field, so it does not change later.
 */
using aka;
using Nextdata.Extensions;
using commerce.Controls;
using commerce.Controls.Xaml;
using commerce.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EntryCell = commerce.Controls.EntryCell;
using TableView = commerce.Controls.TableView;
using Button = Xamarin.Forms.Button;
using ViewCell = Xamarin.Forms.ViewCell;

namespace commerce.Pages.Clientes.Pendentes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClienteEdit_CapaPage : BasePage
	{
		
		
		public ClienteEdit_CapaPage()
		{
			InitializeComponent();
		
			
		}

        /// <summary>
        /// Rows appear in the order they are added to the section; each integer passed is the
        /// configuration index for that row's visibility.
        /// </summary>
        private void InitializeComponent()
        {
            Title = Translate(bje.zf());
            Icon = bje.au();

            var tableview = new TableView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var section = new TableSection { Title = Translate(bje.zG()) };

            // First lookup row
            var firstLookup = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15d, 0d, 10d, 0d)
            };
            firstLookup.SetBinding(VisualElement.IsEnabledProperty, bje.zg());
            firstLookup.IsVisible = IsFieldVisible(2);

            var firstLabel = new Label
            {
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString(bje.bm()),
                VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString(bje.Hf()),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            firstLabel.SetBinding(Label.TextProperty, bje.zh());
            firstLookup.Children.Add(firstLabel);

            var firstEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 195d,
                Keyboard = ParseKeyboard(bje.rK())
            };
            firstEntry.SetBinding(Entry.TextProperty, bje.xz());
            firstEntry.SetBinding(VisualElement.IsEnabledProperty, bje.zg());
            firstLookup.Children.Add(firstEntry);

            var firstButton = new Button
            {
                Text = Translate(bje.fM()),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            firstButton.SetBinding(Button.CommandProperty, bje.zI());
            firstButton.SetBinding(VisualElement.IsEnabledProperty, bje.zg());
            firstLookup.Children.Add(firstButton);

            section.Add(new ViewCell { View = firstLookup });

            section.Add(CreateEntryCell(bje.zi(), bje.aG(), bje.zJ(), 0));
            section.Add(CreateEntryCell(bje.zj(), bje.xy(), bje.zK(), 1));

            var boundLabelCell = new EntryCell();
            boundLabelCell.SetBinding(Xamarin.Forms.EntryCell.LabelProperty, bje.zk());
            boundLabelCell.SetBinding(Xamarin.Forms.EntryCell.TextProperty, bje.yq());
            boundLabelCell.SetBinding(Cell.IsEnabledProperty, bje.zL());
            boundLabelCell.IsVisible = IsFieldVisible(3);
            section.Add(boundLabelCell);

            section.Add(CreateEntryCell(bje.zl(), bje.ia(), bje.zM(), 6));
            section.Add(CreateEntryCell(bje.zm(), bje.zN(), bje.zn(), 22));
            section.Add(CreateEntryCell(bje.zO(), bje.iq(), bje.zo(), 7));

            // Second lookup row
            var secondLookup = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15d, 0d, 10d, 0d)
            };
            secondLookup.SetBinding(VisualElement.IsEnabledProperty, bje.zP());
            secondLookup.IsVisible = IsFieldVisible(9);

            var secondLabel = new Label
            {
                Text = Translate(bje.zp()),
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString(bje.bm()),
                VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString(bje.Hf()),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            secondLookup.Children.Add(secondLabel);

            var secondEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 215d
            };
            secondEntry.SetBinding(Entry.TextProperty, bje.io());
            secondEntry.SetBinding(VisualElement.IsEnabledProperty, bje.zP());
            secondLookup.Children.Add(secondEntry);

            var secondButton = new Button
            {
                Text = Translate(bje.fM()),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            secondButton.SetBinding(Button.CommandProperty, bje.zQ());
            secondButton.SetBinding(VisualElement.IsEnabledProperty, bje.zP());
            secondLookup.Children.Add(secondButton);

            section.Add(new ViewCell { View = secondLookup });

            section.Add(CreateEntryCell(bje.zq(), bje.ik(), bje.zR(), 8));
            section.Add(CreateEntryCell(bje.zr(), bje.yr(), bje.zS(), 25));
            section.Add(CreateEntryCell(bje.zs(), bje.@in(), bje.zT(), 10));
            section.Add(CreateEntryCell(bje.zt(), bje.il(), bje.zU(), 11));
            section.Add(CreatePickerCell(bje.zu(), bje.aG(), bje.im(), bje.sj(), bje.zV(), 12));
            section.Add(CreateEntryCell(bje.zv(), bje.iD(), bje.zW(), 13, ParseKeyboard(bje.ef())));
            section.Add(CreateEntryCell(bje.zw(), bje.zX(), bje.zx(), 23, ParseKeyboard(bje.ef())));
            section.Add(CreateEntryCell(bje.zY(), bje.zy(), bje.zZ(), 24, ParseKeyboard(bje.ef())));
            section.Add(CreatePickerCell(bje.zz(), bje.aJ(), bje.sG(), bje.sm(), bje.aAA(), 14));
            section.Add(CreatePickerCell(bje.aAa(), bje.aJ(), bje.sF(), bje.sk(), bje.aAB(), 15));
            section.Add(CreatePickerCell(bje.aAb(), bje.aJ(), bje.sf(), bje.sl(), bje.aAC(), 18));
            section.Add(CreateEntryCell(bje.aAc(), bje.aAD(), bje.aAd(), 16));
            section.Add(CreatePickerCell(bje.aAE(), bje.aJ(), bje.aAe(), bje.sI(), bje.aAF(), 19));
            section.Add(CreateEntryCell(bje.aAf(), bje.aAG(), bje.aAg(), 5));
            section.Add(CreateEntryCell(bje.aAH(), bje.aAh(), bje.aAI(), 26, ParseKeyboard(bje.ef())));
            section.Add(CreateEntryCell(bje.aAi(), bje.aAJ(), bje.aAj(), 27));
            section.Add(CreateEntryCell(bje.aAK(), bje.be(), bje.aAk(), 17));

            var root = new TableRoot();
            root.Add(section);
            tableview.Root = root;

            Content = tableview;
        }

        private static string Translate(string text)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = text }).ProvideValue(null);
        }

        /// <summary>
        /// Gets the value at the given index from a boolean-array configuration parameter, cast to
        /// bool.
        /// </summary>
        private static bool IsFieldVisible(int indice)
        {
            var config = new Config
            {
                Parametro = bje.zH(),
                Tipo = Config.ConfigReturnType.BooleanArray,
                Indice = indice
            };
            return (bool)((IMarkupExtension)config).ProvideValue(null);
        }

        private static Keyboard ParseKeyboard(string value)
        {
            return (Keyboard)new KeyboardTypeConverter().ConvertFromInvariantString(value);
        }

        /// <summary>
        /// A null keyboard leaves the cell's default keyboard in place.
        /// </summary>
        private static EntryCell CreateEntryCell(string label, string textPath, string enabledPath, int indice, Keyboard keyboard = null)
        {
            var cell = new EntryCell { Label = Translate(label) };
            if (keyboard != null)
                cell.Keyboard = keyboard;
            cell.SetBinding(Xamarin.Forms.EntryCell.TextProperty, textPath);
            cell.SetBinding(Cell.IsEnabledProperty, enabledPath);
            cell.IsVisible = IsFieldVisible(indice);
            return cell;
        }

        /// <summary>
        /// Adds a translated "none" option and a disclosure indicator; the display member and
        /// object type are fixed values, not bindings.
        /// </summary>
        private static PickerCell CreatePickerCell(string text, string displayMember, string selectedValuePath, object objectType, string enabledPath, int indice)
        {
            var cell = new PickerCell { Text = Translate(text) };
            cell.SetValue(PickerCell.DisplayMemberProperty, displayMember);
            cell.SetBinding(PickerCell.SelectedValueProperty, selectedValuePath);
            cell.SetValue(PickerCell.ObjectTypeProperty, objectType);
            cell.SetValue(PickerCell.ShowNoneProperty, true);
            cell.SetValue(TextDetailViewCell.ShowDisclousureProperty, true);
            cell.NoneLabel = Translate(bje.si());
            cell.SetBinding(Cell.IsEnabledProperty, enabledPath);
            cell.IsVisible = IsFieldVisible(indice);
            return cell;
        }
	}
}
