/*
 * Fills one product with a three-label grade, two stock locations and mixed stock rows, then reads
 * the stock page's row query for that product with sqlite-net. The rows must come one per
 * location, ordered by the location's ORDEM rather than by insertion. Each row carries that
 * location's quantity, the grade quantities stored for that location and the product's grade
 * labels.
 */
using System.Linq;
using commerce.DB;
using Nextdata.Extensions;
using Xunit;

namespace commerce.Tests
{
    /// <summary>
    /// The product stock page's query on a database the test fills (the page itself reads a
    /// hidden string for its title, so its rows are read through its SQL and row type).
    /// </summary>
    [Collection("Database")]
    public class ProdutoEstoqueTests : IClassFixture<DatabaseFixture>
    {
        [Fact]
        public void Stock_rows_come_per_location_in_location_order_with_the_grade_quantities_and_labels()
        {
            var raw = commerce.Util.Database.GetConnection();
            var prod = 950.ToGuid();
            raw.InsertOrReplace(new PRODGRADE { PRODGRADE_ID = 951.ToGuid(), DESC_1 = "P", DESC_2 = "M", DESC_3 = "G" });
            raw.Execute("INSERT INTO PRODUTO (PRODUTO_ID, ID_PRODGRADE) VALUES (?, ?)", prod, 951.ToGuid());
            raw.InsertOrReplace(new ESTOQUELOC { ESTOQUELOC_ID = 952.ToGuid(), DESCRICAO = "Loja", ORDEM = 2 });
            raw.InsertOrReplace(new ESTOQUELOC { ESTOQUELOC_ID = 953.ToGuid(), DESCRICAO = "CD", ORDEM = 1 });
            raw.InsertOrReplace(new ESTOQUE { ESTOQUE_ID = 954.ToGuid(), ID_PRODUTO = prod, ID_ESTOQUELOC = 952.ToGuid(), QUANT = 5 });
            raw.InsertOrReplace(new ESTOQUE { ESTOQUE_ID = 955.ToGuid(), ID_PRODUTO = prod, ID_ESTOQUELOC = 953.ToGuid(), QUANT = 8 });
            // Marked removed, so CD's quantity stays 8 rather than 9.
            raw.InsertOrReplace(new ESTOQUE { ESTOQUE_ID = 956.ToGuid(), ID_PRODUTO = prod, ID_ESTOQUELOC = 953.ToGuid(), QUANT = 1, __ATTRIB__ = SQLiteObject.enuAttrib.Removed });
            // Another product's stock in Loja must not reach Loja's 5.
            raw.InsertOrReplace(new ESTOQUE { ESTOQUE_ID = 957.ToGuid(), ID_PRODUTO = 1.ToGuid(), ID_ESTOQUELOC = 952.ToGuid(), QUANT = 9 });
            raw.InsertOrReplace(new ESTOQUEGRADE { ESTOQUEGRADE_ID = 958.ToGuid(), ID_PRODUTO = prod, ID_ESTOQUELOC = 953.ToGuid(), QNT_1 = 3, QNT_3 = 5 });

            var rows = raw.Query<Produto_EstoquesPage.ProdutoEstoqueViewmodel>(QUERY.QUERY_PRODUTO_ESTOQUE_VIEWMODEL_PRODUTO, prod);

            Assert.Equal(new[] { "CD", "Loja" }, rows.Select(r => r.ESTOQUELOC_DESC));
            Assert.Equal(new[] { 8m, 5m }, rows.Select(r => r.QUANTIDADE));
            // QNT_2 was never set, so it reads as 0.
            Assert.Equal(new[] { 3m, 0m, 5m }, new[] { rows[0].QNT_1, rows[0].QNT_2, rows[0].QNT_3 });
            Assert.Equal(new[] { "P", "M", "G" }, new[] { rows[0].DESC_1, rows[0].DESC_2, rows[0].DESC_3 });
            // Loja has no grade-stock row: its quantities read as 0, while the labels still come
            // from the product's grade.
            Assert.Equal(0m, rows[1].QNT_1);
            Assert.Equal("P", rows[1].DESC_1);
        }
    }
}
