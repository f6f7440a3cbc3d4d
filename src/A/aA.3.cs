using commerce;
using commerce.Controls;
using commerce.DB;
using commerce.Models;
using commerce.Resources;
using commerce.Util;
using commerce.ViewModels;
using commerce.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Plugin.Geolocator.Abstractions;
using Plugin.TextToSpeech;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using a;
using System.Net.Http.Headers;
using commerce.Infrastructure.SQLite;
using commerce.ViewModels.Services;
using Nextdata.Extensions;
using System.Linq.Expressions;
using commerce.Terminal;

namespace a
{
    internal partial class aA : commerce.ViewModels.Base
    {
        /// <summary>
        /// Validates the current product and, when validation allows it, adds it to the order. The
        /// method re-enters itself after the rep confirms a prompt, with pF moved to a later step
        /// so the same check is not raised again. Each re-entry runs the full validation from the
        /// top, so every confirmed prompt costs one more validation call.
        /// </summary>
        public async void z()
        {
            if (Produto != null)
            {
                Guid gIDASSINATURA = Guid.Empty;

                // Flex control comes from the promotion kit header. When the header does not
                // control flex, the kit item for this product may still turn it on. Outside a kit,
                // PC keeps whatever value it already had.
                if (KITPROM != null)
                {
                    PC = KITPROM.CONTROLAFLEX;
                    if (!PC)
                    {
                        // Looks up the kit item by kit and product. If no row exists, PC stays
                        // false, as the header set it.
                        var kitprit = await commerce.Util.Database.GetAsyncConnection(false).FindAsync<KITPROMITM>(x => x.ID_KITPROM == KITPROM.KITPROM_ID && x.ID_PRODUTO == Produto.PRODUTO_ID);
                        if (kitprit != null) PC = kitprit.CONTROLAFLEX;
                    }
                }

                string Mensagem = string.Empty;
                int ret = 0;
                object Flex = 0;
                object FlexT = 0;

                // The first validation always passes Guid.Empty as the subscription id, so it
                // checks the product without any group subscription.
                var gResValidaProd = global::A.S.Instance.g().A(Produto, (int)pF, QUANTIDADE, PRECOUNIT, PRECOVEN, Guid.Empty, PRECOUNIT - Produto.PrecoTab, DESC1, DESC2, DESC3, DESC4, DESC5, DESC6, DESC7, DESC8, DESC9, DESC10, OPERACAO, 0, 0, string.Empty, 0, string.Empty, PRECOUNITST, PRECOVENST, KITPROM, Guid.Empty);

                // Only the first result row is read. Retorno selects the branch below. ParamRet1
                // and ParamRet2 carry branch-specific values, such as a limit, a minimum value or
                // an entity id.
                ret = (int)gResValidaProd.FirstOrDefault().Retorno;
                Flex = gResValidaProd.FirstOrDefault().ParamRet1;
                FlexT = gResValidaProd.FirstOrDefault().ParamRet2;

                // A net-value-by-quantity failure gets a second chance. If the product group has a
                // subscription, validation runs again with that subscription id, and its result
                // replaces the first one.
                if (ret == (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.VALORNETOQTD)
                {
                    gIDASSINATURA = global::A.S.Instance.d().A(Produto.ID_PRODGRUPO);
                    if (gIDASSINATURA != Guid.Empty)
                    {
                        gResValidaProd = global::A.S.Instance.g().A(Produto, (int)pF, QUANTIDADE, PRECOUNIT, PRECOVEN, Guid.Empty, PRECOUNIT - Produto.PrecoTab, DESC1, DESC2, DESC3, DESC4, DESC5, DESC6, DESC7, DESC8, DESC9, DESC10, OPERACAO, 0, 0, string.Empty, 0, string.Empty, PRECOUNITST, PRECOVENST, KITPROM, gIDASSINATURA);

                        ret = (int)gResValidaProd.FirstOrDefault().Retorno;
                        Flex = gResValidaProd.FirstOrDefault().ParamRet1;
                        FlexT = gResValidaProd.FirstOrDefault().ParamRet2;
                    }
                }

                // Every case except NRLOTEOBG and NRNOTAOBG returns before the add step. Those two
                // use break, so after their alert the method falls through and adds the product
                // anyway. A result with no matching case, including success, also falls through to
                // the add.
                switch (ret)
                {
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ERROR:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS0, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.EXCECAO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS1, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.EXISTENTE:
                        if (await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS16, AppResources.sim, AppResources.nao))
                        {
                            // When an existing item is confirmed, validation restarts at the step
                            // that allows items with zero quantity.
                            pF = commerce.Models.Pedidos.PassoValidaProduto.INCLUSAODEITENSCOMQUANTIDADEZERO;
                            // The call is not awaited, so this invocation returns while the
                            // re-validation runs on its own.
                            z();
                        }
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.QTDZERO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS2, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.TABELAZERO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS3, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVEL:
                        // The F() flag chooses between a message that shows the current stock in
                        // the product's unit and a generic message.
                        if (F())
                        {
                            await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS39, global::A.S.Instance.D().leEstoqueStr(Produto.PRODUTO_ID), Produto.UNIDADEMEDIDA), AppResources.Ok);
                        }
                        else
                        {
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS4, AppResources.Ok);
                        }

                        // When O() holds, the price and discount entry is reset so the rep does
                        // not keep a price set for stock that is unavailable. The change
                        // notifications refresh the bound fields.
                        if (O())
                        {
                            PW = decimal.Zero;
                            Pw = decimal.Zero;
                            Array.Clear(Z(), 0, Z().Length);
                            A(nameof(PRECOUNIT));
                            A(nameof(DESCONTO));
                        }
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.PRENCONFESTOQUE:
                        if (F())
                        {
                            if (await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS40, global::A.S.Instance.D().leEstoqueStr(Produto.PRODUTO_ID), Produto.UNIDADEMEDIDA), AppResources.sim, AppResources.nao))
                            {
                                // After confirmation, validation restarts at the stock-checking
                                // step instead of returning to this prompt.
                                pF = commerce.Models.Pedidos.PassoValidaProduto.CONFEREESTOQUE;
                                z();
                            }
                        }
                        else
                            if (await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS5, AppResources.sim, AppResources.nao))
                            {
                                pF = commerce.Models.Pedidos.PassoValidaProduto.CONFEREESTOQUE;
                                z();
                            }
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVELEMB:
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS6, commerce.Util.Util.EstoqueToString(Produto.EMBALAGEM), Produto.UNIDADEMEDIDA), AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.PRENCONF:
                        if (await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS7, AppResources.sim, AppResources.nao))
                        {
                            // After confirmation, validation restarts at the zero-final-value
                            // step.
                            pF = commerce.Models.Pedidos.PassoValidaProduto.VALORFINALZERO;
                            z();
                        }
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ACIMALIMITEDESC:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS8, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.PERCENTUAL:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS9, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.COEFICIENTE:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS10, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVELLIMITE:
                        // Flex carries the limit quantity as a decimal boxed in an object. The
                        // cast throws if the validator stored a different type for this result.
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS32, commerce.Util.Util.EstoqueToString((decimal)Flex)), AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVELEMBLIMITE:
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS33, ((decimal)Flex).ToString(Conexoes.getCulture())), AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVELLIMITE2:
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS11, commerce.Util.Util.EstoqueToString((decimal)Flex)), AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVELEMBLIMITE2:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS12, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.GRUPFLEXOBRIG:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS43, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.GRUPREPOBRIG:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS44, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.NOVOFLEX:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS13, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ABAIXOMINIMO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS14, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ACIMAMAXIMO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS15, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.MULTIPLO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS34, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.VALORMINIMO:
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS35, ((decimal)Flex).ToString(Conexoes.getCulture())), AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.VALORNETO:
                        if (E())
                        {
                            string msgValMinNet = AppResources.RES_STLPEDIDOS17;
                            // Flex holds the minimum value, which is formatted with the culture
                            // from Conexoes so the decimal separator matches the user's settings.
                            string msgValorMinimoComImpostos = string.Format(msgValMinNet, ((decimal)Flex).ToString(Conexoes.getCulture()));
                            await B().DisplayAlert(AppResources.Atencao, msgValorMinimoComImpostos, AppResources.Ok);
                        }
                        else
                        {
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS18
                                , AppResources.Ok);
                        }
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.VALORNETOQTD:
                        if (E())
                        {
                            // Both Flex and FlexT are checked to pick a message. Only Flex is
                            // placed into the three slots of the combined message, so FlexT is
                            // never shown when both are positive.
                            if ((decimal)Flex > 0 && (decimal)FlexT > 0)
                            {
                                Mensagem = string.Format(AppResources.RES_STLPEDIDOS19, ((decimal)Flex).ToString(Conexoes.getCulture()), ((decimal)Flex).ToString(Conexoes.getCulture()), ((decimal)Flex).ToString(Conexoes.getCulture()));
                            }
                            else if ((decimal)Flex > 0)
                            {
                                Mensagem = string.Format(AppResources.RES_STLPEDIDOS20, ((decimal)Flex).ToString(Conexoes.getCulture()));
                            }
                            else
                            {
                                Mensagem = string.Format(AppResources.RES_STLPEDIDOS21, ((decimal)FlexT).ToString(Conexoes.getCulture()));
                            }
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        }
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS22
                                , AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.VALORNETOQTDZERO:
                        // After confirmation, the existing line for this product, operation, kit
                        // and location is removed. Validation then restarts from the inclusion
                        // test, so the new values are added in place of the old line.
                        if (await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS24, AppResources.sim, AppResources.nao))
                        {
                            Guid _IDASSINATURA = Guid.Empty;
                            // The kit promotion id doubles as the subscription key for the
                            // removal. With no kit, Guid.Empty is passed.
                            if (ID_KITPROMO != Guid.Empty)
                                _IDASSINATURA = ID_KITPROMO;

                            global::A.S.Instance.g().Remove(Produto.PRODUTO_ID, OPERACAO, _IDASSINATURA, global::A.S.Instance.D().A());
                            pF = commerce.Models.Pedidos.PassoValidaProduto.TESTAINCLUSAO;
                            z();
                        }
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.SUBSTITUIDUPLICA:
                        // Substituir removes the existing line and validates again. Duplicar
                        // returns without adding, the same as dismissing the prompt.
                        if (await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS23, AppResources.Substituir, AppResources.Duplicar))
                        {
                            Guid _IDASSINATURA = Guid.Empty;
                            if (ID_KITPROMO != Guid.Empty)
                                _IDASSINATURA = ID_KITPROMO;

                            global::A.S.Instance.g().Remove(Produto.PRODUTO_ID, OPERACAO, _IDASSINATURA, global::A.S.Instance.D().A());
                            pF = commerce.Models.Pedidos.PassoValidaProduto.TESTAINCLUSAO;
                            z();
                        }
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.CFP:
                        // A configured text, when not empty, overrides the built-in resource
                        // message. The same pattern repeats for the group-rule cases below.
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS26, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.GRUPMARCAOBRIG:
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS36, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.AGRUPFAMILIAOBRIG:
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS27, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.QTDGZLIMIT:
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS28, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.GRUPPROFOBRIG:
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS37, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.DTENTGZLIMIT:
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS29, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.KITQUANTIDADE:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS30, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.NRLOTEOBG:
                        // Here Flex holds a Guid, not a decimal. When no REPRES row is found, an
                        // empty description goes into both placeholders.
                        string descRepres = (await commerce.Util.Database.GetAsyncConnection(false).FindAsync<REPRES>((Guid)Flex))?.DESCRICAO ?? string.Empty;
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.PedFabNaoPodeConjunto, descRepres, descRepres), AppResources.Ok);
                        break;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.NRNOTAOBG:
                        string descGrupo = (await commerce.Util.Database.GetAsyncConnection(false).FindAsync<PRODGRUPO>((Guid)Flex))?.DESCRICAO ?? string.Empty;
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.PedFabNaoPodeConjunto, descGrupo, descGrupo), AppResources.Ok);
                        break;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.SERIEFLEX:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS30, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.GRUPLOCALOBRIG:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS38, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.PRGZOBG:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS41, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.CUUMVENDELIMIT:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS42, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.CUUMBONELIMIT:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS31, AppResources.Ok);
                        return;
                }

                string _msgunidade;

                // The subscription is read again for the add step, because gIDASSINATURA is only
                // set above when the first validation returned VALORNETOQTD.
                gIDASSINATURA = global::A.S.Instance.d().A(Produto.ID_PRODGRUPO);

                var IDLOCAL = Guid.Empty;
                // The product's own stock location is used first. Otherwise the location comes
                // from D().A(), the same value the removal calls use.
                if (Produto.EstoqueLoc != null)
                    IDLOCAL = Produto.EstoqueLoc.ESTOQUELOC_ID;
                else
                    IDLOCAL = global::A.S.Instance.D().A();

                // If the add fails, _msgunidade holds the text shown to the rep and nothing below
                // runs. That means no colouring, no field reset and no step reset.
                if (!global::A.S.Instance.g().AdicionaProduto(Produto.PRODUTO_ID, global::A.S.Instance.IDTabPreco,
                    QUANTIDADE, Produto.PrecoTab, PRECOUNIT, PRECOVEN,
                    Produto.Grade != null ? Produto.Grade.ID_GRADE : Guid.Empty,
                    PRECOUNIT - Produto.PrecoTab, DESC1, DESC2, DESC3, DESC4, DESC5, DESC6, DESC7, DESC8, DESC9, DESC10,
                    OPERACAO, 0, 0, "", 0, OBS, Produto.PrecoFlex, Produto.ID_REPRES, Produto.ID_PRODGRPESP, Produto.ID_PRODSUBGRP,
                    PRECOUNITST, PRECOVENST, Produto.PrecoComis, Produto.PrecoDescAut, Produto.PrecoFator, ID_KITPROMO, Produto.ID_PRODGRUPO,
                    Produto.ControlaFlex, gIDASSINATURA, Produto.ControlaFlexTroca, Produto.ControlaFlexBonificacao, Produto.ControlaFlexComodato, Produto.ControlaFlexBrinde,
                    Guid.Empty, Z(), 0, false, Produto.ID_PRODORIGEM, IDLOCAL, Produto.ID_MARCA, Produto.PrecoTabOriginal, Produto.PrecoFlex, Produto.DescontosPorCliente,
                    Produto.LiberaKitFechado, Produto.PrecoCusto, Produto.PrecoReposicao, out _msgunidade))
                {
                    await B().DisplayAlert(AppResources.Atencao, _msgunidade, AppResources.Ok);
                    return;
                }

                // Sales rows are gray. The other operations use colours stored as integers and
                // cast to uint, so an ARGB value with the top bit set survives as a negative int.
                // Other operations leave the colour unchanged.
                if (OPERACAO == commerce.Models.Pedidos.Operacao.Venda) Produto.BackgroundColor = Color.Gray;
                if (OPERACAO == commerce.Models.Pedidos.Operacao.Troca) Produto.BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt(Dictionary.RPC_F_COR_TROCA));
                if (OPERACAO == commerce.Models.Pedidos.Operacao.Bonificacao) Produto.BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt(Dictionary.RPC_F_COR_BONIFICACAO));
                if (OPERACAO == commerce.Models.Pedidos.Operacao.Comodato) Produto.BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt(Dictionary.RPC_F_COR_COMODATO));
                if (OPERACAO == commerce.Models.Pedidos.Operacao.Brinde) Produto.BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt(Dictionary.RPC_F_COR_BRINDE));

                ProdutoLst PQ;
                // The visible list row is matched by either the alternate code or the normal key,
                // depending on the grouping setting. The matched row takes the new colour so the
                // list reflects the added item.
                if (Produtos.a().AgruparPorCodigoAlt)
                    PQ = ((IEnumerable<ProdutoLst>)Produtos.ItemsSource).FirstOrDefault(A);
                else
                    PQ = ((IEnumerable<ProdutoLst>)Produtos.ItemsSource).FirstOrDefault(a);

                if (PQ != null) PQ.COR = Produto.BackgroundColor;

                f();
                G();

                // Discounts are kept for the next item only when g() holds. Otherwise all ten
                // discount fields are zeroed.
                if (!g())
                {
                    DESCONTO = DESC2 = DESC3 = DESC4 = DESC5 = DESC6 = DESC7 = DESC8 = DESC9 = DESC10 = 0;
                }

                // The search filter is cleared only when h() holds and Pf is off.
                if (h() && !Pf)
                    Filter = string.Empty;

                // After a successful add, the next product starts at the first validation step
                // with price, discount array and notes cleared. If this step is skipped, the next
                // product would inherit a later pF and bypass checks.
                pF = commerce.Models.Pedidos.PassoValidaProduto.INICIO;
                PW = decimal.Zero;
                Array.Clear(Z(), 0, Z().Length);
                OBS = string.Empty;

                T();
                R();

                // Character 14 of the Pc flag string decides whether the running order subtotal is
                // copied to LTOTALPED. Pc must be at least 14 characters long.
                if (Pc[13] == '1')
                    LTOTALPED = global::A.S.Instance.Totais.Subtotal;

                // Products that need authorization show a notice after being added. In that case
                // the Pf follow-up call is skipped.
                if (Produto.ExigeAutorizacao)
                {
                    await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS31, AppResources.Ok);
                }
                else if (Pf)
                {
                    a(true);
                }

                // A generation-1 collection is forced every time the item count reaches a multiple
                // of 20, for example at items 20, 40 and 60.
                if (global::A.S.Instance.g().Count % 20 == 0)
                    GC.Collect(1);
            }
        }
    }
}
