/*
 * Sums product quantities for one sub-order, either for a single group, sub-group, special group
 * or representative, or broken down per key. The sub-order is held only through a weak reference.
 * Every call re-reads its current Produtos list, so the results follow later changes to the list.
 * Once the sub-order has been collected, every method throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace commerce.Models.Pedidos
{
    internal class PedidoSubpedidoAssociacoes
    {
        WeakReference<PedidoSubpedido> _referenciaAoSubpedido;
        /// <summary>
        /// Each method reaches the products through this getter, so it throws a general Exception
        /// instead of returning stale or empty data.
        /// </summary>
        private PedidoSubpedido Subpedido
        {
            get
            {
                PedidoSubpedido subpedido;

                if (_referenciaAoSubpedido.TryGetTarget(out subpedido))
                {
                    return subpedido;
                }

                throw new Exception("Instância de Subpedido morreu.");

            }
        }

        internal PedidoSubpedidoAssociacoes(PedidoSubpedido subpedido)
        {
            // Because the reference is weak, this object does not keep the sub-order alive; its
            // owner must keep a strong reference for as long as these queries are used.
            _referenciaAoSubpedido = new WeakReference<PedidoSubpedido>(subpedido);
        }

        public Decimal QuantidadeDaRepres(Guid IdRepres)
        {
            // Returns 0 when no product matches or when the list is empty.
            return this.Subpedido.Produtos.Where(x => x.ID_REPRES == IdRepres).Sum(x => x.QUANTIDADE);
        }

        public Decimal QuantidadeDoGrupoEOrigem(Guid IdGrupo, Guid IdOrigem)
        {
            // The origin filter is dropped when IdOrigem converts to a long of 99 or more; in that
            // case every product of the group counts, whatever its origin.
            return this.Subpedido.Produtos.Where(x => x.ID_PRODGRUPO == IdGrupo && (x.ID_PRODORIGEM == IdOrigem || Nextdata.Extensions.GuidExtension.ToLong(IdOrigem) >= 99L)).Sum(x => x.QUANTIDADE);
        }
        
        public Decimal QuantidadeDoGrupo(Guid IdGrupo)
        {
            return this.Subpedido.Produtos.Where(x => x.ID_PRODGRUPO == IdGrupo).Sum(x => x.QUANTIDADE);
        }

        public Decimal QuantidadeDoSubgrupo(Guid IdSubgrupo)
        {
            return this.Subpedido.Produtos.Where(x => x.ID_PRODSUBGRUPO == IdSubgrupo).Sum(x => x.QUANTIDADE);
        }


        public Decimal QuantidadeDoGrupoEspecial(Guid IdGrupoEspecial)
        {
            return this.Subpedido.Produtos.Where(x => x.ID_PRODGRPESP == IdGrupoEspecial).Sum(x => x.QUANTIDADE);
        }

        /// <summary>
        /// Yields one entry per distinct group ID found among the products, Guid.Empty included if
        /// some product has it. An empty product list gives an empty dictionary.
        /// </summary>
        public Dictionary<Guid, Decimal> QuantidadePorGrupos()
        {
            return (from p in this.Subpedido.Produtos
                                            group p by p.ID_PRODGRUPO into g
                                            select new { ID_PRODGRUPO = g.Key, QTDE = g.Sum(x => x.QUANTIDADE) })
                                            .ToDictionary(arg => arg.ID_PRODGRUPO, arg => arg.QTDE);
        }


        public Dictionary<Guid,Decimal> QuantidadePorRepres()
        {
            return (from p in this.Subpedido.Produtos
                                            group p by p.ID_REPRES into g
                                            select new { ID_REPRES = g.Key, QTDE = g.Sum(x => x.QUANTIDADE) })
                                            .ToDictionary(arg => arg.ID_REPRES, arg => arg.QTDE);
        }

        /// <summary>
        /// Grouping first means each key appears once, so ToDictionary cannot hit a duplicate key.
        /// </summary>
        public Dictionary<Guid, Decimal> QuantidadePorOperacao()
        {
            return (from p in this.Subpedido.Produtos
                    group p by p.ID_PEDPRODOPERACAO into g
                    select new { ID_OPERACAO = g.Key, QTDE = g.Sum(x => x.QUANTIDADE) })
                                            .ToDictionary(arg => arg.ID_OPERACAO, arg => arg.QTDE);
        }

        public Dictionary<Guid, Decimal> QuantidadePorGruposEspeciais()
        {
            return (from p in this.Subpedido.Produtos
                    group p by p.ID_PRODGRPESP into g
                    select new { ID_PRODGRPESP = g.Key, QTDE = g.Sum(x => x.QUANTIDADE) })
                                            .ToDictionary(arg => arg.ID_PRODGRPESP, arg => arg.QTDE);
        }

        public List<Guid> KitsPromocionais()
        {
            // Products without a kit carry Guid.Empty and are left out. Distinct keeps each kit ID
            // once, even when several products belong to it.
            return this.Subpedido.Produtos.Where(x => x.ID_KITPROM != Guid.Empty).ToList().Select(x => x.ID_KITPROM).Distinct().ToList();
        }

        public Decimal QuantidadeEmCaixaAberta()
        {
            return this.Subpedido.Produtos.Where(x => x.INCCXABERTAPED == true).Sum(x => x.QUANTIDADE);
        }
    }
}
