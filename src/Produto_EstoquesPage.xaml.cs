/*
 * Shows a product's stock broken down by location and grade. The constructor passes the product id
 * to CARREGAR_ESTOQUE, which runs the QUERY SQL under the connection lock and gets one
 * ProdutoEstoqueViewmodel row per stock location. It flattens each row into
 * ProdutoEstoqueViewModel2 entries: the location total first, then each positive grade quantity.
 * The flat list is bound to GRD_ESTOQUES. The SQL column aliases must match the row class's
 * property names so the query can fill them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using commerce.Classes;
using commerce.Infrastructure.SQLite;
using commerce.Resources;
using commerce.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Produto_EstoquesPage : ContentPage
	{
		public Produto_EstoquesPage (Guid PRODUTO_ID)
		{
			InitializeComponent ();
            // Runs after InitializeComponent because it needs GRD_ESTOQUES from the XAML; if that
            // control is null, nothing is bound.
            CARREGAR_ESTOQUE(PRODUTO_ID);           
        }

        void CARREGAR_ESTOQUE(Guid PRODUTO_ID)
        {
            List<ProdutoEstoqueViewmodel> ITENS;

            SQLiteConnectionWithLock CONEXAO = Database.GetConnection(false);
            // ToList reads all rows while the lock is still held, so the connection is released
            // only after the query has fully run.
            using (CONEXAO.Lock())
                ITENS = CONEXAO.Query<ProdutoEstoqueViewmodel>(QUERY.QUERY_PRODUTO_ESTOQUE_VIEWMODEL_PRODUTO, PRODUTO_ID).ToList();

            // When there are no rows, or no grid, ItemsSource is never set and the list shows
            // nothing.
            if (ITENS.Count > 0 && GRD_ESTOQUES != null)
            {
                List<ProdutoEstoqueViewModel2> LISTA = new List<ProdutoEstoqueViewModel2>();

                foreach (ProdutoEstoqueViewmodel item in ITENS)
                {
                    // Every location starts with one entry holding its description and total
                    // QUANTIDADE, followed by its grade entries.
                    LISTA.Add(new ProdutoEstoqueViewModel2()
                    {
                        Descricao = item.ESTOQUELOC_DESC,
                        Quantidade = item.QUANTIDADE,
                    });

                    // Reads the 20 QNT_i/DESC_i pairs by reflection, so the bound 20 must match
                    // the properties and the query. For example, QNT_3 = 5 with DESC_3 "M" adds
                    // "Localização: M" with 5, while QNT_4 = 0 adds nothing. A null DESC_i uses
                    // AppResources.ND instead.
                    for (int i = 1; i <= 20; i++)
                    {
                        object OBJ = item.GetType().GetProperty(string.Format("QNT_{0}", i)).GetValue(item);
                        if (OBJ != null)
                        {
                            if (OBJ is decimal)
                            {
                                decimal QNT = (decimal)OBJ;
                                if (QNT > 0)
                                    LISTA.Add(new ProdutoEstoqueViewModel2()
                                    {
                                        Descricao = "Localização: " + ((item.GetType().GetProperty(string.Format("DESC_{0}", i)).GetValue(item))?.ToString() ?? AppResources.ND),
                                        Quantidade = QNT
                                    });
                            }
                        }
                    }
                }

                GRD_ESTOQUES.ItemsSource = LISTA;
            }
        }

        /// <summary>
        /// Clears the selection so a tapped row does not stay selected.
        /// </summary>
        private void TBL_ESTOQUES_DETALHES_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Filled by Query, which matches result columns to property names. QNT_i belongs with
        /// DESC_i by the same index.
        /// </summary>
        public class ProdutoEstoqueViewmodel
        {
            public ProdutoEstoqueViewmodel() { }
            public Guid ID_PRODUTO { get; set; }
            public Guid ID_ESTOQUELOC { get; set; }
            public string ESTOQUELOC_DESC { get; set; }
            public decimal QUANTIDADE { get; set; }
            public decimal QNT_1 { get; set; }
            public decimal QNT_2 { get; set; }
            public decimal QNT_3 { get; set; }
            public decimal QNT_4 { get; set; }
            public decimal QNT_5 { get; set; }
            public decimal QNT_6 { get; set; }
            public decimal QNT_7 { get; set; }
            public decimal QNT_8 { get; set; }
            public decimal QNT_9 { get; set; }
            public decimal QNT_10 { get; set; }
            public decimal QNT_11 { get; set; }
            public decimal QNT_12 { get; set; }
            public decimal QNT_13 { get; set; }
            public decimal QNT_14 { get; set; }
            public decimal QNT_15 { get; set; }
            public decimal QNT_16 { get; set; }
            public decimal QNT_17 { get; set; }
            public decimal QNT_18 { get; set; }
            public decimal QNT_19 { get; set; }
            public decimal QNT_20 { get; set; }
            public string DESC_1 { get; set; }
            public string DESC_2 { get; set; }
            public string DESC_3 { get; set; }
            public string DESC_4 { get; set; }
            public string DESC_5 { get; set; }
            public string DESC_6 { get; set; }
            public string DESC_7 { get; set; }
            public string DESC_8 { get; set; }
            public string DESC_9 { get; set; }
            public string DESC_10 { get; set; }
            public string DESC_11 { get; set; }
            public string DESC_12 { get; set; }
            public string DESC_13 { get; set; }
            public string DESC_14 { get; set; }
            public string DESC_15 { get; set; }
            public string DESC_16 { get; set; }
            public string DESC_17 { get; set; }
            public string DESC_18 { get; set; }
            public string DESC_19 { get; set; }
            public string DESC_20 { get; set; }
        }

        /// <summary>
        /// One display line: a location total or a single grade quantity.
        /// </summary>
        public class ProdutoEstoqueViewModel2
        {
            public string Descricao { get; set; }
            public decimal Quantidade { get; set; }
        }
    }

    /// <summary>
    /// SQL of the stock page: one row per stock location of the product (parameter), with the
    /// grade quantities of that location and the labels of the product's grade.
    /// </summary>
    static class QUERY
    {
        /// <summary>
        /// Enumerable.Range appends ", G.QNT_i, D.DESC_i" for i from 1 to 20, so i = 1 gives ",
        /// G.QNT_1, D.DESC_1". The LEFT JOINs keep locations that have no grade row. The single ?
        /// is bound to the product id, and L.ORDEM sets the display order.
        /// </summary>
        internal static readonly string QUERY_PRODUTO_ESTOQUE_VIEWMODEL_PRODUTO =
            "SELECT E.ID_PRODUTO, E.ID_ESTOQUELOC, L.DESCRICAO AS ESTOQUELOC_DESC, E.QUANT AS QUANTIDADE"
            + string.Concat(Enumerable.Range(1, 20).Select(i => $", G.QNT_{i}, D.DESC_{i}"))
            + " FROM ESTOQUE E INNER JOIN ESTOQUELOC L ON L.ESTOQUELOC_ID = E.ID_ESTOQUELOC"
            + " LEFT JOIN ESTOQUEGRADE G ON G.ID_PRODUTO = E.ID_PRODUTO AND G.ID_ESTOQUELOC = E.ID_ESTOQUELOC"
            + " LEFT JOIN PRODUTO P ON P.PRODUTO_ID = E.ID_PRODUTO LEFT JOIN PRODGRADE D ON D.PRODGRADE_ID = P.ID_PRODGRADE"
            + " WHERE E.ID_PRODUTO = ? AND E.__ATTRIB__ <> 3 ORDER BY L.ORDEM";
    }
}
