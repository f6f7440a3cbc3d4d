/*
 * Computes negotiation figures for the items of one PedidoSubpedido: sale-price totals grouped by
 * operation, representative or product group; flex balances; replacement and cost totals; and
 * invoice totals with taxes, commission and discounts. The subpedido is held through a weak
 * reference, so every member reads the items again through Subpedido and throws once the subpedido
 * has been collected. Only the allowed-operations list is cached, and each flex or total property
 * runs CalculaFlex or CalculaTotais over all items again. The sums built from PRECOVEN are only as
 * current as the last run of AplicaFatoresAosPrecos, which overwrites that field on every item.
 */
using commerce.Terminal;
namespace A
{
    using commerce.DB;
    using commerce.Models;
    using commerce.Models.Pedidos;
    using commerce.Util;
    using Nextdata.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class PedidoProdutoNegociacao : Base
    {
        /// <summary>
        /// Does not keep the subpedido alive. When the target is gone, reading Subpedido fails
        /// instead of returning stale data.
        /// </summary>
        private WeakReference<PedidoSubpedido> subpedido;
        /// <summary>
        /// Stays null until OperacoesPermitidas is first read. It is then filled once and reused
        /// for the life of this instance.
        /// </summary>
        private List<Guid> operacoesPermitidas;

        private PedidoSubpedido Subpedido
        {
            get
            {
                PedidoSubpedido pedido;
                if (this.subpedido.TryGetTarget(out pedido))
                {
                    return pedido;
                }
                // Thrown as a plain Exception, with its message taken from aka.bje.mH(), whenever
                // the weak target has already been collected.
                throw new Exception(aka.bje.mH());
            }
        }

        internal PedidoProdutoNegociacao(PedidoSubpedido pedido) => 

            this.subpedido = new WeakReference<PedidoSubpedido>(pedido);

        /// <summary>
        /// Groups items by ID_PEDPRODOPERACAO and sums PRECOVEN in each group. An operation with no
        /// items gets no key at all, not a zero entry.
        /// </summary>
        public Dictionary<Guid, decimal> TotalPorOperacao() => 

            (from i in this.Subpedido.a() group i by i.ID_PEDPRODOPERACAO).ToDictionary(i => i.Key, i => (from x in i
                    select x.PRECOVEN).Sum());

        public decimal TotalPorOperacao(Guid Operacao, bool ExcluirKit = false)
        {
            // With ExcluirKit set, items with a non-empty ID_KITPROM are left out. An operation
            // with no matching items sums to 0.
            if (ExcluirKit)
            {
                return (from i in this.Subpedido.a()
                    where i.ID_PEDPRODOPERACAO == Operacao && i.ID_KITPROM == Guid.Empty
                    select i).Sum<PedidoProduto>(x => x.PRECOVEN);
            }
            return (from i in this.Subpedido.a()
                where i.ID_PEDPRODOPERACAO == Operacao
                select i).Sum<PedidoProduto>(x => x.PRECOVEN);
        }

        /// <summary>
        /// Items are keyed by ID_REPRES. Items whose ID_REPRES is Guid.Empty are pooled under that
        /// key.
        /// </summary>
        public Dictionary<Guid, decimal> TotalPorRepres() => 

            (from i in this.Subpedido.a() group i by i.ID_REPRES).ToDictionary(i => i.Key, i => (from x in i
                    select x.PRECOVEN).Sum());

        public Dictionary<Guid, decimal> TotalPorProdGrupo() => 

            (from i in this.Subpedido.a() group i by i.ID_PRODGRUPO).ToDictionary(i => i.Key, i => (from x in i
                    select x.PRECOVEN).Sum());

        /// <summary>
        /// Unlike the grouped overload, this one counts only Venda lines, so bonus, exchange and
        /// other lines in the group are ignored.
        /// </summary>
        public decimal TotalPorProdGrupo(Guid idProdGrupo) => 
            (from i in this.Subpedido.a()
                where i.ID_PRODGRUPO == idProdGrupo && i.ID_PEDPRODOPERACAO == Operacao.Venda
                select i).Sum<PedidoProduto>(x => x.PRECOVEN);

        public Dictionary<Guid, decimal> TotalPorProdGrupoEsp() => 

            (from i in this.Subpedido.a() group i by i.ID_PRODGRPESP).ToDictionary(i => i.Key, i => (from x in i
                    select x.PRECOVEN).Sum());

        /// <summary>
        /// Each of the four flex properties runs the whole CalculaFlex loop and keeps a single
        /// output, so reading all four takes four passes over the items.
        /// </summary>
        public decimal Total_Flex
        {
            get
            {
                decimal flex, flexPos, flexNeg, flexMin;
                this.CalculaFlex(out flex, out flexPos, out flexNeg, out flexMin);
                return flex;
            }
        }

        public decimal Total_FlexNeg
        {
            get
            {
                decimal flex, flexPos, flexNeg, flexMin;
                this.CalculaFlex(out flex, out flexPos, out flexNeg, out flexMin);
                return flexNeg;
            }
        }

        public decimal Total_FlexPos
        {
            get
            {
                decimal flex, flexPos, flexNeg, flexMin;
                this.CalculaFlex(out flex, out flexPos, out flexNeg, out flexMin);
                return flexPos;
            }
        }

        public decimal Total_FlexMin
        {
            get
            {
                decimal flex, flexPos, flexNeg, flexMin;
                this.CalculaFlex(out flex, out flexPos, out flexNeg, out flexMin);
                return flexMin;
            }
        }

        /// <summary>
        /// Accumulates four flex figures in one pass. flexMin is a minimum-value total; flex is the
        /// signed price deviation; flexPos and flexNeg split that deviation by sign. flexNeg also
        /// absorbs the full value of flex-controlled bonus and gift lines.
        /// </summary>
        private void CalculaFlex(out decimal flex, out decimal flexPos, out decimal flexNeg, out decimal flexMin)
        {
            flex = 0M;
            flexPos = 0M;
            flexNeg = 0M;
            flexMin = 0M;
            foreach (PedidoProduto produto in this.Subpedido.a())
            {
                // Venda lines always count here. Troca, Bonificacao, Comodato and Brinde lines
                // count only when their matching SomarTotal option is on. This gate covers flexMin
                // and the price-deviation part, but not the deduction further below.
                if ((produto.ID_PEDPRODOPERACAO == Operacao.Venda) || ((produto.ID_PEDPRODOPERACAO == Operacao.Troca) && S.Instance.C().OptTroca_SomarTotal) || ((produto.ID_PEDPRODOPERACAO == Operacao.Bonificacao) && S.Instance.C().OptBonif_SomarTotal) || ((produto.ID_PEDPRODOPERACAO == Operacao.Comodato) && S.Instance.C().OptComodato_SomarTotal) || ((produto.ID_PEDPRODOPERACAO == Operacao.Brinde) && S.Instance.C().OptBrinde_SomarTotal))
                {
                    if (S.Instance.C().OptEditarPreco_LimiteFlexMinProd)
                    {
                        // Only when LimiteFlexMinProd is enabled does flexMin grow, by QUANTIDADE
                        // times VALORFLEXMIN. Otherwise it stays 0.
                        flexMin += produto.QUANTIDADE * produto.VALORFLEXMIN;
                    }
                    if ((produto.ID_PEDPRODOPERACAO == Operacao.Venda) || (produto.ID_PEDPRODOPERACAO == Operacao.Comodato))
                    {
                        // Price-deviation flex needs the item's own control flag for its
                        // operation: CONTROLAFLEX for Venda and CONTROLAFLEXCOMODATO for Comodato.
                        if (((produto.ID_PEDPRODOPERACAO == Operacao.Venda) && produto.CONTROLAFLEX) || ((produto.ID_PEDPRODOPERACAO == Operacao.Comodato) && produto.CONTROLAFLEXCOMODATO))
                        {
                            // Items that belong to a kit count only when kit flex is enabled
                            // globally and the item has CONTROLAFLEXKIT. Items outside a kit count
                            // without that check.
                            if ((produto.ID_KITPROM == Guid.Empty) || (S.Instance.C().OptFinanceiro_UsarFlexKitProm && produto.CONTROLAFLEXKIT))
                            {
                                // For example, QUANTIDADE 2, PRECOUNIT 10, PRECOTAB 12 and FLEX
                                // 0.5 give 2 * (10 - 12 + 0.5) = -3, which goes into flex and
                                // flexNeg.
                                decimal valor = produto.QUANTIDADE * ((produto.PRECOUNIT - produto.PRECOTAB) + produto.FLEX);
                                flex += valor;
                                // A value of exactly zero falls into the else branch and is added
                                // to flexPos, which leaves flexPos unchanged.
                                if (valor < 0M)
                                {
                                    flexNeg += valor;
                                }
                                else
                                {
                                    flexPos += valor;
                                }
                            }
                        }
                    }
                }
                // Runs even when the SomarTotal gate above rejected the line. A bonus or gift line
                // with its control flag (and passing the same kit rule) lowers flex and flexNeg by
                // its full PRECOVEN.
                if (((produto.ID_PEDPRODOPERACAO == Operacao.Bonificacao) && produto.CONTROLAFLEXBONIF) || ((produto.ID_PEDPRODOPERACAO == Operacao.Brinde) && produto.CONTROLAFLEXBRINDE))
                {
                    if ((produto.ID_KITPROM == Guid.Empty) || (S.Instance.C().OptFinanceiro_UsarFlexKitProm && produto.CONTROLAFLEXKIT))
                    {
                        flex -= produto.PRECOVEN;
                        flexNeg -= produto.PRECOVEN;
                    }
                }
            }
        }

        /// <summary>
        /// This list is built once per instance and cached. Configuration changes made later are
        /// not seen until a new PedidoProdutoNegociacao is created.
        /// </summary>
        private List<Guid> OperacoesPermitidas
        {
            get
            {
                if (this.operacoesPermitidas == null)
                {
                    // Reads a boolean array from TerminalParams under the key returned by
                    // aka.bje.aBS(). Positions 0 to 4 select the operations below.
                    ConfigBooleanArray input = TerminalParams.Instance.getBooleanArray(aka.bje.aBS());
                    // When the array's text is all '0' characters after trailing whitespace is
                    // trimmed, flag is true and every operation is allowed, as if nothing were
                    // configured.
                    bool flag = input.ToString().TrimEnd(new char[0]).All<char>(c => c == '0');
                    this.operacoesPermitidas = new List<Guid>(6);
                    // Guid.Empty and Venda both follow position 0, so items with no operation id
                    // are counted together with sales.
                    if (flag || input[0])
                    {
                        this.operacoesPermitidas.Add(Guid.Empty);
                    }
                    if (flag || input[0])
                    {
                        this.operacoesPermitidas.Add(Operacao.Venda);
                    }
                    // Positions 1 to 4 map in order to Bonificacao, Comodato, Troca and Brinde.
                    if (flag || input[1])
                    {
                        this.operacoesPermitidas.Add(Operacao.Bonificacao);
                    }
                    if (flag || input[2])
                    {
                        this.operacoesPermitidas.Add(Operacao.Comodato);
                    }
                    if (flag || input[3])
                    {
                        this.operacoesPermitidas.Add(Operacao.Troca);
                    }
                    if (flag || input[4])
                    {
                        this.operacoesPermitidas.Add(Operacao.Brinde);
                    }
                }
                return this.operacoesPermitidas;
            }
        }

        /// <summary>
        /// Sums QUANTIDADE times PRECOREPOSICAO, but only for items whose operation passes
        /// ContaPrecoReposicao.
        /// </summary>
        public decimal TotalPrecoReposicao =>
            (from i in this.Subpedido.a()
                where this.ContaPrecoReposicao(i)
                select i).Sum<PedidoProduto>(i => i.QUANTIDADE * i.PRECOREPOSICAO);

        /// <summary>
        /// Works like TotalPrecoReposicao, using PRECOCUSTO and the ContaPrecoCusto filter.
        /// </summary>
        public decimal TotalPrecoCusto =>
            (from i in this.Subpedido.a()
                where this.ContaPrecoCusto(i)
                select i).Sum<PedidoProduto>(i => i.QUANTIDADE * i.PRECOCUSTO);

        /// <summary>
        /// Each total property calls CalculaTotais with the Condicao, Portador and Frete values
        /// read at call time, then returns one output. Changing those options changes the next
        /// read.
        /// </summary>
        public decimal TotalFinal
        {
            get
            {
                decimal totalIPI, totalICMS, totalPIS, totalCOFINS, totalMinimo, totalComissao, totalBruto, subtotal, subtotalST, total;
                this.CalculaTotais(S.Instance.OpcoesDeFaturamento.Condicao, S.Instance.OpcoesDeFaturamento.Portador, S.Instance.OpcoesDeTransporte.Frete, out totalIPI, out totalICMS, out totalPIS, out totalCOFINS, out totalMinimo, out totalComissao, out totalBruto, out subtotal, out subtotalST, out total);
                return total;
            }
        }

        public decimal Total_IPI
        {
            get
            {
                decimal totalIPI, totalICMS, totalPIS, totalCOFINS, totalMinimo, totalComissao, totalBruto, subtotal, subtotalST, total;
                this.CalculaTotais(S.Instance.OpcoesDeFaturamento.Condicao, S.Instance.OpcoesDeFaturamento.Portador, S.Instance.OpcoesDeTransporte.Frete, out totalIPI, out totalICMS, out totalPIS, out totalCOFINS, out totalMinimo, out totalComissao, out totalBruto, out subtotal, out subtotalST, out total);
                return totalIPI;
            }
        }

        public decimal Total_Minimo
        {
            get
            {
                decimal totalIPI, totalICMS, totalPIS, totalCOFINS, totalMinimo, totalComissao, totalBruto, subtotal, subtotalST, total;
                this.CalculaTotais(S.Instance.OpcoesDeFaturamento.Condicao, S.Instance.OpcoesDeFaturamento.Portador, S.Instance.OpcoesDeTransporte.Frete, out totalIPI, out totalICMS, out totalPIS, out totalCOFINS, out totalMinimo, out totalComissao, out totalBruto, out subtotal, out subtotalST, out total);
                return totalMinimo;
            }
        }

        public decimal Subtotal
        {
            get
            {
                decimal totalIPI, totalICMS, totalPIS, totalCOFINS, totalMinimo, totalComissao, totalBruto, subtotal, subtotalST, total;
                this.CalculaTotais(S.Instance.OpcoesDeFaturamento.Condicao, S.Instance.OpcoesDeFaturamento.Portador, S.Instance.OpcoesDeTransporte.Frete, out totalIPI, out totalICMS, out totalPIS, out totalCOFINS, out totalMinimo, out totalComissao, out totalBruto, out subtotal, out subtotalST, out total);
                return subtotal;
            }
        }

        public decimal SubtotalST
        {
            get
            {
                decimal totalIPI, totalICMS, totalPIS, totalCOFINS, totalMinimo, totalComissao, totalBruto, subtotal, subtotalST, total;
                this.CalculaTotais(S.Instance.OpcoesDeFaturamento.Condicao, S.Instance.OpcoesDeFaturamento.Portador, S.Instance.OpcoesDeTransporte.Frete, out totalIPI, out totalICMS, out totalPIS, out totalCOFINS, out totalMinimo, out totalComissao, out totalBruto, out subtotal, out subtotalST, out total);
                return subtotalST;
            }
        }

        public decimal TotalBruto
        {
            get
            {
                decimal totalIPI, totalICMS, totalPIS, totalCOFINS, totalMinimo, totalComissao, totalBruto, subtotal, subtotalST, total;
                this.CalculaTotais(S.Instance.OpcoesDeFaturamento.Condicao, S.Instance.OpcoesDeFaturamento.Portador, S.Instance.OpcoesDeTransporte.Frete, out totalIPI, out totalICMS, out totalPIS, out totalCOFINS, out totalMinimo, out totalComissao, out totalBruto, out subtotal, out subtotalST, out total);
                return totalBruto;
            }
        }

        public decimal Total_Comissao
        {
            get
            {
                decimal totalIPI, totalICMS, totalPIS, totalCOFINS, totalMinimo, totalComissao, totalBruto, subtotal, subtotalST, total;
                this.CalculaTotais(S.Instance.OpcoesDeFaturamento.Condicao, S.Instance.OpcoesDeFaturamento.Portador, S.Instance.OpcoesDeTransporte.Frete, out totalIPI, out totalICMS, out totalPIS, out totalCOFINS, out totalMinimo, out totalComissao, out totalBruto, out subtotal, out subtotalST, out total);
                return totalComissao;
            }
        }

        /// <summary>
        /// Rewrites PRECOVEN and PRECOVENST on every item. The grouped PRECOVEN totals above read
        /// those fields, so they show the prices as of this call.
        /// </summary>
        public void AplicaFatoresAosPrecos(COND_PGTO CondPgto, PORTADOR Portador, FRETE Frete)
        {
            decimal num = 0M;
            decimal num2 = 0M;
            // When the option is off or the argument is null, the percentage stays 0 and its
            // multiplier is exactly 1.
            if (S.Instance.C().OptFinanceiro_UsarParamCondPgto && (CondPgto != null))
            {
                num2 = CondPgto.FATOR;
            }
            if (S.Instance.C().OptFinanceiro_UsarParamPortador && (Portador != null))
            {
                num = Portador.DESCLIQ;
            }
            foreach (PedidoProduto produto in this.Subpedido.a())
            {
                // For example, QUANTIDADE 3, PRECOUNIT 10, FATOR 2 and DESCLIQ 5 give 30 * 1.02 *
                // 1.05 = 32.13. PRECOVENST applies the same factors to SUBST.
                produto.PRECOVEN = (((produto.QUANTIDADE * produto.PRECOUNIT) * (decimal.One + (num2 / 100M))) * (decimal.One + (num / 100M)));
                produto.PRECOVENST = (((produto.QUANTIDADE * produto.SUBST) * (decimal.One + (num2 / 100M))) * (decimal.One + (num / 100M)));
            }
        }

        /// <summary>
        /// num4 holds the condition factor, num the portador DESCLIQ, num2 the portador DESCIPI,
        /// num3 a flat portador amount and num5 the freight percentage. Each stays 0 when its
        /// option is off or its argument is null.
        /// </summary>
        internal void CalculaTotais(COND_PGTO condPgto, PORTADOR portador, FRETE frete, out decimal totalIPI, out decimal totalICMS, out decimal totalPIS, out decimal totalCOFINS, out decimal totalMinimo, out decimal totalComissao, out decimal totalBruto, out decimal subtotal, out decimal subtotalST, out decimal total)
        {
            decimal num = 0M;
            decimal num2 = 0M;
            decimal num3 = 0M;
            decimal num4 = 0M;
            decimal num5 = 0M;
            totalIPI = 0M;
            totalICMS = 0M;
            totalPIS = 0M;
            totalCOFINS = 0M;
            totalMinimo = 0M;
            totalComissao = 0M;
            totalBruto = 0M;
            subtotal = 0M;
            subtotalST = 0M;
            total = 0M;
            if (S.Instance.C().OptFinanceiro_UsarParamCondPgto && (condPgto != null))
            {
                num4 = condPgto.FATOR;
            }
            if (S.Instance.C().OptFinanceiro_UsarParamPortador && (portador != null))
            {
                num3 = portador.FATOR;
                num = portador.DESCLIQ;
                num2 = portador.DESCIPI;
            }
            if (S.Instance.C().OptEntrega_UsarFatores && (frete != null))
            {
                num5 = frete.FATOR;
            }
            foreach (PedidoProduto produto in this.Subpedido.a())
            {
                // d3 is the line value after the condition and portador percentages, worked out
                // the same way as PRECOVEN in AplicaFatoresAosPrecos. d2 is the same calculation
                // on SUBST.
                decimal d3 = produto.QUANTIDADE * produto.PRECOUNIT * (1M + (num4 / 100M)) * (1M + (num / 100M));
                decimal d2 = produto.QUANTIDADE * produto.SUBST * (1M + (num4 / 100M)) * (1M + (num / 100M));
                // totalMinimo sits outside the SomarTotal gate, so Venda, Bonificacao and Brinde
                // lines add QUANTIDADE times VALORPEDMIN whenever LimiteCotMinProd is on.
                if (S.Instance.C().OptEditarPreco_LimiteCotMinProd && ((produto.ID_PEDPRODOPERACAO == Operacao.Venda) || (produto.ID_PEDPRODOPERACAO == Operacao.Bonificacao) || (produto.ID_PEDPRODOPERACAO == Operacao.Brinde)))
                {
                    totalMinimo += produto.QUANTIDADE * produto.VALORPEDMIN;
                }
                if ((produto.ID_PEDPRODOPERACAO == Operacao.Venda) || ((produto.ID_PEDPRODOPERACAO == Operacao.Troca) && S.Instance.C().OptTroca_SomarTotal) || ((produto.ID_PEDPRODOPERACAO == Operacao.Bonificacao) && S.Instance.C().OptBonif_SomarTotal) || ((produto.ID_PEDPRODOPERACAO == Operacao.Comodato) && S.Instance.C().OptComodato_SomarTotal) || ((produto.ID_PEDPRODOPERACAO == Operacao.Brinde) && S.Instance.C().OptBrinde_SomarTotal))
                {
                    // ICMS, PIS and COFINS each need their client flag. They are accumulated as
                    // rate times d3 and are not added to total.
                    if (S.Instance.C().OptFinanceiro_CalcImpostos)
                    {
                        if (S.Instance.Cliente.DESCIMP_ICMS)
                        {
                            totalICMS += produto.ICMS * d3;
                        }
                        if (S.Instance.Cliente.DESCIMP_PIS)
                        {
                            totalPIS += S.Instance.hI.PIS * d3;
                        }
                        if (S.Instance.Cliente.DESCIMP_COFINS)
                        {
                            totalCOFINS += S.Instance.hI.COFINS * d3;
                        }
                        // The IPI rate is divided by 100, raised by the DESCIPI percentage, and
                        // added to both totalIPI and total. IPI is therefore part of the final
                        // amount.
                        totalIPI += ((produto.IPI * d3) * (1M + (num2 / 100M))) / 100M;
                        total += ((produto.IPI * d3) * (1M + (num2 / 100M))) / 100M;
                    }
                    // Commission is accrued only for Venda and Comodato lines, and is never scaled
                    // by the discount factor below.
                    if ((produto.ID_PEDPRODOPERACAO == Operacao.Venda) || (produto.ID_PEDPRODOPERACAO == Operacao.Comodato))
                    {
                        totalComissao += S.Instance.calculaComissao(produto.PRECOCOMIS, produto.PRECODESCAUT, produto.PRECOFATORDESC, produto.PRECOTAB, produto.PRECOUNIT, produto.QUANTIDADE);
                    }
                    subtotal += d3;
                    subtotalST += d2;
                    total += d3;
                    // totalBruto uses the raw QUANTIDADE times PRECOUNIT, with no condition,
                    // portador or discount factors.
                    totalBruto += produto.QUANTIDADE * produto.PRECOUNIT;
                }
            }
            // For example, a freight FATOR of 10 and a DescontoValor of 5 give d = 0.9 * 0.95 =
            // 0.855. This applies to every total except totalMinimo, totalComissao and totalBruto.
            decimal d = (1M - (num5 / 100M)) * (1M - (S.Instance.DescontoValor / 100M));
            total *= d;
            subtotal *= d;
            totalIPI *= d;
            totalICMS *= d;
            totalPIS *= d;
            totalCOFINS *= d;
            subtotalST *= d;
            // The portador FATOR is added as a flat amount after the discount, so d does not
            // reduce it.
            total += num3;
        }

        /// <summary>
        /// ContaPrecoReposicao and ContaPrecoCusto test the same thing: the item's operation id is
        /// checked with GuidExtension.In against the cached OperacoesPermitidas list.
        /// </summary>
        private bool ContaPrecoReposicao(PedidoProduto produto) =>
            GuidExtension.In(produto.ID_PEDPRODOPERACAO, this.OperacoesPermitidas);

        private bool ContaPrecoCusto(PedidoProduto produto) =>
            GuidExtension.In(produto.ID_PEDPRODOPERACAO, this.OperacoesPermitidas);
    }
}
