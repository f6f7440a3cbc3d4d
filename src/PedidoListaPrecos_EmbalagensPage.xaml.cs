/*
 * Builds a read-only table of PRODEMB records entirely in code. The constructor adds a blue header
 * row with quantity and description captions, then one white row per record, in the order the list
 * enumerates. The grid is wrapped in a horizontal ScrollView, which sits inside a vertical
 * ScrollView, so the fixed-width table can scroll in both directions. That outer view becomes the
 * page content.
 */
using commerce.DB;
using commerce.Infrastructure;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoListaPrecos_EmbalagensPage : ContentPage
    {
        public PedidoListaPrecos_EmbalagensPage(DeferredList<PRODEMB> db)
        {
            InitializeComponent();

            // The gray background shows through the 1.5 spacing and padding, which draws the
            // borders between the white and blue cells.
            Grid GridContent = new Grid()
            {
                BackgroundColor = Color.Gray,
                RowSpacing = 1.5,
                ColumnSpacing = 1.5,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(1.5),
            };

            // Every row is 20 high and the columns are 100 and 400 wide, so the table's size does
            // not depend on its text.
            GridContent.RowDefinitions.Add(new RowDefinition { Height = 20 });
            GridContent.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
            GridContent.ColumnDefinitions.Add(new ColumnDefinition { Width = 400 });

            Label _label = new Label
            {
                Text = commerce.Resources.AppResources.quantidade,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Blue,
                TextColor = Color.White
            };

            GridContent.Children.Add(_label, 0, 0);

            Label _label1 = new Label
            {
                Text = commerce.Resources.AppResources.descricao,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Blue,
                TextColor = Color.White
            };

            GridContent.Children.Add(_label1, 1, 0);

            // Row 0 holds the header, so data rows start at 1.
            int RowCount = 1;

            // An empty list leaves only the header row.
            foreach (PRODEMB p in db)
            {
                // A row definition is added before the two cells placed in it, which keeps
                // RowDefinitions in step with RowCount.
                GridContent.RowDefinitions.Add(new RowDefinition { Height = 20 });
                GridContent.Children.Add(new Label
                {
                    Text = p.QUANTIDADE.ToString(),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White
                }, 0, RowCount);
                // The post-increment advances RowCount only after the second cell is placed, so
                // both labels share a row. For example, the third record fills row 3.
                GridContent.Children.Add(new Label
                {
                    Text = p.DESCRICAO,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White
                }, 1, RowCount++);
            }

            ScrollView scrollView = new ScrollView
            {
                Content = GridContent,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Horizontal
            };

            // Nesting the horizontal scroll view inside a vertical one lets the table scroll both
            // ways.
            ScrollView GeneralscrollView = new ScrollView
            {
                Content = scrollView,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Vertical
            };

            // This replaces any content set by InitializeComponent.
            Content = GeneralscrollView;

        }
    }
}
