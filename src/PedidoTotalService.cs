using System;
using System.Collections.Generic;
using System.Linq;
using commerce.Models.Pedidos;
using Nextdata.Extensions;
using A;

namespace commerce
{
    internal class PedidoTotalService
    {
        /// <summary>
        /// Retorna a quantidade de produtos do pedido atual em razão da quantidade de itens comprados.
        /// </summary>
        public decimal QuantidadeTotal()
        {
            // Adds raw item quantities regardless of unit or kit, and returns 0 for an order with
            // no items.
            var quantidadeTotal = S.Instance.PEDIDO_CORRENTE_ITENS
                            .Sum(i => i.QUANTIDADE);
            return quantidadeTotal;
        }

        /// <summary>
        /// Calcula a quantidade total do pedido para um representante em específico.
        /// </summary>
        /// <param name="IdRepres">O ID do representante.</param>
        /// <returns>A quantidade total do pedido para o representante.</returns>
        public decimal QuantidadeDaRepres(Guid IdRepres)
        {
            // A representative with no items on the order gets 0, not an error.
            var quantidade = S.Instance.PEDIDO_CORRENTE_ITENS.Where(i => i.ID_REPRES == IdRepres).Sum(i => i.QUANTIDADE);

            return quantidade;
        }

        /// <summary>
        /// Calcula a quantidade total do pedido para um grupo de produtos e origem em específico.
        /// </summary>
        /// <param name="IdGrupo">O ID do grupo de produtos.</param>
        /// <param name="IdOrigem">O ID da origem do grupo de produtos.</param>
        /// <returns>A quantidade total do pedido para o grupo de produtos e origem.</returns>
        public decimal QuantidadeDoGrupoEOrigem(Guid IdGrupo, Guid IdOrigem)
        {
            // Items match the group and either match the origin or any origin when
            // IdOrigem.ToLong() is 99 or more, so a large origin value sums the whole group like
            // QuantidadeDoGrupo.
            var quantidadeGrpEOrigem = S.Instance.PEDIDO_CORRENTE_ITENS.Where(i => i.ID_PRODGRUPO == IdGrupo && (i.ID_PRODORIGEM == IdOrigem || !(IdOrigem.ToLong() < 99))).Sum(i => i.QUANTIDADE);

            return quantidadeGrpEOrigem;
        }

        /// <summary>
        /// Calcula a quantidade total do pedido para um grupo de produtos em específico.
        /// </summary>
        /// <param name="IdGrupo">O ID do grupo de produtos.</param>
        /// <returns>A quantidade total do pedido para o grupo de produtos.</returns>
        public decimal QuantidadeDoGrupo(Guid IdGrupo)
        {
            var quantidadeGrpEOrigem = S.Instance.PEDIDO_CORRENTE_ITENS.Where(i => i.ID_PRODGRUPO == IdGrupo).Sum(i => i.QUANTIDADE);

            return quantidadeGrpEOrigem;
        }

        /// <summary>
        /// Calcula a quantidade total do pedido para um grupo especial em específico.
        /// </summary>
        /// <param name="IdGrupoEspecial">O ID do grupo especial.</param>
        /// <returns>A quantidade total do pedido para o grupo especial.</returns>
        public decimal QuantidadeDoGrupoEspecial(Guid IdGrupoEspecial)
        {
            var quantidadeGrpEO = S.Instance.PEDIDO_CORRENTE_ITENS.Where(i => i.ID_PRODGRPESP == IdGrupoEspecial).Sum(i => i.QUANTIDADE);

            return quantidadeGrpEO;
        }

        /// <summary>
        /// Calcula a quantidade total do pedido para cada grupo de produtos.
        /// </summary>
        /// <returns>Um dicionário contendo a quantidade total do pedido para cada grupo de produtos.</returns>
        public Dictionary<Guid, decimal> QuantidadePorGrupos()
        {
            // Every distinct group ID present becomes a key, Guid.Empty included when items lack a
            // group; groups absent from the order have no key, so lookups need TryGetValue.
            var qtds = S.Instance.PEDIDO_CORRENTE_ITENS.GroupBy(p => p.ID_PRODGRUPO)
                .ToDictionary(g => g.Key, g => g.Sum(p => p.QUANTIDADE));

            return qtds;
        }

        /// <summary>
        /// Calcula a quantidade total do pedido para cada representante.
        /// </summary>
        /// <returns>Um dicionário contendo a quantidade total do pedido para cada representante.</returns>
        public Dictionary<Guid, decimal> QuantidadePorRepres()
        {
            var qtds = S.Instance.PEDIDO_CORRENTE_ITENS.GroupBy(p => p.ID_REPRES)
                .ToDictionary(g => g.Key, g => g.Sum(p => p.QUANTIDADE));

            return qtds;
        }

        /// <summary>
        /// Calcula a quantidade total do pedido para cada operação.
        /// </summary>
        /// <returns>Um dicionário contendo a quantidade total do pedido para cada operação.</returns>
        public Dictionary<Guid, decimal> QuantidadePorOperacao()
        {
            // Keys come only from operations present on the items, so an operation with no items
            // is missing rather than mapped to zero.
            var qtds = S.Instance.PEDIDO_CORRENTE_ITENS.GroupBy(p => p.ID_PEDPRODOPERACAO)
                .ToDictionary(g => g.Key, g => g.Sum(p => p.QUANTIDADE));

            return qtds;
        }

        /// <summary>
        /// Calcula a quantidade total do pedido para cada grupo especial.
        /// </summary>
        /// <returns>Um dicionário contendo a quantidade total do pedido para cada grupo especial.</returns>
        public Dictionary<Guid, decimal> QuantidadePorGruposEspeciais()
        {
            var qtds = S.Instance.PEDIDO_CORRENTE_ITENS.GroupBy(p => p.ID_PRODGRPESP)
                .ToDictionary(g => g.Key, g => g.Sum(p => p.QUANTIDADE));

            return qtds;
        }

        /// <summary>
        /// Busca os IDs dos kits promocionais do pedido.
        /// </summary>
        /// <returns>Lista de IDs de KITPROM</returns>
        public List<Guid> KitsPromocionais()
        {
            // Guid.Empty marks items outside any kit and is excluded; Distinct keeps each kit once
            // even when several items share it. An order with no kit items yields an empty list.
            var qtds = S.Instance.PEDIDO_CORRENTE_ITENS
                .Where(p => p.ID_KITPROM != Guid.Empty)
                .Select(p => p.ID_KITPROM)
                .Distinct()
                .ToList();

			return qtds;
        }


        /// <summary>
        /// Calcula a quantidade total do pedido em caixa aberta
        /// </summary>
        /// <returns>A quantidade total do pedido em caixa aberta</returns>
        public decimal QuantidadeEmCaixaAberta()
        {
            // Only items with INCCXABERTAPED set to true are summed; an order with none returns 0.
            var quantidadeCxaFechada = S.Instance.PEDIDO_CORRENTE_ITENS
                .Where(i => i.INCCXABERTAPED == true)
                .Sum(p => p.QUANTIDADE);

            return quantidadeCxaFechada;
        }

        /// <summary>
        /// Calcula o Markup do pedido
        /// </summary>
        /// <returns>Markup do pedido em percentual de 0 a 1</returns>
        public decimal Markup()
        {
            var precocusto = S.Instance.Totais.Total_PrecoCusto;
            var ValorNF = S.Instance.Totais.TotalFinal;
            
            // A zero or negative final total returns 0 instead of dividing, which avoids a
            // DivideByZeroException and a sign flip on negative totals.
            if (ValorNF <= 0.0000m)
                return 0.0000m;

            // Share of the final total left after cost: cost 70 on a total of 100 gives 1 - 0.70 =
            // 0.30. The result drops below zero when cost exceeds the total, so the 0 to 1 range
            // is not enforced.
            return 1 - (precocusto / ValorNF);
        }
        
        /// <summary>
        /// Calcula o MarkupReposicao do pedido
        /// </summary>
        /// <returns>MarkupReposicao do pedido em percentual de 0 a 1</returns>
        public decimal MarkupReposicao()
        {
            var precoReposicao = S.Instance.Totais.Total_PrecoReposicao;
            var ValorNF = S.Instance.Totais.TotalFinal;
            
            // Same guard as Markup: no division when the final total is zero or negative.
            if (ValorNF <= 0.0000m)
                return 0.0000m;

            // Same formula with replacement price: replacement 80 on a total of 100 gives 0.20; it
            // goes negative when replacement exceeds the total.
            return 1 - (precoReposicao / ValorNF);
        }
    }
}
