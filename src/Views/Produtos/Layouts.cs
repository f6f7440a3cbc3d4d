/*
 * Builds the product-list views in code. Lista and Cartao take their rows from the shared Linha
 * builder, without and with a picture column, and Grade uses its own tile template. Both builders
 * take pictures from Imagem and labels from Texto, so every label's text size follows the item's
 * FontSize. Bindings name item properties by string, so a renamed property leaves its field empty
 * at run time instead of failing to compile.
 */
using Xamarin.Forms;

namespace commerce.Views.Produtos
{
    /// <summary>
    /// The three product-list layouts that MultiView builds by name (View1/View2/View3 of the
    /// XAML: Lista, Grade, Cartao, under Resources.Layout.ListaProduto.Type_Base). Items are
    /// ViewModels.ProdutoLst: colour bar COR, CODIGO, NOME, PRECO, UNIDADEMEDIDA, picture
    /// IMAGEM_PRINCIPAL2, favourite star ProdutoFavorito/HasIconFavorito, text size FontSize.
    /// </summary>
    public class Lista : commerce.Controls.ListView
    {
        /// <summary>
        /// With RecycleElement a cell is reused for other items while scrolling, so everything it
        /// shows must come from bindings, as everything Linha builds does.
        /// </summary>
        public Lista() : base(ListViewCachingStrategy.RecycleElement)
        {
            HasUnevenRows = true;
            ItemTemplate = new DataTemplate(() => new ViewCell { View = Layouts.Linha(false) });
        }
    }

    /// <summary>
    /// Rows with the product picture.
    /// </summary>
    public class Cartao : commerce.Controls.ListView
    {
        public Cartao() : base(ListViewCachingStrategy.RecycleElement)
        {
            HasUnevenRows = true;
            ItemTemplate = new DataTemplate(() => new ViewCell { View = Layouts.Linha(true) });
        }
    }

    /// <summary>
    /// Picture tiles, three a row on a phone and five on a tablet.
    /// </summary>
    public class Grade : commerce.Controls.GridView
    {
        public Grade()
        {
            Columns = Device.Idiom == TargetIdiom.Tablet ? 5 : 3;
            ItemTemplate = new DataTemplate(() =>
            {
                var tile = new StackLayout { Padding = 4 };
                // The whole tile takes the item's colour, whereas a list row shows it only in a
                // narrow bar.
                tile.SetBinding(BackgroundColorProperty, "COR");
                tile.Children.Add(Layouts.Imagem(100));
                tile.Children.Add(Layouts.Texto("NOME", LineBreakMode.TailTruncation));
                tile.Children.Add(Layouts.Texto("PRECO", LineBreakMode.NoWrap, "{0:C}"));
                return tile;
            });
        }
    }

    static class Layouts
    {
        internal static View Linha(bool comImagem)
        {
            // Columns are a 6-wide colour bar, then a 74-wide picture when comImagem is set, then
            // the text taking the remaining width, then the favourite star sized to its content.
            // Without the picture the text is column 1 and the star column 2; with it they are
            // columns 2 and 3.
            var grid = new Grid { Padding = new Thickness(0, 4), ColumnSpacing = 6 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 6 });
            if (comImagem)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 74 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var cor = new BoxView();
            cor.SetBinding(BoxView.ColorProperty, "COR");
            grid.Children.Add(cor, 0, 0);
            // col is the next free column. It starts after the bar and moves one further when the
            // picture is added, so the later cells land right in both cases.
            int col = 1;
            if (comImagem)
                grid.Children.Add(Imagem(74), col++, 0);
            var textos = new StackLayout { Spacing = 0 };
            textos.Children.Add(Texto("CODIGO", LineBreakMode.NoWrap));
            textos.Children.Add(Texto("NOME", LineBreakMode.TailTruncation));
            var preco = Texto("PRECO", LineBreakMode.NoWrap, "{0:C}");
            var unidade = Texto("UNIDADEMEDIDA", LineBreakMode.NoWrap);
            textos.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { preco, unidade } });
            grid.Children.Add(textos, col++, 0);
            var favorito = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
            favorito.SetBinding(Image.SourceProperty, "ProdutoFavorito");
            favorito.SetBinding(VisualElement.IsVisibleProperty, "HasIconFavorito");
            grid.Children.Add(favorito, col, 0);
            return grid;
        }

        internal static Image Imagem(double lado)
        {
            var imagem = new Image { HeightRequest = lado, WidthRequest = lado, Aspect = Aspect.AspectFit };
            imagem.SetBinding(Image.SourceProperty, "IMAGEM_PRINCIPAL2");
            return imagem;
        }

        /// <summary>
        /// formato goes to the binding's StringFormat, so null shows the value as it is and "{0:C}"
        /// shows it as currency.
        /// </summary>
        internal static Label Texto(string campo, LineBreakMode quebra, string formato = null)
        {
            var label = new Label { LineBreakMode = quebra };
            label.SetBinding(Label.TextProperty, campo, stringFormat: formato);
            label.SetBinding(Label.FontSizeProperty, "FontSize");
            return label;
        }
    }
}
