/*
 * Builds the product grid of an order and opens the customer's page when the customer label is
 * tapped. The constructor wires that tap, calls MontaGrid to add columns, and only then sets a
 * PedidoProdutos instance as the binding context. MontaGrid picks columns from a stored boolean
 * array and two preference flags. When the configuration separates orders by stock location or by
 * representative, it also groups rows by SUBPEDIDO. Those group captions come from
 * GroupCaptionConverter, whose constructor loads the lookup tables into the connection cache that
 * its Convert method later reads.
 */
using commerce.Controls;
using commerce.Infrastructure.SQLite;
using commerce.Pages.Clientes;
using commerce.Resources;
using commerce.Util;
using commerce.ViewModels.Pedidos;
using Nextdata.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using A;
using AppPreferences = commerce.Terminal.TerminalParams;

namespace commerce.Pages.Pedidos
{
	public partial class PedidoProdutosPage : BasePage
	{
		public PedidoProdutosPage ()
		{
			InitializeComponent ();
			ClienteLabel.GestureRecognizers.Add (new TapGestureRecognizer 
				{
					Command = new Command (async () =>
						{
							// The tap lock stops repeated taps from pushing the customer page more
							// than once; if it can't be taken, the tap does nothing, and it is
							// released only after the push has been awaited.
							if (AcquireTapLock ()) {
								await ((App)Application.Current).PushAsync (new ClienteTabPage (S.Instance.Cliente.CLIENTE_ID));
								ReleaseTapLock ();
							}
						})
				});
			// Columns and grouping are set up before the view model is assigned as the binding
			// context.
			MontaGrid ();
			BindingContext = new PedidoProdutos ();
		}

        /// <summary>
        /// Turns a PedidoProduto into a group caption made of its subpedido number plus, depending
        /// on configuration, its stock location and representative descriptions.
        /// </summary>
        public class GroupCaptionConverter : IValueConverter
        {
            internal GroupCaptionConverter()
            {
                SQLiteConnectionWithLock conn = Database.GetConnection(false);
                // The cache is filled under the connection lock, and only for the tables the
                // current configuration will query, so Convert can use FindInCache instead of
                // querying per row.
                using (conn.Lock("PedidoProdutosPage()"))
                {
                    if (S.Instance.Config().OptPedido_SepararPorLocalDeEstoque)
                    {
                        conn.CacheTable<DB.ESTOQUELOC>();
                    }
                    if (S.Instance.Config().OptPedido_SepararPorRepres)
                    {
                        conn.CacheTable<DB.REPRES>();
                    }
                }
            }
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                Models.Pedidos.PedidoProduto pedidoProduto = value as Models.Pedidos.PedidoProduto;
                if (pedidoProduto == null)
                {
                    // Any value that isn't a PedidoProduto, including null, gets an empty caption.
                    return "";
                }
                // Traced with SUBPEDIDO 2, both flags on, a location cached as "Loja" and
                // representative id 7 missing from the cache, the result is "Subpedido 2 /  / Loja
                // / 7", since the prefix already ends in " / " before the first part is appended.
                string text = string.Format("Subpedido {0} / ", pedidoProduto.SUBPEDIDO);
                SQLiteConnectionWithLock conn = Database.GetConnection(false);
                using (conn.Lock("GroupCaptionConverter"))
                {
                    if (S.Instance.Config().OptPedido_SepararPorLocalDeEstoque)
                    {
                        DB.ESTOQUELOC estoqueLoc = conn.FindInCache<DB.ESTOQUELOC>(pedidoProduto.ID_ESTOQUELOC);
                        string caption = text;
                        // When the location isn't in the cache, its id converted to a long is
                        // shown in place of the description.
                        text = caption + " / " + (estoqueLoc?.DESCRICAO ?? pedidoProduto.ID_ESTOQUELOC.ToLong().ToString());
                    }
                    if (S.Instance.Config().OptPedido_SepararPorRepres)
                    {
                        DB.REPRES repres = conn.FindInCache<DB.REPRES>(pedidoProduto.ID_REPRES);
                        string caption = text;
                        // Same fallback as for the location: an uncached representative shows its
                        // numeric id.
                        text = caption + " / " + (repres?.DESCRICAO ?? pedidoProduto.ID_REPRES.ToLong().ToString());
                    }
                }
                return text;
            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Only one-way conversion is supported; the grid never needs to turn a caption
                // back into a row.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Adds the grid columns in a fixed order, each shown only if its flag is set, and every
        /// visible column except the hidden SUBPEDIDO one shares the same cell style.
        /// </summary>
        private void MontaGrid()
        {
            // Each cell's background is bound to the Constants.Path_SelectBackCellColor path of
            // its row, so a row's colour follows its data.
            Style style = new Style(typeof(Syncfusion.SfDataGrid.XForms.GridCell))
            {
                Setters =
                {
                    new Setter()
                    {
                        Property = Syncfusion.SfDataGrid.XForms.GridCell.BackgroundColorProperty,
                        Value = new Binding(Constants.Path_SelectBackCellColor)
                    }
                }
            };
            // Grouping is turned on when either separation option is enabled; the converter is
            // created here, so the table caching in its constructor happens during page
            // construction.
            if (S.Instance.Config().OptPedido_SepararPorLocalDeEstoque || S.Instance.Config().OptPedido_SepararPorRepres)
            {
                ProdutosSfDataGrid.GroupColumnDescriptions.Add(new Syncfusion.SfDataGrid.XForms.GroupColumnDescription
                {
                    ColumnName = "SUBPEDIDO",
                    Converter = new GroupCaptionConverter()
                });
                // The {Key} placeholder is filled with the group key, which here is the
                // converter's caption rather than the raw SUBPEDIDO number.
                ProdutosSfDataGrid.GroupCaptionTextFormat = "Subpedido: {Key}";
            }
            // This hidden SUBPEDIDO column is added on every call, whether or not grouping is
            // configured.
            ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
            {
                MappingName = "SUBPEDIDO",
                HeaderText = Constants.Empty,
                IsHidden = true
            });
            // Grid order follows the order of the Add calls, not the array index: indices 0, 10,
            // 1, 2, 3, 4, 13, 5, 6, 7, 8, then the details column, then 12; indices 9 and 11
            // aren't read here.
            Util.ConfigBooleanArray booleanArray = AppPreferences.Instance.getBooleanArray(Constants.Config_IndexCamposGrid_Ped_Prod);
            // The image column comes first when the images preference is set, which defaults to
            // false.
            if (AppPreferences.Instance.getBoolean(Constants.Config_Imagens, false))
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridImageColumn
                {
                    MappingName = Constants.Path_SelectImagePath,
                    HeaderText = string.Empty,
                    CellStyle = style
                });
            }
            if (booleanArray[0])
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "CODIGO_INT",
                    HeaderText = AppResources.codigo,
                    CellStyle = style
                });
            }
            if (booleanArray[10])
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "CODIGO_FABR",
                    HeaderText = AppResources.referencia,
                    CellStyle = style
                });
            }
            if (booleanArray[1])
            {
                // The name column takes the remaining width through star sizing but never shrinks
                // below 150.
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "DESCRICAO",
                    HeaderText = AppResources.nome,
                    CellStyle = style,
                    MinimumWidth = 150.0,
                    ColumnSizer = Syncfusion.SfDataGrid.XForms.ColumnSizer.Star
                });
            }
            if (booleanArray[2])
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "ValorDecimal",
                    HeaderText = AppResources.quantidade,
                    CellStyle = style
                });
            }
            if (booleanArray[3])
            {
                // Unit price and sale price both use the unit-price currency format.
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "PRECO",
                    HeaderText = AppResources.PrecoUnit,
                    Format = Constants.FormatCurrentUnitPrice,
                    CellStyle = style
                });
            }
            if (booleanArray[4])
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "PRECOVEN",
                    HeaderText = AppResources.precoven,
                    Format = Constants.FormatCurrentUnitPrice,
                    CellStyle = style
                });
            }
            if (booleanArray[13])
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "Cor",
                    HeaderText = AppResources.cor,
                    CellStyle = style
                });
            }
            if (booleanArray[5])
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "GRADE",
                    HeaderText = AppResources.grade,
                    CellStyle = style
                });
            }
            if (booleanArray[6])
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "PRECOVENST",
                    HeaderText = AppResources.precovenst,
                    CellStyle = style
                });
            }
            if (booleanArray[7])
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "ATENDIDA",
                    HeaderText = AppResources.qntAtend,
                    CellStyle = style
                });
            }
            if (booleanArray[8])
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "BONIFICACAO",
                    HeaderText = AppResources.qntbonif,
                    CellStyle = style
                });
            }
            // The notes column depends on its own preference, default false, rather than on the
            // array, and is capped at 500 wide.
            if (AppPreferences.Instance.getBoolean(Constants.Config_DetalhesObsPedidoProduto, false))
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "Detalhes",
                    HeaderText = AppResources.obs,
                    CellStyle = style,
                    MaximumWidth = 500.0
                });
            }
            // The stock location column, flag 12, is always the last column added.
            if (booleanArray[12])
            {
                ProdutosSfDataGrid.Columns.Add(new Syncfusion.SfDataGrid.XForms.GridTextColumn
                {
                    MappingName = "ID_ESTOQUELOC",
                    HeaderText = AppResources.estoqueloc,
                    CellStyle = style
                });
            }
        }
    }
}
