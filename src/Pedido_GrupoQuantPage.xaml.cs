/*
 * Builds, entirely in code, a scrollable two-column table of product groups and their quantities.
 * It reads every PRODGRUPO row under the database lock and takes per-group quantities from
 * S.Instance's items. It then adds one row for each group key whose quantity is nonzero, labelled
 * with that group's description. Quantities are formatted to the terminal's configured number of
 * decimal places. The grid goes inside a vertical scroll view nested in a horizontal one, so the
 * table can be moved both ways.
 */
using commerce.Controls.Xaml;
using commerce.DB;
using commerce.Infrastructure.SQLite;
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls;
using commerce.Models.Pedidos;
using commerce;
using A;


namespace commerce
{
	[XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public partial class Pedido_GrupoQuantPage : ContentPage
    {
        public Pedido_GrupoQuantPage ()
        {
            InitializeComponent ();

            // Example: with 2 decimal places the format string is "#0.00", since the pad length is
            // places plus three.
            int casasDecimais = TerminalParams.Instance.getInt(PARAMETROS.UNIDADEMEDIDA_CASASDECIMAIS);
            string format = "#0.".PadRight(casasDecimais + 3, '0');

            var grupos = new List<PRODGRUPO>();
            SQLiteConnectionWithLock db = Database.GetConnection(false);
            // The lock is held only while the rows are read into the list, and every lookup below
            // runs on that list.
            using (db.Lock())
            {
                grupos = db.Table<PRODGRUPO>().ToList<PRODGRUPO>();
            }

            // The result is used as a keyed collection: its keys are matched against PRODGRUPO_ID,
            // and its values are numbers formatted with the string built above.
            var grupoQuant = S.Instance.Itens().QuantidadePorGrupos();

            // The gray background shows through the 1.5-unit spacing and padding between the white
            // cells, which draws the grid lines.
            Grid tableItens = new Grid()
            {
                BackgroundColor = Color.Gray,
                RowSpacing = 1.5,
                ColumnSpacing = 1.5,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Padding = 1.5
            };

            tableItens.RowDefinitions.Add(new RowDefinition { Height = 20 });

            tableItens.ColumnDefinitions.Add(new ColumnDefinition { Width = 250 }); //descrição do item
            tableItens.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 }); //itens com o grupo

            //cores das colunas também podem ser definidas na célula Label
            var grupoHeader = new Label { Text = AppResources.grupo, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
            // Children.Add(view, column, row) puts both headers in row 0, and columns 0 and 1
            // match the two column definitions above.
            tableItens.Children.Add(grupoHeader, 0, 0);
            var qtdHeader = new Label { Text = AppResources.quantidade, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
            tableItens.Children.Add(qtdHeader, 1, 0);

            // Rows start at 1 because row 0 holds the headers. linha advances only for groups that
            // are shown, so no empty rows appear.
            int linha = 1;
            foreach (var grupo_ID in grupoQuant.Keys)
            {
                // Example: keys with quantities 2, 0 and 5 produce rows 1 and 2, and the group
                // with quantity 0 gets no row.
                if (grupoQuant[grupo_ID] != 0)
                {
                    // A group id missing from PRODGRUPO, such as the empty id of items without a
                    // group, is shown as ND.
                    var grupo = grupos.Find(c => c.PRODGRUPO_ID == grupo_ID);
                    tableItens.RowDefinitions.Add(new RowDefinition { Height = 20 });
                    tableItens.Children.Add(new Label { Text = grupo?.DESCRICAO ?? AppResources.ND, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 0, linha);
                    tableItens.Children.Add(new Label { Text = grupoQuant[grupo_ID].ToString(format), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 1, linha);
                    linha++;
                }
            }

            ScrollView scroll = new ScrollView
            {
                Content = tableItens,
                Orientation = ScrollOrientation.Vertical,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The vertical scroll view sits inside a horizontal one, so the 350-unit-wide grid
            // (250 plus 100) can move sideways as well as scroll down.
            ScrollView scroll2 = new ScrollView
            {
                Content = scroll,
                Orientation = ScrollOrientation.Horizontal,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Content = scroll2;
        }
    }
}
