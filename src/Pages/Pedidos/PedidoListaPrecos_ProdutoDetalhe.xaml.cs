/*
 * Builds the product detail panel shown inside an order's price list, in code rather than XAML. It
 * creates a three-column grid of caption and value rows, and two boolean flag arrays from the
 * terminal parameters decide which rows appear. The constructor loads the XAML and then runs
 * AjustaLayout. AjustaLayout walks the flags in a fixed order, keeps a running row index and
 * appends the finished grid to stackDetalhesProduto. Most rows go through MontaLinhaDados, which
 * pairs a caption with a label bound to a path on the inherited binding context and lays a striped
 * BoxView beneath them. The packaging row, the recent-sales grid and the statistics button are
 * built inline. Every value arrives by binding, so no product data is read directly here.
 */
using commerce.Controls.Xaml;
using commerce.Helpers;
using commerce.Pages.Produtos;
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Image = Xamarin.Forms.Image;

namespace commerce.Pages.Pedidos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoListaPrecos_ProdutoDetalhe : ScrollView
    {
        // Captions, colours and formats of the rows built below, and their binding paths into the
        // price list (a.PedidoListaPrecosViewModel) and its Produto. The product view model carries no category, weight,
        // cash price or stock before orders: those rows name members it does not have and stay empty.
        static class Strings
        {
            /// <summary>
            /// Keys handed to TerminalParams.getBooleanArray: the first selects identification
            /// rows, the second selects value, stock and purchase rows.
            /// </summary>
            internal const string pedPRODUTO_DETALHAR = TerminalParams.PRODUTO_DETALHAR, pedPRODUTO_CONFIG_VALORES = TerminalParams.PRODUTO_CONFIG_VALORES;
            internal const string pedCOR_LINHA = "#FFFFFF", pedCOR_LINHA_ALTERNATIVA = "#EEEEEE", pedESPACO = " ", pedHEIGHT_REQUEST = nameof(HeightRequest), pedBTN_PADRAO = "BotaoPadrao";
            /// <summary>
            /// MontaLinhaDados joins these into a composite format such as "{0:N2}"; "G" is the
            /// general numeric format.
            /// </summary>
            internal const string pedFORMATO_INICIO = "{0:", pedFORMATO_FIM = "}", pedVALOR = "N2", pedPESO_FORMATO = "G";
            internal const string pedCAMPO_DESCRICAO = "{0}:", pedCAMPO__CODIGO = "Código:", pedCAMPO__CATEGORIA = "Categoria:", pedCAMPO__QUANTIDADE_MAXIMA = "Quantidade máxima:",
                pedCAMPO__ESTOQUE = "Estoque:", pedCAMPO__ESTOQUE_SEM_PEDIDOS = "Estoque sem pedidos:", pedCAMPO__PRECO_TABELADO = "Preço tabelado:", pedCAMPO__PRECO_AVISTA = "Preço à vista:",
                pedCAMPO__QUANTIDADE_MINIMA = "Quantidade mínima:", pedCAMPO__PESO = "Peso:", pedSELECIONE_EMBALAGEM = "Selecione a embalagem", pedSELECIONAR_EMBALAGEM = "Selecionar embalagem";
            /// <summary>
            /// Paths without the Produto prefix (PRECOUNITFRACIONADO, STEPMULTQUANTIDADE,
            /// LTOTALPED) resolve on the binding context itself. DATA, QUANTIDADE and PRECOUNIT are
            /// column mappings inside each recent-sales item, not paths on the context.
            /// </summary>
            internal const string pedNOME_CURTO = "Produto.NOME", pedCODIGO = "Produto.CODIGO", pedCODIGO2 = "Produto.CODIGOALT", pedCODIGO_BARRA = "Produto.CODB", pedNOME = "Produto.NOME_COMPLETO",
                pedREFERENCIA = "Produto.REFERENCIA", pedCATEGORIA = "Produto.CATEGORIA", pedESTOQUE = "Produto.ESTOQUE_FORMATADO", pedCOR1 = "Produto.ID_PRODCOR1_DESC", pedCOR2 = "Produto.ID_PRODCOR2_DESC",
                pedGenero = "Produto.Genero", pedMarca = "Produto.NOME_MARCA", pedGrupo = "Produto.NOME_GRUPO", pedSubGrupo = "Produto.NOME_SUBGRUPO", pedLinha = "Produto.NOME_LINHA", pedGrade = "Produto.GRADEDESCRICAO",
                pedPRECO_FRACIONADO = "PRECOUNITFRACIONADO", pedQUANTIDADE_MAXIMA = "Produto.PrecoQntMax", pedESTOQUE_SEM_PEDIDOS = "Produto.ESTOQUE_SEM_PEDIDOS", pedVALOR_TABELA = "Produto.PrecoTab",
                pedPRECO_AVISTA = "Produto.PRECO_AVISTA", pedQUANTIDADE_MINIMA = "STEPMULTQUANTIDADE", pedPESO = "Produto.PESO", pedPRODUTO_EMBALAGENS = "Produto.PRODEMB",
                pedCMD_SELECIONAR_EMBALAGEM = "Produto.COMMANDEMBALAGEM", pedIS_VISIBLE_SELECIONAR_EMBALAGEM = "Produto.COMMANDEMBALAGEMIsVisible", pedTOTAL_SUGERIDO_PEDIDO = "LTOTALPED",
                pedULTIMAS_COMPRAS = "Produto.ULTIMASVENDAS", pedCAMPO_DATA = "DATA", pedCAMPO_QUANTIDADE = "QUANTIDADE", pedCAMPO_VALOR = "PRECOUNIT", pedCMD_ESTATISTICAS = "Produto.EstatisticasCommand";
        }

        public PedidoListaPrecos_ProdutoDetalhe()
        {
            InitializeComponent();
            // InitializeComponent has to run first, because AjustaLayout adds its grid to
            // stackDetalhesProduto, which the XAML creates.
            AjustaLayout();
        }

        private void AjustaLayout()
        {
            // Column 0 sizes to the widest caption and column 1 takes the remaining width. Column
            // 2 is Auto-sized and holds only the packaging button. Rows start empty and each
            // branch below adds its own RowDefinition.
            Grid grdDetalhesProduto = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                ColumnSpacing = 20,
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection(),
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)}
                }
            };

            // contador is the row index the next item takes. Ordinary branches place at contador
            // and then increment it, so disabled items leave no gaps.
            var contador = 0;
            // Flags are read by fixed index, so this array needs at least 19 entries (the highest
            // index read is 18). Display order follows the order of the if blocks, not the index
            // order: index 9 (short name) comes first, and 13 and 14 come before 11.
            var configBoolean = TerminalParams.Instance.getBooleanArray(Strings.pedPRODUTO_DETALHAR);

            //ADICIONA NOME CURTO
            if (configBoolean[9])
            {
                grdDetalhesProduto.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                // The short name spans all three columns with no caption and paints its own
                // background instead of using a stripe. contador is still 0 here, so the parity
                // test always picks #FFFFFF.
                Label lblNomeCurto = new Label()
                {
                    BackgroundColor = contador % 2 == 0 ? Color.FromHex(Strings.pedCOR_LINHA) : Color.FromHex(Strings.pedCOR_LINHA_ALTERNATIVA),
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                lblNomeCurto.SetBinding(Label.TextProperty, Strings.pedNOME_CURTO);
                grdDetalhesProduto.Children.Add(lblNomeCurto, 0, contador);
                Grid.SetColumnSpan(lblNomeCurto, 3);
                contador++;
            }

            //ADICIONA CODIGO
            if (configBoolean[0])
            {
                // The fixed Portuguese captions already end with a colon, so they are passed as
                // they are.
                MontaLinhaDados(Strings.pedCAMPO__CODIGO, Strings.pedCODIGO, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA CODIGO A2			
            if (configBoolean[1])
            {
                // Captions taken from AppResources go through "{0}:" to append a colon: a resource
                // value X becomes "X:".
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.codigo), Strings.pedCODIGO2, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA CODIGO BARRAS					
            if (configBoolean[2])
            {
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.codb), Strings.pedCODIGO_BARRA, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA NOME
            if (configBoolean[3])
            {
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.nome), Strings.pedNOME, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA REFERENCIA
            if (configBoolean[4])
            {
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.referencia), Strings.pedREFERENCIA, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA CATEGORIA
            if (configBoolean[5])
            {
                MontaLinhaDados(Strings.pedCAMPO__CATEGORIA, Strings.pedCATEGORIA, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA ESTOQUE
            if (configBoolean[6])
            {
                // Binds the same stock path as the configBool[4] row further down, but takes its
                // caption from the embalagem resource. Both use Util.EstoqueFormat() as the
                // specifier and can appear together.
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.embalagem), Strings.pedESTOQUE, contador, ref grdDetalhesProduto, Util.Util.EstoqueFormat());
                contador++;
            }

            //ADICIONA COR 1
            if (configBoolean[13])
            {
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.cor1), Strings.pedCOR1, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA COR 2
            if (configBoolean[14])
            {
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.cor2), Strings.pedCOR2, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA GENERO
            if (configBoolean[11])
            {
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.genero), Strings.pedGenero, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA MARCA
            if (configBoolean[10])
            {
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.marca), Strings.pedMarca, contador, ref grdDetalhesProduto);
                contador++;
            }          

            //ADICIONA GRUPO
            if (configBoolean[16])
            {
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.grupo), Strings.pedGrupo, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA SUBGRUPO
            if (configBoolean[17])
            {
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.subgrupo), Strings.pedSubGrupo, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA LINHA
            if (configBoolean[12])
            {
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.linha), Strings.pedLinha, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA GRADE
            if (configBoolean[18])
            {
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.grade), Strings.pedGrade, contador, ref grdDetalhesProduto);
                contador++;
            }

            // The second flag array is read by index up to 17, so it needs at least 18 entries.
            // Row numbering continues from where the first block stopped.
            var configBool = TerminalParams.Instance.getBooleanArray(Strings.pedPRODUTO_CONFIG_VALORES);

            //ADICIONA PRECO FRACIONADO
            if (configBool[2])
            {
                // pedVALOR ("N2") makes the pattern "{0:N2}", so a value of 1234.5 shows with two
                // decimals and the current culture's group separator.
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.PFracionado), Strings.pedPRECO_FRACIONADO, contador, ref grdDetalhesProduto, Strings.pedVALOR);
                contador++;
            }

            //ADICIONA QUANTIDADE MAXIMA
            if (configBool[3])
            {
                MontaLinhaDados(Strings.pedCAMPO__QUANTIDADE_MAXIMA, Strings.pedQUANTIDADE_MAXIMA, contador, ref grdDetalhesProduto);
                contador++;
            }

            //ADICIONA ESTOQUE
            if (configBool[4])
            {
                MontaLinhaDados(Strings.pedCAMPO__ESTOQUE, Strings.pedESTOQUE, contador, ref grdDetalhesProduto, Util.Util.EstoqueFormat());
                contador++;
            }

            //ADICIONA ESTOQUE SEM PEDIDOS
            if (configBool[17])
            {
                MontaLinhaDados(Strings.pedCAMPO__ESTOQUE_SEM_PEDIDOS, Strings.pedESTOQUE_SEM_PEDIDOS, contador, ref grdDetalhesProduto, Util.Util.EstoqueFormat());
                contador++;
            }

            //ADICIONA PRECO TABELADO
            if (configBool[8])
            {
                // Uses the same two-decimal money format as the fractional price.
                MontaLinhaDados(Strings.pedCAMPO__PRECO_TABELADO, Strings.pedVALOR_TABELA, contador, ref grdDetalhesProduto, Strings.pedVALOR);
                contador++;
            }

            //ADICIONA PRECO AVISTA
            if (configBool[9])
            {
                MontaLinhaDados(Strings.pedCAMPO__PRECO_AVISTA, Strings.pedPRECO_AVISTA, contador, ref grdDetalhesProduto, Strings.pedVALOR);
                contador++;
            }

            //ADICIONA QUANTIDADE MINIMA
            if (configBool[11])
            {
                // The minimum quantity comes from STEPMULTQUANTIDADE on the binding context and
                // uses the stock format, not the money format.
                MontaLinhaDados(Strings.pedCAMPO__QUANTIDADE_MINIMA, Strings.pedQUANTIDADE_MINIMA, contador, ref grdDetalhesProduto, Util.Util.EstoqueFormat());
                contador++;
            }

            //ADICIONA PESO
            if (configBool[10])
            {
                // The "G" specifier prints the weight in general numeric form, with no padding to
                // a fixed number of decimals.
                MontaLinhaDados(Strings.pedCAMPO__PESO, Strings.pedPESO, contador, ref grdDetalhesProduto, Strings.pedPESO_FORMATO);
                contador++;
            }

            //ADICIONA EMBALAGENS
            if (configBool[15])
            {
                // Post-increment: rowEmba takes the current row while contador already points to
                // the next, so this branch needs no increment at its end.
                var rowEmba = contador++;              
                var lblEmbalagens = new Label { Text = string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.Embalagens), VerticalTextAlignment = TextAlignment.Center };         

                var lblEmbalagens2 = new Label()
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                lblEmbalagens2.SetBinding(Label.TextProperty, Strings.pedPRODUTO_EMBALAGENS);

                // Sizes the button by measuring "Selecione a embalagem" in the caption label's
                // font, with 4000 as the width limit, truncated to int. The button itself shows
                // the text "Selecionar embalagem".
                var lblEmbalagens2Width = (int)DependencyService.Get<TextMeter>().MeasureTextSize(Strings.pedSELECIONE_EMBALAGEM, 4000, lblEmbalagens.FontSize, lblEmbalagens.FontFamily).Width;
                var btnSelecionarEmbalagem = new Button { Style = (Style)Application.Current.Resources[Strings.pedBTN_PADRAO], Text = Strings.pedSELECIONAR_EMBALAGEM, WidthRequest = lblEmbalagens2Width };
                // The command and the button's visibility both come from the product, so the
                // button shows or hides as that member changes.
                btnSelecionarEmbalagem.SetBinding(Button.CommandProperty, Strings.pedCMD_SELECIONAR_EMBALAGEM);
                btnSelecionarEmbalagem.SetBinding(IsVisibleProperty, Strings.pedIS_VISIBLE_SELECIONAR_EMBALAGEM);

                grdDetalhesProduto.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                
                // Builds the same stripe as MontaLinhaDados. Its starting HeightRequest is one
                // line's height, measured on a single space, and it is then bound to the value
                // label's HeightRequest.
                var itemHeightRep = (int)DependencyService.Get<TextMeter>().MeasureTextSize(Strings.pedESPACO, 4000, lblEmbalagens.FontSize, lblEmbalagens.FontFamily).Height;
                // Uses the same parity rule as MontaLinhaDados: an even row gets #EEEEEE and an
                // odd row stays transparent.
                var embalagensLinha = new BoxView { Color = rowEmba % 2 == 0 ? Color.FromHex(Strings.pedCOR_LINHA_ALTERNATIVA) : Color.Transparent, HeightRequest = itemHeightRep };
                embalagensLinha.SetBinding(HeightRequestProperty, new Binding(Strings.pedHEIGHT_REQUEST, BindingMode.Default, null, null, null, lblEmbalagens2));
                grdDetalhesProduto.Children.Add(embalagensLinha, 0, rowEmba);
                Grid.SetColumnSpan(embalagensLinha, 3);

                // Added after the stripe so the labels draw over it. As in other rows, the value
                // label spans columns 1 and 2, and the button goes into column 2.
                grdDetalhesProduto.Children.Add(lblEmbalagens, 0, rowEmba);
                grdDetalhesProduto.Children.Add(lblEmbalagens2, 1, rowEmba);
                grdDetalhesProduto.Children.Add(btnSelecionarEmbalagem, 2, rowEmba);
                Grid.SetColumnSpan(lblEmbalagens2, 2);
            }

            //ADICIONA TOTAL SUGERIDO NO PEDIDO
            if (configBool[13])
            {
                // LTOTALPED is read from the binding context itself rather than from its Produto.
                MontaLinhaDados(string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.TotalPedido), Strings.pedTOTAL_SUGERIDO_PEDIDO, contador, ref grdDetalhesProduto, Strings.pedVALOR);
                contador++;
            }
            
            //ADICIONA ULTIMAS VENDAS
            if (configBool[16])
            {
                // Unlike the rows above, this section increments before placing, so the header
                // lands one index past the next free row. After five rows (contador 5), the header
                // takes row 6 and the grid takes row 7.
                contador++;
                // The header paints its own background from the already-incremented index, so in
                // the example above row 6 gets #FFFFFF.
                var lblUltimasVendas = new Label() { Text = string.Format(Strings.pedCAMPO_DESCRICAO, AppResources.UltimasVendas),
                    BackgroundColor = contador % 2 == 0 ? Color.FromHex(Strings.pedCOR_LINHA) : Color.FromHex(Strings.pedCOR_LINHA_ALTERNATIVA),
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand};           
                // Pins the header to one text line, measured on a single space in its own font.
                var heightRep =
                    (int)
                        DependencyService.Get<TextMeter>()
                            .MeasureTextSize(Strings.pedESPACO, 4000, lblUltimasVendas.FontSize, lblUltimasVendas.FontFamily)
                            .Height;
                lblUltimasVendas.HeightRequest = heightRep;
                grdDetalhesProduto.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                grdDetalhesProduto.Children.Add(lblUltimasVendas, 0, contador);
                Grid.SetColumnSpan(lblUltimasVendas, 3);

                //ULTIMAS COMPRAS
                var dgDet = new SfDataGrid()
                {                    
                    ColumnSizer = ColumnSizer.Star,  
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 200,
                    ItemsSource = Strings.pedULTIMAS_COMPRAS
                };

                // Headers repeat the mapping names. "d" shows the date in the current culture's
                // short date form, the quantity uses the stock format and the unit price shows two
                // decimals.
                dgDet.Columns.Add(new GridTextColumn() { HeaderText = Strings.pedCAMPO_DATA, MappingName = Strings.pedCAMPO_DATA, Format = "d" });
                dgDet.Columns.Add(new GridTextColumn() { HeaderText = Strings.pedCAMPO_QUANTIDADE, MappingName = Strings.pedCAMPO_QUANTIDADE, Format = Util.Util.EstoqueFormat() });
                dgDet.Columns.Add(new GridTextColumn() { HeaderText = Strings.pedCAMPO_VALOR, MappingName = Strings.pedCAMPO_VALOR, Format = Strings.pedVALOR });

                // This binding supplies the rows from the product's recent-sales member, so the
                // grid follows that member when the binding context changes.
                dgDet.SetBinding(SfDataGrid.ItemsSourceProperty, Strings.pedULTIMAS_COMPRAS);

                grdDetalhesProduto.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                // The data grid goes in the row right after the header.
                contador++;
                grdDetalhesProduto.Children.Add(dgDet, 0, contador);
                Grid.SetColumnSpan(dgDet, 3);
            }

            //ADICIONA ESTATISTICAS
            if (configBool[14])
            {
                // This section also increments before placing. After the recent-sales grid on row
                // 7, the button takes row 8; without that section and after five plain rows, it
                // takes row 6.
                contador++;
                Button btnEstatisticas = new Button { Text = AppResources.Estatisticas, Style = (Style)Application.Current.Resources[Strings.pedBTN_PADRAO] };
                btnEstatisticas.SetBinding(Button.CommandProperty, Strings.pedCMD_ESTATISTICAS);
                grdDetalhesProduto.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                grdDetalhesProduto.Children.Add(btnEstatisticas, 0, contador);
                Grid.SetColumnSpan(btnEstatisticas, 3);
            }
            // The grid is built and appended once, at construction. Flags are read only then, so
            // later parameter changes need a new instance to show.
            stackDetalhesProduto.Children.Add(grdDetalhesProduto);
        }

        /// <summary>
        /// Adds one caption and value row at the given index: the caption in column 0, the bound
        /// value spanning columns 1–2, and a full-width stripe beneath. The method adds exactly one
        /// RowDefinition, so the caller must pass the next free index and increment it afterwards.
        /// </summary>
        private void MontaLinhaDados(string label, string bindingPath, int row, ref Grid grid, string stringFormat = null)
        {            
            var labelEsq = new Label
            {
                Text = label,
                VerticalTextAlignment = TextAlignment.Center
            };

            var labelDireita = new Label()
            {
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            // The format is always wrapped as "{0:" + stringFormat + "}". When no stringFormat is
            // given, the null concatenates as empty and gives "{0:}"; "N2" gives "{0:N2}".
            labelDireita.SetBinding(Label.TextProperty, bindingPath, stringFormat: Strings.pedFORMATO_INICIO + stringFormat + Strings.pedFORMATO_FIM);
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });

            // The stripe starts one text line high, measured by the platform TextMeter on a single
            // space in the caption's font and truncated to int.
            var itemHeight = (int)DependencyService.Get<TextMeter>().MeasureTextSize(Strings.pedESPACO, 4000, labelEsq.FontSize, labelEsq.FontFamily).Height;
            // Parity gives the alternating bands: even rows get #EEEEEE and odd rows stay
            // transparent.
            var itemLinha = new BoxView
            {
                Color = row % 2 == 0 ? Color.FromHex(Strings.pedCOR_LINHA_ALTERNATIVA) : Color.Transparent,
                HeightRequest = itemHeight
            };
            // The source object is the last Binding argument, so the stripe's HeightRequest
            // follows whatever height is requested on the value label.
            itemLinha.SetBinding(HeightRequestProperty, new Binding(Strings.pedHEIGHT_REQUEST, BindingMode.Default, null, null, null, labelDireita));
            // The stripe is added before the two labels so that it draws beneath them.
            grid.Children.Add(itemLinha, 0, row);
            Grid.SetColumnSpan(itemLinha, 3);
            grid.Children.Add(labelEsq, 0, row);
            grid.Children.Add(labelDireita, 1, row);
            // The value spans columns 1 and 2, so it also uses the space column 2 holds for the
            // packaging button.
            Grid.SetColumnSpan(labelDireita, 2);
        }
    }
}
