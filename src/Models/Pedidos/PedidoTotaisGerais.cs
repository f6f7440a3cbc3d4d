/*
 * Aggregates order-wide totals from the sub-orders and product lines held by S.Instance. Each
 * scalar property re-reads S.Instance.GetSubpedidos() on every access and sums one field of each
 * sub-order's Negociacao(), so nothing is cached and results follow the current state. The
 * dictionary and filtered methods group or filter S.Instance.GetProdutos() and sum PRECOVEN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using commerce.Services;
using A;

namespace commerce.Models.Pedidos
{
    public class PedidoTotaisGerais : Base
    {
        /// <summary>
        /// An empty sub-order list sums to 0; Negociacao() is called once per sub-order for each
        /// property read.
        /// </summary>
        public decimal Total_IPI => S.Instance.GetSubpedidos().Sum(f => f.Negociacao().Total_IPI);
        public decimal Total_Flex => S.Instance.GetSubpedidos().Sum(f => f.Negociacao().Total_Flex);
        public decimal Total_FlexPos => S.Instance.GetSubpedidos().Sum(f=>f.Negociacao().Total_FlexPos);
        public decimal Total_FlexNeg => S.Instance.GetSubpedidos().Sum(f => f.Negociacao().Total_FlexNeg);
        public decimal Subtotal => S.Instance.GetSubpedidos().Sum(f => f.Negociacao().Subtotal);
        public decimal SubtotalST => S.Instance.GetSubpedidos().Sum(f => f.Negociacao().SubtotalST);
        public decimal TotalFinal => S.Instance.GetSubpedidos().Sum(f => f.Negociacao().TotalFinal);
        public decimal Total_Comissao => S.Instance.GetSubpedidos().Sum(f => f.Negociacao().Total_Comissao);
        public decimal Total_PrecoCusto => S.Instance.GetSubpedidos().Sum(f=>f.Negociacao().TotalPrecoCusto);
        public decimal Total_PrecoReposicao => S.Instance.GetSubpedidos().Sum(f => f.Negociacao().TotalPrecoReposicao);

        /// <summary>
        /// GroupBy yields unique keys, so ToDictionary cannot throw on duplicates; two lines of 10
        /// and 5 sharing an ID_PRODGRPESP become one entry of 15. A key with no lines is absent,
        /// not 0.
        /// </summary>
        public Dictionary<Guid,decimal> TotalPorProdGrupoEsp()
        {
            return S.Instance.GetProdutos()
                .GroupBy(f=> f.ID_PRODGRPESP)
                .ToDictionary(f => f.Key, f => f.Sum(e => e.PRECOVEN));
        }
        public Dictionary<Guid, decimal> TotalPorProdGrupo()
        {
            return S.Instance.GetProdutos()
                .GroupBy(f => f.ID_PRODGRUPO)
                .ToDictionary(f => f.Key, f => f.Sum(e => e.PRECOVEN));
        }
        public Dictionary<Guid, decimal> TotalPorRepres()
        {
            return S.Instance.GetProdutos()
                .GroupBy(f => f.ID_REPRES)
                .ToDictionary(f => f.Key, f => f.Sum(e => e.PRECOVEN));
        }
        /// <summary>
        /// Unlike the dictionary overload, only lines whose ID_PEDPRODOPERACAO equals
        /// Operacao.Venda count; no match returns 0.
        /// </summary>
        public decimal TotalPorProdGrupo(Guid idProdGrupo)
        {
            return S.Instance.GetProdutos().Where(c => c.ID_PRODGRUPO == idProdGrupo && c.ID_PEDPRODOPERACAO == Operacao.Venda).Sum(c => c.PRECOVEN);
        }
        public Dictionary<Guid, decimal> TotalPorOperacao()
        {
            return S.Instance.GetProdutos()
                .GroupBy(f => f.ID_PEDPRODOPERACAO)
                .ToDictionary(f => f.Key, f => f.Sum(e => e.PRECOVEN));
        }
        /// <summary>
        /// Here Operacao is the Guid parameter. With ExcluirKit true, lines with a non-empty
        /// ID_KITPROM are left out of the sum.
        /// </summary>
        public decimal TotalPorOperacao(Guid Operacao, bool ExcluirKit = false)
        {
            if (ExcluirKit)
                return S.Instance.GetProdutos().Where(c => c.ID_PEDPRODOPERACAO == Operacao && c.ID_KITPROM == Guid.Empty).Sum(c => c.PRECOVEN);
            else
                return S.Instance.GetProdutos().Where(c => c.ID_PEDPRODOPERACAO == Operacao).Sum(c => c.PRECOVEN);
        }
    }
}
