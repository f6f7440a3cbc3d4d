/*
 * Splits the products in S.Instance.PEDIDOPRODUTOS into sub-orders by writing a SUBPEDIDO number
 * on each product, then makes billing fields agree inside each sub-order. Sub-orders are not
 * stored: enumeration, the indexer and the count all regroup the shared product list by SUBPEDIDO
 * on every call. RecalcularSubpedidos first resets every product to sub-order 1, splits by stock
 * location and then by representative when the options read through C() ask for it, and finally
 * either builds billing options or clears conflicting values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using A;

namespace commerce.Models.Pedidos {
    internal class PedidoAPagar : IEnumerable<PedidoSubpedido> {
        public PedidoAPagar() {
        }

        public bool DeveRecalcularSubpedidos { get; set; }

        internal void RecalcularSubpedidos(bool recalcularBrinde = false) {
            // Runs only when a recalculation is pending or a gift recalculation is forced by the
            // caller.
            if (!DeveRecalcularSubpedidos && !recalcularBrinde) {
                return;
            }

            DeveRecalcularSubpedidos = false;

            // Resetting all products to 1 discards earlier splits, so each run starts from a
            // single sub-order.
            foreach (var produto in S.Instance.PEDIDOPRODUTOS) {
                produto.SUBPEDIDO = 1;
            }

            if (S.Instance.C().OptPedido_SepararPorLocalDeEstoque) {
                foreach (var subpedido in this) {
                    DividirPorEstoque(subpedido.GetProdutos());
                }
            }

            if (S.Instance.C().OptPedido_SepararPorRepres) {
                foreach (var subpedido in this) {
                    DividirPorRepres(subpedido.GetProdutos());
                }
            }

            // TotalSubpedidos regroups the list each time it is read, so it reflects the splits
            // just made.
            foreach (var subpedido in this) {
                if (S.Instance.EmEdicao && TotalSubpedidos > 1) {
                    subpedido.Opcoes = subpedido.OpcoesDeFaturamento();
                }
                else {
                    // More than one distinct value means the products disagree, so every product
                    // in the sub-order gets a neutral value instead.
                    if (subpedido.GetProdutos().Select(f => f.ID_COND_PGTO).Distinct().Count() > 1) {
                        foreach (var produto in subpedido.GetProdutos()) {
                            produto.ID_COND_PGTO = Guid.Empty;
                        }
                    }

                    if (subpedido.GetProdutos().Select(f => f.ID_PORTADOR).Distinct().Count() > 1) {
                        foreach (var produto in subpedido.GetProdutos()) {
                            produto.ID_PORTADOR = Guid.Empty;
                        }
                    }

                    if (subpedido.GetProdutos().Select(f => f.DATAFAT).Distinct().Count() > 1) {
                        foreach (var produto in subpedido.GetProdutos()) {
                            produto.DATAFAT = DateTime.Today;
                        }
                    }

                    if (subpedido.GetProdutos().Select(f => f.DATASEMANAFAT).Distinct().Count() > 1) {
                        foreach (var produto in subpedido.GetProdutos()) {
                            produto.DATASEMANAFAT = 0;
                        }
                    }

                    if (subpedido.GetProdutos().Select(f => f.FATPROG_ANOMES).Distinct().Count() > 1) {
                        foreach (var produto in subpedido.GetProdutos()) {
                            produto.FATPROG_ANOMES = 0;
                        }
                    }

                    if (subpedido.GetProdutos().Select(f => f.ORDEMC).Distinct().Count() > 1) {
                        // Only non-null values count here, so for the values "A", null, "A" the
                        // check above finds 2 distinct values, this set holds just "A", and every
                        // product gets "A". With two different non-null values, every product gets
                        // null.
                        var ordemCs = new HashSet<string>(subpedido.GetProdutos().Where(f => f.ORDEMC != null).Select(f => f.ORDEMC));

                        var ordemCComum = ordemCs.Count == 1 ? ordemCs.First() : null;

                        foreach (var produto in subpedido.GetProdutos()) {
                            produto.ORDEMC = ordemCComum;
                        }
                    }

                    if (subpedido.GetProdutos().Select(f => f.PEDIDO_OBS).Distinct().Count() > 1) {
                        var pedido_obs = new HashSet<string>(subpedido.GetProdutos().Where(f => f.PEDIDO_OBS != null).Select(f => f.PEDIDO_OBS));

                        var pedido_obsComum = pedido_obs.Count == 1 ? pedido_obs.First() : null;

                        foreach (var produto in subpedido.GetProdutos()) {
                            produto.PEDIDO_OBS = pedido_obsComum;
                        }
                    }
                }
            }
        }

        private void DividirPorEstoque(System.Collections.Generic.IEnumerable<PedidoProduto> produtosDoSubPedido) {
            // The first group keeps its current number and each later group gets a fresh one. For
            // locations X, X, Y, Z with a highest number of 1, Y becomes 2 and Z becomes 3.
            var produtos = produtosDoSubPedido.GroupBy(f => f.ID_ESTOQUELOC).ToList();

            // The maximum is taken over the whole list, not just this sub-order, so new numbers
            // never collide with other sub-orders.
            int novoSub = S.Instance.PEDIDOPRODUTOS.Max(f => f.SUBPEDIDO) + 1;

            for(int i = 1; i < produtos.Count; i++) {
                foreach(var p in produtos[i]) {
                    p.SUBPEDIDO = novoSub;
                }

                novoSub++;
            }
        }

        private void DividirPorRepres(System.Collections.Generic.IEnumerable<PedidoProduto> produtosDoSubPedido) {
            // Products with an empty representative are left out of the grouping, so they keep the
            // current number together with the first group.
            var produtos = produtosDoSubPedido.Where(f => f.ID_REPRES != Guid.Empty).GroupBy(f => f.ID_REPRES).ToList();

            int novoSub = S.Instance.PEDIDOPRODUTOS.Max(f => f.SUBPEDIDO) + 1;

            for(int i = 1; i < produtos.Count; i++) {
                foreach(var p in produtos[i]) {
                    p.SUBPEDIDO = novoSub;
                }

                novoSub++;
            }
        }

        public System.Collections.Generic.IEnumerator<PedidoSubpedido> GetEnumerator() {
            // GroupBy reads the whole list when enumeration begins, so renumbering during a
            // foreach over this does not add groups to that loop.
            foreach(var g in S.Instance.PEDIDOPRODUTOS.GroupBy(f => f.SUBPEDIDO)) {
                yield return new PedidoSubpedido(g.Key);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            foreach(var g in S.Instance.PEDIDOPRODUTOS.GroupBy(f => f.SUBPEDIDO)) {
                yield return new PedidoSubpedido(g.Key);
            }
        }

        internal PedidoSubpedido this[int indice] {
            // No check is made that any product carries this number, so an unused index gives a
            // sub-order with no products.
            get { return new PedidoSubpedido(indice); }
        }

        internal long TotalSubpedidos {
            // Counts the distinct SUBPEDIDO values, which is not necessarily the highest number.
            get { return S.Instance.PEDIDOPRODUTOS.GroupBy(f => f.SUBPEDIDO).Count(); }
        }

        // The same under the names other callers use.
        internal long A() => TotalSubpedidos;
        internal long Quantidade() => TotalSubpedidos;
        internal PedidoSubpedido A(int subpedido) => this[subpedido];
        internal PedidoSubpedido Get(int subpedido) => this[subpedido];
    }
}
