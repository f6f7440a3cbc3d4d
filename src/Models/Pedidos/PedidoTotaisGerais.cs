using System;
using System.Collections.Generic;
using System.Linq;
using commerce.Services;
using Base = commerce.ViewModels.Base;

namespace commerce.Models.Pedidos
{
    /// <summary>
    /// Order-wide totals, recomputed on every read: nothing is cached, so each getter re-fetches
    /// the sub-orders and their totals, and an order with no sub-orders gives 0.
    /// </summary>
    public class PedidoTotaisGerais : Base
    {
        public decimal Total_IPI => PedidoService.Instance.GetSubpedidos().Sum(f => f.GetTotais().Total_IPI);
        public decimal Total_Flex => PedidoService.Instance.GetSubpedidos().Sum(f => f.GetTotais().Total_Flex);
        public decimal Total_FlexPos => PedidoService.Instance.GetSubpedidos().Sum(f=>f.GetTotais().Total_FlexPos);
        public decimal Total_FlexNeg => PedidoService.Instance.GetSubpedidos().Sum(f => f.GetTotais().Total_FlexNeg);
        public decimal Subtotal => PedidoService.Instance.GetSubpedidos().Sum(f => f.GetTotais().Subtotal);
        public decimal SubtotalST => PedidoService.Instance.GetSubpedidos().Sum(f => f.GetTotais().SubtotalST);
        public decimal TotalFinal => PedidoService.Instance.GetSubpedidos().Sum(f => f.GetTotais().TotalFinal);
        public decimal Total_Comissao => PedidoService.Instance.GetSubpedidos().Sum(f => f.GetTotais().Total_Comissao);
        public decimal Total_PrecoCusto => PedidoService.Instance.GetSubpedidos().Sum(f=>f.GetTotais().TotalPrecoCusto);
        public decimal Total_PrecoReposicao => PedidoService.Instance.GetSubpedidos().Sum(f => f.GetTotais().TotalPrecoReposicao);

        /// <summary>
        /// Items without a special group share the key Guid.Empty, so they are summed together
        /// under that key.
        /// </summary>
        public Dictionary<Guid,decimal> TotalPorProdGrupoEsp()
        {
            // The sums add PRECOVEN from every item, whatever its operation.
            return PedidoService.Instance.GetProdutos()
                .GroupBy(f=> f.ID_PRODGRPESP)
                .ToDictionary(f => f.Key, f => f.Sum(e => e.PRECOVEN));
        }
        public Dictionary<Guid, decimal> TotalPorProdGrupo()
        {
            return PedidoService.Instance.GetProdutos()
                .GroupBy(f => f.ID_PRODGRUPO)
                .ToDictionary(f => f.Key, f => f.Sum(e => e.PRECOVEN));
        }
        public Dictionary<Guid, decimal> TotalPorRepres()
        {
            return PedidoService.Instance.GetProdutos()
                .GroupBy(f => f.ID_REPRES)
                .ToDictionary(f => f.Key, f => f.Sum(e => e.PRECOVEN));
        }
        /// <summary>
        /// Unlike the dictionary overload, counts only items whose operation is Operacao.Venda; an
        /// unknown group yields 0.
        /// </summary>
        public decimal TotalPorProdGrupo(Guid idProdGrupo)
        {
            return PedidoService.Instance.GetProdutos().Where(c => c.ID_PRODGRUPO == idProdGrupo && c.ID_PEDPRODOPERACAO == Operacao.Venda).Sum(c => c.PRECOVEN);
        }
        public Dictionary<Guid, decimal> TotalPorOperacao()
        {
            return PedidoService.Instance.GetProdutos()
                .GroupBy(f => f.ID_PEDPRODOPERACAO)
                .ToDictionary(f => f.Key, f => f.Sum(e => e.PRECOVEN));
        }
        /// <summary>
        /// The parameter named Operacao hides the Operacao type inside this method. With
        /// ExcluirKit, only items with ID_KITPROM equal to Guid.Empty count, so items belonging to
        /// a promotional kit are left out.
        /// </summary>
        public decimal TotalPorOperacao(Guid Operacao, bool ExcluirKit = false)
        {
            if (ExcluirKit)
                return PedidoService.Instance.GetProdutos().Where(c => c.ID_PEDPRODOPERACAO == Operacao && c.ID_KITPROM == Guid.Empty).Sum(c => c.PRECOVEN);
            else
                return PedidoService.Instance.GetProdutos().Where(c => c.ID_PEDPRODOPERACAO == Operacao).Sum(c => c.PRECOVEN);
        }
    }
}
