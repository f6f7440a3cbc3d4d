/*
 * Loads the sales-history rows for one id from the local database once, in the constructor, and
 * keeps them in memory. A terminal parameter chooses which of two queries runs, and the database
 * lock is held only while the rows are read. The other methods work only on that cached list: they
 * build id sets of groups, brands, subgroups and products, and pick the latest sale for each
 * representative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using commerce.DB;
using commerce.Models.Pedidos;
using commerce.Util;
using Nextdata.Extensions.Linq;
using commerce.Terminal;

namespace A
{
    internal class HistoricoVendasProdutos
    {
        private List<PedidoHistoricoVendasProduto> historico;

        internal HistoricoVendasProdutos(Guid id)
        {
            var db = commerce.Util.Database.GetConnection(false);
            // If the terminal parameter equals 1, the first query runs; any other value runs the
            // second. Both take the same id.
            if (TerminalParams.Instance.getInt(aka.bje.Mr()) == 1)
            {
                using (db.Lock(aka.bje.r()))
                {
                    historico = db.Query<PedidoHistoricoVendasProduto>(aka.bje.MS(), id).ToList();
                }
            }
            else
            {
                using (db.Lock(aka.bje.r()))
                {
                    historico = db.Query<PedidoHistoricoVendasProduto>(aka.bje.Ms(), id).ToList();
                }
            }
        }

        internal HashSet<Guid> Grupos()
        {
            // Rows with an empty group id are skipped, and the grouping keeps each id once.
            return historico.Where(p => p.ID_GRUPO != Guid.Empty).Select(p => p.ID_GRUPO).GroupBy(p => p).Select(g => g.Key).ToHashSet();
        }

        internal List<PedidoHistoricoVendasProduto> UltimasVendasPorRepresentante()
        {
            // Rows without a representative are skipped, and each representative keeps the row
            // with the greatest ULTVENDA. Because OrderByDescending is stable, a tie keeps the row
            // that came first in the query.
            return historico.Where(p => p.ID_REPRES != Guid.Empty).GroupBy(p => p.ID_REPRES).Select(g => g.OrderByDescending(v => v.ULTVENDA).FirstOrDefault()).ToList();
        }

        internal HashSet<Guid> Marcas()
        {
            return historico.Where(p => p.ID_MARCA != Guid.Empty).Select(p => p.ID_MARCA).GroupBy(p => p).Select(g => g.Key).ToHashSet();
        }
        internal HashSet<Guid> Subgrupos()
        {
            return historico.Where(p => p.ID_SUBG != Guid.Empty).Select(p => p.ID_SUBG).GroupBy(p => p).Select(g => g.Key).ToHashSet();
        }
        // The same sets under the names the product filters use.
        internal HashSet<Guid> A() => Grupos();
        internal HashSet<Guid> B() => Marcas();
        internal HashSet<Guid> b() => Subgrupos();
        internal HashSet<Guid> C() => Produtos();
        internal List<PedidoHistoricoVendasProduto> a() => UltimasVendasPorRepresentante();

        internal HashSet<Guid> Produtos()
        {
            // Unlike the other sets, this one has no empty-id filter.
            return historico.Select(p => p.PRODUTO_ID).ToHashSet();
        }
    }
}
