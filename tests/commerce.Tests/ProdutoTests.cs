/*
 * Runs private load steps of the product view model and checks the catalogue and promotion queries
 * and the star and colour lookups, on rows the test inserts through the shared connection. Objects
 * are built without their constructors and private members are invoked by reflection, so a view
 * model's state comes only from the steps a test names. Tests that set up S or the favourites
 * dispose those instances in a finally block.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using A;
using commerce.DB;
using commerce.ViewModels;
using Nextdata.Extensions;
using Xunit;

namespace commerce.Tests
{
    /// <summary>
    /// The product view model's loads on a database the test fills, with no order open. Its
    /// constructor runs Base's, which reads a hidden string, so the test runs the load steps
    /// itself. The price order (LoadEstatisticas) and the colours read hidden strings (the
    /// connection's Table filter, Base), so they are not run here.
    /// </summary>
    [Collection("Database")]
    public class ProdutoTests : IClassFixture<DatabaseFixture>
    {
        static SQLite.SQLiteConnection Raw => commerce.Util.Database.GetConnection();

        /// <summary>
        /// Disposes S's instance, makes a Produto without its constructor, then invokes
        /// produtoDeCarga and each named step in the given order, every one a private instance
        /// method taking the PRODUTO row found by id. A name that matches no such method fails with
        /// a null reference from GetMethod.
        /// </summary>
        static Produto Carrega(Guid id, params string[] passos)
        {
            S.DisposeInstance();
            var p = (Produto)RuntimeHelpers.GetUninitializedObject(typeof(Produto));
            var level = Raw.Find<PRODUTO>(id);
            foreach (var passo in new[] { "produtoDeCarga" }.Concat(passos))
                typeof(Produto).GetMethod(passo, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p, new object[] { level });
            return p;
        }

        [Fact]
        public void Grades_list_the_product_and_its_siblings_of_the_same_colours_with_the_grade_range_and_item_quantities()
        {
            Raw.InsertOrReplace(new PRODGRADE { PRODGRADE_ID = 1200.ToGuid(), DESC_1 = "P", DESC_2 = "M", DESC_3 = "G" });
            void Produto(int id, string alt, int ini, int fim, SQLiteObject.enuAttrib attrib = SQLiteObject.enuAttrib.Normal) =>
                Raw.InsertOrReplace(new PRODUTO { PRODUTO_ID = id.ToGuid(), CODIGOALT = alt, ID_PRODGRADE = 1200.ToGuid(), OCINICIAL = ini, OCFINAL = fim, __ATTRIB__ = attrib });
            // All products share the code X'1, whose quote character the sibling lookup has to
            // carry through; 1204 is removed and 1205 has another code, so neither may appear.
            Produto(1201, "X'1", 1, 3);
            Produto(1202, "X'1", 1, 2);
            Produto(1203, "X'1", 0, 0);
            Produto(1204, "X'1", 1, 1, SQLiteObject.enuAttrib.Removed);
            Produto(1205, "Y2", 1, 3);
            Raw.InsertOrReplace(new PRODGRADE_ITM { PRODGRADEITM_ID = 1206.ToGuid(), ID_PRODUTO = 1201.ToGuid(), DESCRICAO = "Caixa", QNT_1 = 3, QNT_3 = 5 });

            // Sorted by id here, so the check does not depend on the order the step returns.
            var grades = Carrega(1201.ToGuid(), "gradesCoresDeCarga").ProdutosGrades.OrderBy(g => g.PRODUTO_ID).ToList();

            Assert.Equal(new[] { 1201.ToGuid(), 1202.ToGuid(), 1203.ToGuid() }.Select(g => g.ToString()), grades.Select(g => g.PRODUTO_ID));
            // The range 1 to 3 maps to the first and last labels, P and G, followed by the grade
            // item's quantities.
            Assert.Equal("P — G  3 5", grades[0].DESCRICAO);
            Assert.Equal("Caixa", grades[0].DESCRICAO_GRADEITEM);
            Assert.Equal(1206.ToGuid(), grades[0].ID_GRADEITEM);
            // Range 1 to 2 gives P — M; with no grade item nothing follows the trailing space.
            Assert.Equal("P — M ", grades[1].DESCRICAO);
            // 1203, with range 0 to 0 and no grade item, is still listed, carrying an empty item
            // id.
            Assert.Equal(Guid.Empty, grades[2].ID_GRADEITEM);

            Produto(1207, null, 1, 3);
            // A product with no code lists only itself.
            Assert.Equal(new[] { 1207.ToGuid().ToString() }, Carrega(1207.ToGuid(), "gradesCoresDeCarga").ProdutosGrades.Select(g => g.PRODUTO_ID));
        }

        [Fact]
        public void Stock_locations_of_a_product_are_the_visible_ones_with_stock_in_their_order()
        {
            Guid prod = 1300.ToGuid();
            Raw.InsertOrReplace(new PRODUTO { PRODUTO_ID = prod });
            void Local(int id, int ordem, bool? visivel, decimal quant)
            {
                Raw.InsertOrReplace(new ESTOQUELOC { ESTOQUELOC_ID = id.ToGuid(), ORDEM = ordem, VISIVEL = visivel });
                Raw.InsertOrReplace(new ESTOQUE { ESTOQUE_ID = (id + 50).ToGuid(), ID_PRODUTO = prod, ID_ESTOQUELOC = id.ToGuid(), QUANT = quant });
            }
            // Location 1302 has null visibility and still shows; 1303 is hidden, 1304 has no
            // stock, and the two that remain come by ORDEM, 1 before 3.
            Local(1301, 3, true, 4);
            Local(1302, 1, null, 2);
            Local(1303, 2, false, 9);
            Local(1304, 0, true, 0);

            // The step ends with the stock text, read through the stock store, which reads hidden
            // strings; the list is made before it.
            var p = Carrega(prod);
            // Only produtoDeCarga has run; the stock step is invoked by hand, and reflection wraps
            // its failure in TargetInvocationException.
            var erro = Assert.Throws<TargetInvocationException>(() => typeof(Produto).GetMethod("estoqueProdutoDeCarga", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p, new object[] { Raw.Find<PRODUTO>(prod) }));
            Assert.IsType<NullReferenceException>(erro.InnerException);
            // The list is already set when the step fails, so it can be checked.
            Assert.Equal(new[] { 1302.ToGuid(), 1301.ToGuid() }, p.LocaisDeEstoques.Select(l => l.ESTOQUELOC_ID));
        }

        [Fact]
        public void Promotions_of_a_table_and_product_are_the_ones_valid_today_and_quantity_tiers_come_in_order()
        {
            Guid tab = 1400.ToGuid(), prod = 1401.ToGuid();
            var hoje = DateTime.Today;
            // Valid from yesterday to today, so today's query returns it; 1403 ended yesterday and
            // 1404 is in another table.
            Raw.InsertOrReplace(new PROMO { PROMO_ID = 1402.ToGuid(), ID_TAB = tab, ID_PROD = prod, DATA_INI = hoje.AddDays(-1), DATA_FIM = hoje, VALOR = 8m });
            Raw.InsertOrReplace(new PROMO { PROMO_ID = 1403.ToGuid(), ID_TAB = tab, ID_PROD = prod, DATA_INI = hoje.AddDays(-9), DATA_FIM = hoje.AddDays(-1), VALOR = 7m });
            Raw.InsertOrReplace(new PROMO { PROMO_ID = 1404.ToGuid(), ID_TAB = 1405.ToGuid(), ID_PROD = prod, DATA_INI = hoje, DATA_FIM = hoje.AddDays(3), VALOR = 6m });
            Raw.InsertOrReplace(new PROMOQNT { PROMOQNT_ID = 1406.ToGuid(), ID_TAB = tab, ID_PROD = prod, DATA_INI = hoje, DATA_FIM = hoje, QNTMIN = 10m, VALOR = 5m });
            Raw.InsertOrReplace(new PROMOQNT { PROMOQNT_ID = 1407.ToGuid(), ID_TAB = tab, ID_PROD = prod, DATA_INI = hoje, DATA_FIM = hoje, QNTMIN = 2m, VALOR = 6m });

            Assert.Equal(new[] { 8m }, Raw.Query<PROMO>(SQLCommand.SQL_SELECT_PRECOTABELAPROMO, hoje, hoje, tab, prod).Select(p => p.VALOR));
            // Tiers come back by ascending minimum quantity, 2 before 10, though 10 was inserted
            // first.
            Assert.Equal(new[] { 2m, 10m }, Raw.Query<PROMOQNT>(SQLCommand.SQL_SELECT_PRECOTABELAPROMOQNT, hoje, hoje, tab, prod).Select(p => p.QNTMIN));
            // The variants ending in 0 take no table id, only the two dates and the product.
            Assert.Single(Raw.Query<PROMO>(SQLCommand.SQL_SELECT_PRECOTABELAPROM0, hoje, hoje, prod));
            Assert.Equal(2, Raw.Query<PROMOQNT>(SQLCommand.SQL_SELECT_PRECOTABELAPROMOQNT0, hoje, hoje, prod).Count);
        }

        /// <summary>
        /// Row type for the single-product read: property names match the select list's column
        /// names so the query can fill it.
        /// </summary>
        public class Linha
        {
            public decimal PRECO { get; set; }
            public decimal PRODUTO_ESTOQUE_ORDER { get; set; }
            public string GP_DESCRICAO { get; set; }
        }

        /// <summary>
        /// The catalogue's load reads its filter keys through hidden strings and its rows run Base's
        /// constructor, so the query is made here from the view model's own select list, FROM and
        /// join conditions as the load fills them (no stock location, a chosen price table), with the
        /// group filter's clause; the list is counted, and one row is read through the same query.
        /// </summary>
        [Fact]
        public void The_catalogue_lists_each_product_once_with_the_chosen_tables_price_its_stock_and_group_and_one_row_per_code_when_grouped()
        {
            Guid grupo = 1710.ToGuid(), tab = 1730.ToGuid();
            Raw.InsertOrReplace(new PRODGRUPO { PRODGRUPO_ID = grupo, DESCRICAO = "Bebidas" });
            foreach (var (id, alt, g) in new[] { (1701, "K1", grupo), (1702, "K1", grupo), (1703, "K2", grupo), (1704, "K3", 1711.ToGuid()) })
                Raw.InsertOrReplace(new PRODUTO { PRODUTO_ID = id.ToGuid(), CODIGOALT = alt, ID_GRUPO = g });
            // Two stock rows of 1701 in different locations; with no location filter they add up
            // to 5 and must not make the product appear twice.
            Raw.InsertOrReplace(new ESTOQUE { ESTOQUE_ID = 1720.ToGuid(), ID_PRODUTO = 1701.ToGuid(), ID_ESTOQUELOC = 1721.ToGuid(), QUANT = 3 });
            Raw.InsertOrReplace(new ESTOQUE { ESTOQUE_ID = 1722.ToGuid(), ID_PRODUTO = 1701.ToGuid(), ID_ESTOQUELOC = 1723.ToGuid(), QUANT = 2 });
            Raw.InsertOrReplace(new PRECO { PRECO_ID = 1731.ToGuid(), ID_TAB = tab, ID_PROD = 1701.ToGuid(), VALOR = 5 });
            // A price in another table, which the chosen-table condition must keep out.
            Raw.InsertOrReplace(new PRECO { PRECO_ID = 1732.ToGuid(), ID_TAB = 1733.ToGuid(), ID_PROD = 1701.ToGuid(), VALOR = 9 });

            string campos = string.Format(ProdutosViewModel.CAMPOS_PRODUTOS, "PvrQtd ");
            // The stock condition's location slot is emptied and the price condition's table slot
            // becomes a parameter, so tab is the first argument of every query below.
            string de = string.Format(ProdutosViewModel.FROM_PRODUTOS, ProdutosViewModel.ESTOQUE_CONDICAO.Replace("{0}", string.Empty), ProdutosViewModel.PRECO_CONDICAO.Replace("{1}", "?"));
            var lista = new commerce.Infrastructure.DbReadOnlyList<ProdutoLst>();
            // Products 1701 to 1703 are in the group and 1704 is not: three rows, each product
            // once.
            Assert.Equal(3, lista.Query(campos, de, "PRODUTO.ID_PRODGRUPO IN (?)", "GP_DESCRICAO", string.Empty, string.Empty, tab, grupo).Count);
            // With PR_CODALT passed, the two K1 products collapse into one row, leaving K1 and K2.
            Assert.Equal(2, lista.Query(campos, de, "PRODUTO.ID_PRODGRUPO IN (?)", "GP_DESCRICAO", string.Empty, "PR_CODALT", tab, grupo).Count);

            var linha = Raw.Query<Linha>($"SELECT {campos} FROM {de} WHERE PRODUTO.PRODUTO_ID = ?", tab, 1701.ToGuid()).Single();
            // Price 5 from the chosen table rather than 9, stock 5 as 3 + 2 over both locations,
            // and the group's description.
            Assert.Equal((5m, 5m, "Bebidas"), (linha.PRECO, linha.PRODUTO_ESTOQUE_ORDER, linha.GP_DESCRICAO));
        }

        [Fact]
        public void A_catalogue_row_takes_the_colour_of_the_first_order_line_of_its_product_or_code()
        {
            var s = S.Abre(new CLIENTE { CLIENTE_ID = 1750.ToGuid() }, false);
            try
            {
                // Grouped by code, with the product sold and exchanged: two lines of one product and code.
                s.FiltroComAgrupagmento = true;
                // Each line gets its product by setting the private _produto field, so no database
                // row is needed.
                foreach (var operacao in new[] { commerce.Models.Pedidos.Operacao.Venda, commerce.Models.Pedidos.Operacao.Troca })
                {
                    var item = new commerce.Models.Pedidos.PedidoProduto { ID_PEDPRODOPERACAO = operacao };
                    typeof(commerce.Models.Pedidos.PedidoProduto).GetField("_produto", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, new PRODUTO { PRODUTO_ID = 1751.ToGuid(), CODIGOALT = "K5" });
                    s.Produtos.Add(item);
                }
                ProdutoLst Fila(int id)
                {
                    var fila = (ProdutoLst)RuntimeHelpers.GetUninitializedObject(typeof(ProdutoLst));
                    (fila.PRODUTO_ID, fila.CODIGOALT) = (id.ToGuid(), "K5");
                    return fila;
                }
                // 1751 is on the order itself; 1752 is not but shares code K5, so with grouping on
                // it takes the same colour.
                Assert.Equal(Xamarin.Forms.Color.Gray, Fila(1751).COR);
                Assert.Equal(Xamarin.Forms.Color.Gray, Fila(1752).COR);
            }
            finally
            {
                S.DisposeInstance();
            }
        }

        /// <summary>
        /// The photo page's star while the favourites editor is open: full only for a product in
        /// the list of its code. The view model is made without its constructor (Base reads a hidden string).
        /// </summary>
        [Fact]
        public void The_photo_pages_star_is_full_only_for_a_product_in_the_favourite_list_of_its_code()
        {
            var vm = PedidoTelasTests.NovaVm<ProdutoPageViewModel>(new PedidoTelasTests.Navegacao());
            string Estrela(int id, string alt)
            {
                typeof(ProdutoPageViewModel).GetMethod("CarregaFavorito", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(vm, new object[] { new PRODUTO { PRODUTO_ID = id.ToGuid(), CODIGOALT = alt } });
                // Reads the file name of the image CarregaFavorito left in IMG_FAVORITE.
                return ((Xamarin.Forms.FileImageSource)vm.IMG_FAVORITE).File;
            }
            var favoritos = commerce.Extensions.FavoritosExtensions.Instance;
            try
            {
                favoritos.MostrarIconeFavorito = true;
                // The map is keyed by product code, each key holding the ids marked favourite.
                favoritos.LFavoritoProdutosMem = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Guid>> { ["K7"] = new() { 1801.ToGuid() } };
                Assert.Equal("favoritefull.png", Estrela(1801, "K7"));
                // 1802 shares code K7 but is not in its list; loading 1801 again shows the star
                // turns full again, so nothing carries over between loads.
                Assert.Equal("star_produto_off.png", Estrela(1802, "K7"));
                Assert.Equal("favoritefull.png", Estrela(1801, "K7"));
                Assert.Equal("star_produto_off.png", Estrela(1803, "K8"));

                // A product with no code is listed under its id as text.
                favoritos.LFavoritoProdutosMem[1804.ToGuid().ToString()] = new() { 1804.ToGuid() };
                Assert.Equal("favoritefull.png", Estrela(1804, null));
                // An empty code finds no entry, since only 1804's id was added.
                Assert.Equal("star_produto_off.png", Estrela(1805, ""));
            }
            finally
            {
                commerce.Extensions.FavoritosExtensions.DisposeInstance();
            }
        }
    }
}
