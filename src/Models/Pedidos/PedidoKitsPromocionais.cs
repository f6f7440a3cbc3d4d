using Nextdata.Extensions;
using System;
using System.Collections.Generic;
using commerce.DB;
using System.Linq;
using commerce.Util;
using System.Threading.Tasks;
using commerce.Resources;
using commerce.Infrastructure.SQLite;
using A;

namespace commerce.Models.Pedidos
{
    /// <summary>
    /// Holds no state of its own. Every method reads or changes the product list and context
    /// reached through S.Instance, so results depend on what is loaded there when called.
    /// </summary>
    public class PedidoKitsPromocionais
    {
        /// <summary>
        /// Returns a new list holding the products whose ID_KITPROM equals the given id. An id with
        /// no products gives an empty list, which ValidaKitPromocional turns into the NenhumProdKit
        /// failure.
        /// </summary>
        public List<PedidoProduto> ProdutosDoKit(Guid ID_KITPROM)
        {
            return S.Instance.Produtos.Where(p => p.ID_KITPROM == ID_KITPROM).ToList();
        }        

        /// <summary>
        /// Lists each kit id used by the products once, in order of first appearance. Guid.Empty is
        /// left out because it marks products that belong to no kit.
        /// </summary>
        public List<Guid> KitsDoPedido
        {
            get
            {
                return S.Instance.Produtos.Where(p => p.ID_KITPROM != Guid.Empty).Select(p => p.ID_KITPROM).Distinct().ToList();
            }
        }
        
        /// <summary>
        /// Validates each id yielded by S.Instance.b().KitsPromocionais() and returns false at the
        /// first kit that fails, leaving that kit's message in sRet. When every kit passes, or
        /// there are none, it returns true with sRet empty.
        /// </summary>
        internal bool TodosKits(out string sRet)
        {
            sRet = string.Empty;

            foreach(Guid kitpromid in S.Instance.b().KitsPromocionais())
            {
                if (!S.Instance.PedidoKitsPromocionais.ValidaKitPromocional(kitpromid, out sRet))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when the products tagged with IDKITPROM satisfy the kit's rules, otherwise
        /// false with a message in sRet. Checks run in a fixed order (customer average,
        /// per-customer maximum, stock, price table, then the type-specific rules, then stock
        /// against the lot count), and the first failure ends the method.
        /// </summary>
        public bool ValidaKitPromocional(Guid IDKITPROM, out string sRet)
        {
            sRet = string.Empty;

            var produtos = S.Instance.PedidoKitsPromocionais.ProdutosDoKit(IDKITPROM);

            if (produtos.Count <= 0)
            {
                sRet = AppResources.NenhumProdKit;
                return false;
            }
            
            // Per-key totals for the TIPO 0 rules: quantity (no suffix), count of product lines
            // (Sku) and summed PRECOVEN (Vl), each kept separately for group, subgroup and special
            // group ids.
            var produtosGrupos = new Dictionary<Guid, decimal>();
            var produtosSubGrupos = new Dictionary<Guid, decimal>();
            var produtosGruposEsp = new Dictionary<Guid, decimal>();
            var produtosGruposSku = new Dictionary<Guid, int>();
            var produtosSubGruposSku = new Dictionary<Guid, int>();
            var produtosGruposEspSku = new Dictionary<Guid, int>();
            var produtosGruposVl = new Dictionary<Guid, decimal>();
            var produtosSubGruposVl = new Dictionary<Guid, decimal>();
            var produtosGruposEspVl = new Dictionary<Guid, decimal>();            
            // qntMaxLote ends up as the lot count written to QNTKIT and compared with stock. It
            // starts at 1, so a kit whose type matches no branch is checked and stamped as a
            // single lot.
            decimal qntMaxLote = 1;
            decimal qnt = 0;
            decimal vlrTot = 0;
            decimal beneficio = 0;

            SQLiteAsyncConnection conn = Database.GetAsyncConnection();

            var kit = conn.FindAsync<KITPROM>(IDKITPROM).Result;

            if (kit == null)
            {
                sRet = AppResources.PedKitNaoEncontrado;
                return false;
            }

            // decimal.MaxValue means no lot has been computed yet. TIPO 1 and 3 use qtmatual to
            // detect the first item with a minimum, and TIPO 0 keeps lote at this value when qnt
            // stays 0.
            decimal qtmatual = decimal.MaxValue;

            decimal lote = decimal.MaxValue;

            var rItm = conn.Table<KITPROMITM>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync().Result;            
            var rItmGrp = conn.Table<KITPROMITMGRP>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync().Result;
            var rItmSubGrp = conn.Table<KITPROMITMSGRP>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync().Result;
            var rItmGrpEsp = conn.Table<KITPROMITMGRPESP>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync().Result;            
            var rCli = conn.Table<KITPROMCLI>().Where(p => p.ID_KITPROM == kit.KITPROM_ID && p.ID_CLIENTE == S.Instance.Cliente.CLIENTE_ID).ToListAsync().Result;
            var rTabPreco = conn.Table<KITPROMTABP>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync().Result;


            decimal vlbenefci = 0;
            decimal qtdbenefic = 0;

            // Only the first history row for this kit and customer is read. Without a row, both
            // the average and the prior quantity stay 0.
            if (rCli.Any())
            {
                var ne = rCli[0];

                vlbenefci = ne.MEDIA;
                qtdbenefic = ne.QUANTIDADE;
            }

            // The amount returned for this kit, order and customer is added to the prior quantity
            // before it is compared with QNTMAXKITCLIENTE here and in the TIPO 4 branch.
            qtdbenefic += S.Instance.Estoque.leEstoqueKitNaoTransmitido(kit.KITPROM_ID, S.Instance.IDPedido, S.Instance.Cliente.CLIENTE_ID);

            // The customer's average must lie inside [VLFATINI, VLFATFIM], both ends included. If
            // both are 0, no range is set and any average passes.
            if ((kit.VLFATINI > 0 || kit.VLFATFIM > 0) && (vlbenefci < kit.VLFATINI || vlbenefci > kit.VLFATFIM))
            {
                sRet += AppResources.KitPromFatNF;
                return false;
            }
            
            // A maximum of 0 means no per-customer limit.
            if (kit.QNTMAXKITCLIENTE > 0 && qtdbenefic > kit.QNTMAXKITCLIENTE)
            {
                sRet += AppResources.KitPromExQntKitCli;
                return false;
            }
            
            var estoqueLocal = S.Instance.Estoque.leEstoqueKit(kit.KITPROM_ID, S.Instance.IDPedido);
            
            // Any stock below 0.00001, including zero and negative values, counts as none when the
            // kit tests stock.
            if (kit.TESTARESTOQUE && estoqueLocal < 0.00001m)
            {
                sRet += AppResources.KitPromSemEstoque;
                return false;
            }

            // A kit with no price-table rows accepts any table. Once it has rows, the order's
            // IDTabPreco must be one of them.
            if (rTabPreco.Any())
            {
                if (!rTabPreco.Any(p => p.ID_TABPRECO == S.Instance.IDTabPreco))
                {
                    sRet += AppResources.KitPromExJaTabConsig;
                    return false;
                }
            }

            // For TIPO 4, the lot size is taken from each product's existing QNTKIT rather than
            // computed. For example, with QNTMAXKITCLIENTE 5, a prior quantity of 3 and QNTKIT 3,
            // the sum 6 exceeds 5 and the kit fails.
            if (kit.TIPO == 4)
            {
                foreach (var produto in produtos)
                {
                    qntMaxLote = produto.QNTKIT;

                    if (produto.ID_KITPROM == kit.KITPROM_ID && kit.TESTARESTOQUE)
                    {
                        if (produto.QNTKIT > estoqueLocal)
                        {
                            sRet += AppResources.NaoHaEstoqueDoProd;
                            return false;
                        }
                    }

                    if (kit.QNTMAXKITCLIENTE > 0)
                    {
                        if ((qntMaxLote + qtdbenefic) > kit.QNTMAXKITCLIENTE)
                        {
                            sRet += AppResources.KitPromExQntKitCli;
                            return false;
                        }
                    }
                }
            }

            // For TIPO 0, each sold line is matched against the rules in a fixed order: product
            // item, special group, subgroup, then group. isreq and isbenef let a line add its
            // quantity and price to the requisite totals once, and its quantity to the benefit
            // once, even when several rules match it.
            if (kit.TIPO == 0)
            {
                foreach (var r in produtos)
                {
                    if (r.ID_PEDPRODOPERACAO == Operacao.Venda)
                    {
                        var isreq = false;
                        var isbenef = false;                        

                        // A product-level match adds to the quantity and value totals of the
                        // line's group, subgroup and special group but to none of the Sku counts.
                        // Only matches at those levels add a line to their Sku count.
                        var itmGrp = rItm.Find(p => p.ID_PRODUTO == r.ID_PRODUTO);

                        if (itmGrp != null)
                        {
                            if (isreq == false && itmGrp.REQUISITO)
                            {
                                isreq = true;

                                qnt += r.QUANTIDADE;
                                vlrTot += r.PRECOVEN;

                                produtosGrupos.AddOrIncrement(r.ID_PRODGRUPO, r.QUANTIDADE);
                                produtosSubGrupos.AddOrIncrement(r.ID_PRODSUBGRUPO, r.QUANTIDADE);
                                produtosGruposEsp.AddOrIncrement(r.ID_PRODGRPESP, r.QUANTIDADE);

                                produtosGruposVl.AddOrIncrement(r.ID_PRODGRUPO, r.PRECOVEN);
                                produtosSubGruposVl.AddOrIncrement(r.ID_PRODSUBGRUPO, r.PRECOVEN);
                                produtosGruposEspVl.AddOrIncrement(r.ID_PRODGRPESP, r.PRECOVEN);
                            }

                            if (isbenef == false && itmGrp.BENEFICIO && itmGrp.ID_PEDPRODOPERACAO == Operacao.Venda)
                            {
                                isbenef = true;

                                beneficio += r.QUANTIDADE;
                            }
                        }



                        // Lookups use the first rule whose id matches the line; any further rules
                        // with the same id are ignored here.
                        var itmGrpesp = rItmGrpEsp.Find(p => p.ID_PRODGRUPOESP == r.ID_PRODGRPESP);

                        if (itmGrpesp != null)
                        {
                            if (isreq == false && itmGrpesp.REQUISITO)
                            {
                                isreq = true;

                                qnt += r.QUANTIDADE;
                                vlrTot += r.PRECOVEN;

                                produtosGruposEsp.AddOrIncrement(r.ID_PRODGRPESP, r.QUANTIDADE);
                                produtosGruposEspSku.AddOrIncrement(r.ID_PRODGRPESP, 1);

                                produtosGruposEspVl.AddOrIncrement(r.ID_PRODGRPESP, r.PRECOVEN);
                            }

                            if (isbenef == false && itmGrpesp.BENEFICIO && itmGrpesp.ID_PEDPRODOPERACAO == Operacao.Venda)
                            {
                                isbenef = true;

                                beneficio += r.QUANTIDADE;
                            }
                        }


                        var itmSubGrp = rItmSubGrp.Find(p => p.ID_PRODSUBGRUPO == r.ID_PRODSUBGRUPO);

                        if (itmSubGrp != null)
                        {
                            if (isreq == false && itmSubGrp.REQUISITO)
                            {
                                isreq = true;

                                qnt += r.QUANTIDADE;
                                vlrTot += r.PRECOVEN;

                                produtosSubGrupos.AddOrIncrement(r.ID_PRODSUBGRUPO, r.QUANTIDADE);
                                produtosSubGruposSku.AddOrIncrement(r.ID_PRODSUBGRUPO, 1);

                                produtosSubGruposVl.AddOrIncrement(r.ID_PRODSUBGRUPO, r.PRECOVEN);
                            }

                            if (isbenef == false && itmSubGrp.BENEFICIO && itmSubGrp.ID_PEDPRODOPERACAO == Operacao.Venda)
                            {
                                isbenef = true;

                                beneficio += r.QUANTIDADE;
                            }
                        }     
                        

                        var itmGrupo = rItmGrp.Find(p => p.ID_PRODGRUPO == r.ID_PRODGRUPO);

                        if (itmGrupo != null)
                        {
                            if (isreq == false && itmGrupo.REQUISITO)
                            {
                                isreq = true;

                                qnt += r.QUANTIDADE;
                                vlrTot += r.PRECOVEN;

                                produtosGrupos.AddOrIncrement(r.ID_PRODGRUPO, r.QUANTIDADE);
                                produtosGruposSku.AddOrIncrement(r.ID_PRODGRUPO, 1);

                                produtosGruposVl.AddOrIncrement(r.ID_PRODGRUPO, r.PRECOVEN);
                            }

                            if (isbenef == false && itmGrupo.BENEFICIO && itmGrupo.ID_PEDPRODOPERACAO == Operacao.Venda)
                            {
                                isbenef = true;

                                beneficio += r.QUANTIDADE;
                            }
                        }
                    } else
                    {
                        beneficio += r.QUANTIDADE;
                    }
                }

                // The totals above only decide the group checks. Product items are checked again
                // by summing the kit's lines directly: requisite minimums over Venda lines,
                // benefit minimums over lines with the item's own operation.
                foreach (var rKitPromItm in rItm)
                {
                    if (rKitPromItm.REQUISITO)
                    {
                        if (rKitPromItm.QNTMIN > 0)
                        {
                            var prodQnt = produtos.Where(p => p.ID_PRODUTO == rKitPromItm.ID_PRODUTO && p.ID_PEDPRODOPERACAO == Operacao.Venda).Sum(p => p.QUANTIDADE);

                            if (prodQnt < rKitPromItm.QNTMIN)
                            {
                                var prd = conn.FindAsync<PRODUTO>(rKitPromItm.ID_PRODUTO).Result?.NOME ?? AppResources.ND;

                                sRet += string.Format(AppResources.KitPromItmPrecisaSerAtendidoPrd, prd);

                                return false;
                            }
                        }                        
                    }

                    if (rKitPromItm.BENEFICIO)
                    {
                        if (rKitPromItm.QNTMINBENEF > 0)
                        {
                            var prodQntBenef = produtos.Where(p => p.ID_PRODUTO == rKitPromItm.ID_PRODUTO && p.ID_PEDPRODOPERACAO == rKitPromItm.ID_PEDPRODOPERACAO).Sum(p => p.QUANTIDADE);

                            if (prodQntBenef < rKitPromItm.QNTMINBENEF)
                            {
                                var prd = conn.FindAsync<PRODUTO>(rKitPromItm.ID_PRODUTO).Result?.NOME ?? AppResources.ND;

                                sRet += string.Format(AppResources.KitPromProdBenefNaoAtendido, prd);

                                return false;
                            }
                        }
                    }
                }

                // A rule with QNTMIN, SKU or PORCENTAGEM at 0 skips that test. A subgroup missing
                // from the totals fails any test that is set.
                foreach (var sgrp in rItmSubGrp)
                {
                    if (sgrp.QNTMIN > 0)
                    {
                        if (!produtosSubGrupos.ContainsKey(sgrp.ID_PRODSUBGRUPO) || produtosSubGrupos[sgrp.ID_PRODSUBGRUPO] < sgrp.QNTMIN)
                        {
                            var prdGrp = conn.FindAsync<PRODSUBGRUPO>(sgrp.ID_PRODSUBGRUPO).Result?.DESCRICAO ?? AppResources.ND;

                            sRet += string.Format(AppResources.KitPromProdSubGrpNaoAtendido, prdGrp);

                            return false;
                        }
                    }                    

                    if (sgrp.SKU > 0)
                    {
                        if (!produtosSubGruposSku.ContainsKey(sgrp.ID_PRODSUBGRUPO) || produtosSubGruposSku[sgrp.ID_PRODSUBGRUPO] < sgrp.SKU)
                        {
                            var prdGrp = conn.FindAsync<PRODSUBGRUPO>(sgrp.ID_PRODSUBGRUPO).Result?.DESCRICAO ?? AppResources.ND;

                            sRet += string.Format(AppResources.KitPromProdSubGrpExigeQntSkuMin, prdGrp);

                            return false;
                        }
                    }

                    // PORCENTAGEM is compared with the subgroup's share of vlrTot as a plain
                    // ratio. For example, 30 out of 120 gives 0.25, which passes only when
                    // PORCENTAGEM is at most 0.25. A vlrTot of 0 fails before the division can
                    // run.
                    if (sgrp.PORCENTAGEM > 0)
                    {
                        if (vlrTot == 0 || !produtosSubGruposVl.ContainsKey(sgrp.ID_PRODSUBGRUPO) || (produtosSubGruposVl[sgrp.ID_PRODSUBGRUPO] / vlrTot) < sgrp.PORCENTAGEM)
                        {
                            var prdGrp = conn.FindAsync<PRODSUBGRUPO>(sgrp.ID_PRODSUBGRUPO).Result?.DESCRICAO ?? AppResources.ND;

                            sRet += string.Format(AppResources.KitPromProdSubGrpExigeQntVlMin, prdGrp);

                            return false;
                        }
                    }
                }

                // Same three tests as for subgroups, applied to group rules and the group totals.
                foreach (var grp in rItmGrp)
                {
                    if (grp.QNTMIN > 0)
                    {
                        if (!produtosGrupos.ContainsKey(grp.ID_PRODGRUPO) || produtosGrupos[grp.ID_PRODGRUPO] < grp.QNTMIN)
                        {
                            var prdGrp = conn.FindAsync<PRODGRUPO>(grp.ID_PRODGRUPO).Result?.DESCRICAO ?? AppResources.ND;

                            sRet += string.Format(AppResources.KitPromProdGrpNaoAtendido, prdGrp);

                            return false;
                        }
                    }                    

                    if (grp.SKU > 0)
                    {
                        if (!produtosGruposSku.ContainsKey(grp.ID_PRODGRUPO) || produtosGruposSku[grp.ID_PRODGRUPO] < grp.SKU)
                        {
                            var prdGrp = conn.FindAsync<PRODGRUPO>(grp.ID_PRODGRUPO).Result?.DESCRICAO ?? AppResources.ND;

                            sRet += string.Format(AppResources.KitPromProdGrpExigeQntSkuMin, prdGrp);

                            return false;
                        }
                    }

                    if (grp.PORCENTAGEM > 0)
                    {
                        if (vlrTot == 0 || !produtosGruposVl.ContainsKey(grp.ID_PRODGRUPO) || (produtosGruposVl[grp.ID_PRODGRUPO] / vlrTot) < grp.PORCENTAGEM)
                        {
                            var prdGrp = conn.FindAsync<PRODGRUPO>(grp.ID_PRODGRUPO).Result?.DESCRICAO ?? AppResources.ND;

                            sRet += string.Format(AppResources.KitPromProdGrpExigeQntVlMin, prdGrp);

                            return false;
                        }
                    }
                }

                // Same three tests again, keyed by the special group id.
                foreach (var grpesp in rItmGrpEsp)
                {
                    if (grpesp.QNTMIN > 0)
                    {
                        if (!produtosGruposEsp.ContainsKey(grpesp.ID_PRODGRUPOESP) || produtosGruposEsp[grpesp.ID_PRODGRUPOESP] < grpesp.QNTMIN)
                        {
                            var prdGrp = conn.FindAsync<PRODGRPESP>(grpesp.ID_PRODGRUPOESP).Result?.DESCRICAO ?? AppResources.ND;

                            sRet += string.Format(AppResources.KitPromProdGrpEspNaoAtendido, prdGrp);

                            return false;
                        }
                    } 
                    
                    if (grpesp.SKU > 0)
                    {
                        if (!produtosGruposEspSku.ContainsKey(grpesp.ID_PRODGRUPOESP) || produtosGruposEspSku[grpesp.ID_PRODGRUPOESP] < grpesp.SKU)
                        {
                            var prdGrp = conn.FindAsync<PRODGRPESP>(grpesp.ID_PRODGRUPOESP).Result?.DESCRICAO ?? AppResources.ND;

                            sRet += string.Format(AppResources.KitPromProdGrpEspExigeQntSkuMin, prdGrp);

                            return false;
                        }
                    }

                    if (grpesp.PORCENTAGEM > 0)
                    {
                        if (vlrTot == 0 || !produtosGruposEspVl.ContainsKey(grpesp.ID_PRODGRUPOESP) || (produtosGruposEspVl[grpesp.ID_PRODGRUPOESP] / vlrTot) < grpesp.PORCENTAGEM)
                        {
                            var prdGrp = conn.FindAsync<PRODGRPESP>(grpesp.ID_PRODGRUPOESP).Result?.DESCRICAO ?? AppResources.ND;

                            sRet += string.Format(AppResources.KitPromProdGrpEspExigeQntVlMin, prdGrp);

                            return false;
                        }
                    }
                }

                // qnt and vlrTot hold only requisite lines, so quantity or value that reaches the
                // kit only as benefit does not count toward QTD_MIN or VL_MIN.
                if (qnt < kit.QTD_MIN)
                {
                    sRet += AppResources.KitPromQtdMaisDeduzBenef;
                    return false;                   
                }

                if (vlrTot < kit.VL_MIN)
                {
                    sRet += AppResources.KitPromVLMaisDeduzBenef;
                    return false;                   
                }

                // The lot count is the requisite quantity divided by QTD_MIN, and the division is
                // not rounded. For example, qnt 12 with QTD_MIN 4 gives 3, and qnt 10 gives 2.5.
                // Without a minimum the kit is one lot, and a qnt of 0 leaves lote at
                // decimal.MaxValue.
                if (qnt != 0)
                {
                    if (kit.QTD_MIN > 0)
                    {
                        lote = qnt / kit.QTD_MIN;
                    } else
                    {
                        lote = 1;
                    }
                }

                qntMaxLote = lote;

                // With TipoBeneficioKitProm.VR the benefit total is capped by VL_BENEF as it
                // stands. With QT the cap grows with the lots: VL_BENEF 2 and lote 3 allow up to
                // 6. A VL_BENEF of 0 means no cap.
                if (kit.VL_BENEF > 0)
                {
                    switch (kit.TP_BENEF)
                    {
                        case (int)TipoBeneficioKitProm.VR:
                            if (beneficio > kit.VL_BENEF)
                            {
                                sRet += AppResources.KitPromOvVlBenf;
                                return false;
                            }
                                
                            break;
                        case (int)TipoBeneficioKitProm.QT:
                            if (beneficio > (kit.VL_BENEF * lote))
                            {
                                sRet += AppResources.KitPromOvQtBenf;
                                return false;
                            }
                                
                            break;
                    }
                }
            }

            // For TIPO 1 and 3, each requisite product must be sold, reach its QNTMIN, and give
            // the same ratio of quantity to QNTMIN as every other requisite item that has a
            // minimum. For example, 6 of item A (QNTMIN 2) and 15 of item B (QNTMIN 5) both give 3
            // and pass; 10 of B would give 2 and fail.
            if (kit.TIPO == 1 || kit.TIPO == 3)
            {
                foreach (var rKitPromItm in rItm)
                {
                    if (rKitPromItm.REQUISITO)
                    {
                        var lstProd = produtos.Where(p => p.ID_PRODUTO == rKitPromItm.ID_PRODUTO && p.ID_PEDPRODOPERACAO == Operacao.Venda).ToList();

                        if (!lstProd.Any())
                        {
                            sRet = string.Format(AppResources.KitPromProdNaoAtendeKit, rKitPromItm.ID_PRODUTO, kit.DESCRICAO);
                            return false;
                        }

                        var prodQnt = lstProd.Sum(p => p.QUANTIDADE);

                        if (prodQnt < (rKitPromItm.QNTMIN))
                        {
                            sRet += string.Format(AppResources.KitProdMinVenda, rKitPromItm.QNTMIN, rKitPromItm.ID_PRODUTO, kit.DESCRICAO);
                            return false;
                        }

                        // Items with QNTMIN 0 skip the ratio test but still add their quantity to
                        // qnt.
                        if (rKitPromItm.QNTMIN > 0)
                        {
                            decimal loteAtual = prodQnt / rKitPromItm.QNTMIN;

                            if (qtmatual == decimal.MaxValue)
                            {
                                qtmatual = loteAtual;
                            }
                            else
                            {
                                if ((prodQnt / rKitPromItm.QNTMIN) != qtmatual)
                                {
                                    sRet += string.Format(AppResources.KitItmProdLoteDifDoMin, rKitPromItm.ID_PRODUTO, kit.DESCRICAO);
                                    return false;
                                }
                            }
                        }

                        qnt += prodQnt;
                    }

                    // Benefit quantities are summed over lines whose operation equals the item's
                    // ID_PEDPRODOPERACAO.
                    if (rKitPromItm.BENEFICIO)
                    {
                        beneficio += produtos.Where(p => p.ID_PRODUTO == rKitPromItm.ID_PRODUTO && p.ID_PEDPRODOPERACAO == rKitPromItm.ID_PEDPRODOPERACAO).Sum(p => p.QUANTIDADE);
                    }
                }

                qntMaxLote = qtmatual;

                // TIPO 3 accepts exactly one lot. A ratio of 2, or a kit with no requisite minimum
                // (qtmatual still decimal.MaxValue), fails.
                if (kit.TIPO == 3 && qtmatual != 1)
                {
                    sRet += AppResources.KitCompPorInteiroKit;
                    return false;
                }

                if (qnt < kit.QTD_MIN)
                {
                    sRet += AppResources.KitPromQtdMaisDeduzBenef;
                    return false;
                }

                // Same benefit caps as for TIPO 0, with the QT cap scaled by the common ratio
                // qtmatual.
                if (kit.VL_BENEF > 0)
                {
                    switch (kit.TP_BENEF)
                    {
                        case (int)TipoBeneficioKitProm.VR:
                            if (beneficio > kit.VL_BENEF)
                            {
                                sRet += AppResources.KitPromOvVlBenf;
                                return false;
                            }

                            break;
                        case (int)TipoBeneficioKitProm.QT:
                            if (beneficio > (kit.VL_BENEF * qtmatual))
                            {
                                sRet += AppResources.KitPromOvQtBenf;
                                return false;
                            }

                            break;
                    }
                }
            }


            // Stock is read again and must exceed the lot count by at least 0.00001. For example,
            // with a lot count of 3, a stock of 3 fails and a stock of 4 passes.
            if (kit.TESTARESTOQUE)
            {
                var estq = S.Instance.Estoque.leEstoqueKit(IDKITPROM, S.Instance.IDPedido);

                if ((estq) < (qntMaxLote + 0.00001m))
                {
                    sRet += AppResources.KitPromSemEstoque;
                    return false;
                }
            }

            // On success, every product of the kit gets the same lot count and is flagged as
            // validated. TIPO 4 products keep the QNTKIT they already had.
            if (kit.TIPO != 4)
            {
                foreach (var prod in produtos)
                {
                    prod.QNTKIT = qntMaxLote;
                    prod.KITVALIDADO = true;
                }
            }            


            return true;
        }        

        /// <summary>
        /// Runs no checks. It collects the PEDPRODBCK_ID of each product in the kit and passes each
        /// one to PedidoProduto_ValidadoKit.
        /// </summary>
        public void GravaValidaKitPromocional(Guid IDKITPROM)
        {
            var produtos = S.Instance.PedidoKitsPromocionais.ProdutosDoKit(IDKITPROM).Select(p => p.PEDPRODBCK_ID).ToList();

            foreach (Guid id in produtos)
            {
                S.Instance.Produtos.PedidoProduto_ValidadoKit(id);
            }
        }

        /// <summary>
        /// Builds the list of kits available for the current order. It runs the query returned by
        /// aka.bje.aax() with today's date as both parameters, then drops any kit that a
        /// restriction table or a customer or stock check rules out.
        /// </summary>
        internal async Task<List<KITPROM>> Kits()
        {
            var lst = new List<KITPROM>();

            var conn = Database.GetAsyncConnection();

            var kits = await conn.QueryAsync<KITPROM>(aka.bje.aax(), DateTime.Today, DateTime.Today);

            foreach (var kit in kits)
            {
                // Each restriction table works the same way: a kit with no rows is unrestricted,
                // and a kit with rows is kept only when one row matches the current value.
                var itens = await conn.Table<KITPROMTABP>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync();

                if (itens.Count > 0 && itens.Find(p => p.ID_TABPRECO == S.Instance.IDTabPreco) == null)
                {
                    continue;
                }

                var itens3 = await conn.Table<KITPROMESTLOC>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync();

                if (itens3.Count > 0 && itens3.Find(p => p.ID_ESTOQUELOC == S.Instance.Estoque.EstoqueLocal) == null)
                {
                    continue;
                }

                var itens4 = await conn.Table<KITPROMUF>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync();

                // A UF row with an empty CIDADE admits the whole UF. A row with a CIDADE admits
                // only the customer's matching city.
                if (itens4.Count > 0 && itens4.Find(p => p.ID_UF == S.Instance.Cliente.ID_UF && (string.IsNullOrEmpty(p.CIDADE) || p.CIDADE == S.Instance.Cliente.CIDADE)) == null)
                {
                    continue;
                }

                var itens2 = await conn.Table<KITPROMZONA>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync();

                if (itens2.Count > 0 && itens2.All(p => p.ID_ZONA != S.Instance.Cliente.ID_ZONA))
                {
                    continue;
                }

                var itens5 = await conn.Table<KITPROMRAMOATIV>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync();

                if (itens5.Count > 0 && itens5.All(p => p.ID_RAMOATIV != S.Instance.Cliente.ID_RAMOATIVIDADE))
                {
                    continue;
                }

                var itens6 = await conn.Table<KITPROMHOLDING>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync();

                if (itens6.Count > 0 && itens6.All(p => p.ID_HOLDING != S.Instance.Cliente.ID_HOLDING))
                {
                    continue;
                }

                var itens7 = await conn.Table<KITPROMREQCLI>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).ToListAsync();

                if (itens7.Count > 0 && itens7.All(p => p.ID_CLIENTE != S.Instance.Cliente.CLIENTE_ID))
                {
                    continue;
                }

                // When no history row exists the average is 0, so a kit with VLFATINI above 0 is
                // dropped. The per-customer maximum is checked only inside this branch.
                if (kit.VLFATINI > 0 || kit.VLFATFIM > 0)
                {
                    var cv = await conn.Table<KITPROMCLI>().Where(p => p.ID_KITPROM == kit.KITPROM_ID && p.ID_CLIENTE == S.Instance.Cliente.CLIENTE_ID).FirstOrDefaultAsync();

                    decimal vlbenefci = cv?.MEDIA ?? 0;
                    decimal qtdbenefic = cv?.QUANTIDADE ?? 0;

                    if (vlbenefci < kit.VLFATINI || vlbenefci > kit.VLFATFIM)
                    {
                        continue;
                    }

                    // Adds the scalar from the aka.bje.aaY() query, run with the customer id and
                    // kit id, to the prior quantity before comparing it with the maximum.
                    qtdbenefic += await conn.ExecuteScalarAsync<decimal>(aka.bje.aaY(), S.Instance.Cliente.CLIENTE_ID, kit.KITPROM_ID);

                    if (kit.QNTMAXKITCLIENTE > 0 && (qtdbenefic) > kit.QNTMAXKITCLIENTE)
                    {
                        continue;
                    }
                }

                if (kit.TESTARESTOQUE)
                {
                    // Available stock is the kit's ESTOQUE minus the scalar from aka.bje.aay() for
                    // this order and kit, with null read as 0. For example, ESTOQUE 10 minus 4
                    // leaves 6 and the kit is kept. A missing row or zero stock skips the
                    // subtraction and drops the kit.
                    var ne = await conn.Table<KITPROMEST>().Where(p => p.ID_KITPROM == kit.KITPROM_ID).FirstOrDefaultAsync();

                    decimal estoqueKit = ne?.ESTOQUE ?? 0;

                    if (estoqueKit > 0)
                    {
                        estoqueKit -= await conn.ExecuteScalarAsync<decimal?>(aka.bje.aay(), S.Instance.IDPedido, kit.KITPROM_ID) ?? 0;
                    }

                    if (estoqueKit <= 0)
                    {
                        continue;
                    }
                }
                
                lst.Add(kit);
            }

            return lst;
        }

        /// <summary>
        /// Guid.Empty is rejected because it marks products outside any kit, so passing it would
        /// remove all of those.
        /// </summary>
        public void RemoveKit(Guid KitPromID)
        {
            if (KitPromID == Guid.Empty)
            {
                return;
            }

            // ToList takes a snapshot first, so Remove does not change the sequence being
            // enumerated.
            foreach (var produto in S.Instance.Produtos.Where(p => p.ID_KITPROM == KitPromID).ToList())
            {
                S.Instance.Produtos.Remove(produto);
            }
        }
    }
}
