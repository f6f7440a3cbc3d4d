/*
 * Checks a sales order against a fixed sequence of business rules before it is accepted, reading
 * order and client state from S.Instance and lookup tables from the local SQLite database.
 * ValidaPedido runs the checks in order and stops at the first failure, either setting Mensagem or
 * showing a dialog through IMessageServices. Some checks only warn and let the user answer yes to
 * continue. ValidaDataEntrega turns the delivery date into a numeric code that ValidaPedido maps
 * to an alert, and it keeps the holiday list in a field between calls.
 */
using A;
using commerce;
using commerce.DB;
using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using commerce.Resources;
using commerce.Util;
using commerce.ViewModels;
using commerce.ViewModels.Services;
using Nextdata.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using commerce.Terminal;

namespace A
{
    internal class ValidacaoPedido : commerce.Models.Base
    {
        /// <summary>
        /// Backing field for Mensagem, written only inside this class: reset at the start of
        /// ValidaPedido and set by the subpedido discount check and the empty-order check.
        /// </summary>
        private string mensagem;
        /// <summary>
        /// Holiday cache, null until the first ValidaDataEntrega call with holiday blocking on; it
        /// then holds holidays dated today or later and is not reloaded for the life of this
        /// instance.
        /// </summary>
        private List<FERIADO> feriados;

        /// <summary>
        /// Returns 0 in every case after setting sRet; reading OptPedido_UsarCotasMetas does not
        /// change the result.
        /// </summary>
        public int ValidaMetas(out string sRet)
        {
            sRet = aka.bje.G();
            _ = S.Instance.C().OptPedido_UsarCotasMetas;
            return 0;
        }

        internal string Mensagem
        {
            get { return this.mensagem; }
            private set { this.mensagem = value; }
        }

        /// <summary>
        /// Returns true only when every enabled rule passes or the user confirms each warning; the
        /// first failed rule or refused confirmation returns false at once, so later checks and
        /// their dialogs never run.
        /// </summary>
        async internal Task<bool> ValidaPedido()
        {
            SQLiteConnectionWithLock sqLiteConnectionWithLock;
            // Reset so text from an earlier run cannot be read after this one; failures reported
            // through a dialog leave Mensagem at this value.
            Mensagem = aka.bje.G();

            var messageServices = DependencyService.Get<IMessageServices>();
            var opcoesDeEntrega = S.Instance.OpcoesDeEntrega;
            var opcoesDeFaturamento = S.Instance.OpcoesDeFaturamento;
            // Minimum installment value, taken from the representatives on the order or from the
            // configured default further down.
            Decimal val2 = 0;

            sqLiteConnectionWithLock = Database.GetConnection(false);
            if (S.Instance.C().OptEntrega_ConfirmaData)
            {
                Boolean result = await messageServices.DisplayAlert(AppResources.Atencao, String.Format(AppResources.ConfirmaDataEntrega, opcoesDeEntrega.Data), AppResources.sim, AppResources.nao);
                if (!result)
                    return false;
            }

            // The first subpedido that breaks its discount rules stops the loop; its number and
            // the reason from msgBloq go into Mensagem, under a title that depends on
            // S.Instance.Orcamento.
            foreach (var subpedido in S.Instance.H())
                if (!subpedido.ValidaRegrasDeDescontoDoSubpedido(out string msgBloq))
                {
                    String tituloBloq = !S.Instance.Orcamento ? AppResources.Pedido : TerminalParams.Instance.getString(aka.bje.Kh());
                    Mensagem = tituloBloq + aka.bje.gz() + subpedido.SUBPEDIDO + aka.bje.aGK() + msgBloq;
                    return false;
                }

            // A null Condicao counts as not ignoring the credit limit, so the check runs.
            if ((S.Instance.C().OptFinanceiro_AltLimCred || S.Instance.C().OptFinanceiro_BloqLimCred) && !(opcoesDeFaturamento.Condicao?.IGNORA_LIMCRED ?? false))
            {
                // Only titles in these statuses with a positive VALOR count against the client's
                // limit.
                var situacoes = new Guid[] { TituloStatus.Aberto, TituloStatus.QuitadoParcialmente, TituloStatus.AguardandoCompensacao };
                List<TITULO> tituloList;

                var conexaoTitulos = Database.GetConnection(false);
                using (conexaoTitulos.Lock(aka.bje.aBN()))
                    tituloList = conexaoTitulos.Table<TITULO>().Where(a => a.ID_CLIENTE == S.Instance.Cliente.CLIENTE_ID && situacoes.Contains(a.ID_TITULOSTATUS) && a.VALOR > 0).ToList();

                var totalTitulos = tituloList.Sum(a => a.VALOR);
                var valorVencido = tituloList.Where(a => a.VENCIMENTO < DateTime.Today).Sum(a => a.VALOR);

                // Available credit is LIMCRED minus the open titles; with LIMCRED 10000, titles
                // totalling 7000 and an order of 3500, 3000 is below 3500, so this branch runs.
                if (S.Instance.Cliente.LIMCRED - totalTitulos < S.Instance.Totais.TotalFinal)
                {
                    // When both options are on, AltLimCred wins: the user may confirm and
                    // continue; otherwise the order is blocked with an OK-only alert.
                    if (S.Instance.C().OptFinanceiro_AltLimCred)
                    {
                        var message = String.Format(AppResources.ValorPedExLimCredProAlt.ToString(), S.Instance.Totais.TotalFinal, (S.Instance.Cliente.LIMCRED - totalTitulos));
                        var result = await messageServices.DisplayAlert(AppResources.Atencao, message, AppResources.sim, AppResources.nao);
                        if (!result)
                            return false;
                    }
                    else
                    {
                        var message = String.Format(AppResources.ValorPedExLimCredPro.ToString(), S.Instance.Totais.TotalFinal, (S.Instance.Cliente.LIMCRED - totalTitulos));
                        await messageServices.DisplayAlert(AppResources.Atencao, message, AppResources.Ok);
                        return false;
                    }
                }
            }

            if (S.Instance.C().OptPedido_ConfItmPedDup)
            {
                List<Guid> prods;

                // The query takes the client ID as its only parameter and yields product IDs in
                // single-field tuples, flattened here to a list of Guid.
                using (sqLiteConnectionWithLock.Lock(aka.bje.aBN()))
                    prods = sqLiteConnectionWithLock.Query<commerce.Infrastructure.Tuple<Guid>>(aka.bje.aHW(), new object[] { S.Instance.Cliente.CLIENTE_ID }).ToList().Select(a => a.Item1).ToList();

                // Each item whose product is in that list is shown as its CODIGO and NOME joined
                // by a separator; the user may still choose to continue.
                var prodInclusos = S.Instance.g().Where(a => prods.Contains(a.ID_PRODUTO)).ToList().Select(a => a.CODIGO + aka.bje.qm() + a.NOME).ToList();
                if (prodInclusos.Count > 0)
                {
                    var result = await messageServices.DisplayAlert(AppResources.Atencao, string.Format(AppResources.ProdJaInclusoHist, string.Join(aka.bje.Jl(), prodInclusos)), AppResources.sim, AppResources.nao);
                    if (!result)
                        return false;
                }
            }

            // The empty-order check comes after the history prompt, so with no items that prompt
            // finds nothing and this returns with Mensagem set.
            if (S.Instance.g().Count == 0)
            {
                Mensagem = AppResources.VoceDeveAddItem;
                return false;
            }

            // Any kit that fails the check blocks the order, showing the reason from msgBloqDesc.
            if (!S.Instance.e().TodosKits(out string msgBloqDesc))
            {
                await messageServices.DisplayAlert(AppResources.Atencao, msgBloqDesc, AppResources.Ok);
                return false;
            }

            if (S.Instance.C().OptPedido_AltGrpEspLanc)
            {
                var QntGrpEsp = S.Instance.b().QuantidadePorGruposEspeciais();
                List<PRODGRPESP> prodGrpEspList;
                var conexaoGrpEsp = Database.GetConnection(false);
                using (conexaoGrpEsp.Lock(aka.bje.aBN()))
                    prodGrpEspList = conexaoGrpEsp.Table<PRODGRPESP>().Where(a => a.LANCAMENTO != 0).ToList();
                // Keeps the PRODGRPESP rows with LANCAMENTO set whose ID is not a key of
                // QntGrpEsp, i.e. groups with no quantity on the order.
                var lancamentoList = prodGrpEspList.Where(a => !QntGrpEsp.Keys.Contains(a.PRODGRPESP_ID)).ToList();

                // Asks only when such groups exist and none of them appears on the order.
                if (prodGrpEspList.Count > 0 && prodGrpEspList.Count == lancamentoList.Count)
                {
                    var result = await messageServices.DisplayAlert(AppResources.Atencao, AppResources.NenhumLancAdd, AppResources.sim, AppResources.nao);
                    if (!result)
                        return false;
                }
            }

            if (S.Instance.C().OptPedido_ProdFoco)
            {
                List<PRODFOCO> prodFocoList;
                using (sqLiteConnectionWithLock.Lock(aka.bje.aBN()))
                    prodFocoList = sqLiteConnectionWithLock.Table<PRODFOCO>().ToList();

                // Only sale items count; ToDictionary needs each of them to have a distinct
                // ID_PRODUTO, and a repeated product throws.
                var QntGrpProd = S.Instance.g().Where(a => a.ID_PEDPRODOPERACAO == Operacao.Venda).ToDictionary(a => a.ID_PRODUTO, a => a.QUANTIDADE);

                var produtoFocoNaoUsados = prodFocoList.Where(a => !QntGrpProd.ContainsKey(a.ID_PRODUTO)).Select(a => a.ID_PRODUTO).ToList();
                // A focus product with QNTMIN 10 and 6 units on the order lands here; one with no
                // sale item lands in the not-used list instead.
                var produtoFocoPoucoUsados = prodFocoList.Where(a => QntGrpProd.ContainsKey(a.ID_PRODUTO) && a.QNTMIN > QntGrpProd[a.ID_PRODUTO]).Select(a => a.ID_PRODUTO).ToList();

                if (produtoFocoNaoUsados.Count > 0)
                {
                    string mensagemNaoUsados;
                    using (sqLiteConnectionWithLock.Lock(aka.bje.aBN()))
                    {
                        // Product rows are looked up by ID to show CODIGO and NOME; the missing
                        // and short lists each get their own confirmation.
                        var prodFocoNaoUsadosList = sqLiteConnectionWithLock.Table<PRODUTO>().Where(a => produtoFocoNaoUsados.Contains(a.PRODUTO_ID)).ToList().Select(a => String.Format(aka.bje.CM(), a.CODIGO, a.NOME)).ToList();
                        mensagemNaoUsados = String.Format(AppResources.PedProdFocoNaoInclu, String.Join(aka.bje.aHw(), prodFocoNaoUsadosList));
                    }
                    var result = await messageServices.DisplayAlert(AppResources.Atencao, mensagemNaoUsados, AppResources.sim, AppResources.nao);
                    if (!result)
                        return false;
                }

                if (produtoFocoPoucoUsados.Count > 0)
                {
                    string mensagemPoucoUsados;
                    using (sqLiteConnectionWithLock.Lock(aka.bje.aBN()))
                    {
                        var prodFocoPoucoUsadosList = sqLiteConnectionWithLock.Table<PRODUTO>().Where(a => produtoFocoPoucoUsados.Contains(a.PRODUTO_ID)).ToList().Select(a => String.Format(aka.bje.CM(), a.CODIGO, a.NOME)).ToList();
                        mensagemPoucoUsados = String.Format(AppResources.PedProdFocoPoucoInclu, String.Join(aka.bje.aHw(), prodFocoPoucoUsadosList));
                    }
                    var result = await messageServices.DisplayAlert(AppResources.Atencao, mensagemPoucoUsados, AppResources.sim, AppResources.nao);
                    if (!result)
                        return false;
                }
            }

            // A null result skips the representative lookup, leaving val2 at 0.
            var qntRepres = S.Instance.b().QuantidadePorRepres();
            if (qntRepres != null)
            {
                using (sqLiteConnectionWithLock.Lock(aka.bje.aBN()))
                {
                    // When several representatives apply, the largest PARCELA_MINIMA is used.
                    List<REPRES> repres = sqLiteConnectionWithLock.Table<REPRES>().ToList().Where(a => qntRepres.ContainsKey(a.REPRES_ID)).ToList();
                    if (repres.Any())
                        val2 = repres.Max(a => a.PARCELA_MINIMA);
                }
            }

            // Zero, negative or sub-cent values fall back to OptFinanceiro_ParcelaMinima.
            if (val2 < 0.01M)
                val2 = S.Instance.C().OptFinanceiro_ParcelaMinima;

            // Installment minimums are enforced only when no operation is set or the operation is
            // a sale.
            if (S.Instance.PedProdOperacaoID.In(new[] { Guid.Empty, Operacao.Venda }))
            {
                if (S.Instance.C().OptFinanceiro_GeraParcelas)
                {
                    // Each installment must be at least val2 plus 0.00009; with val2 50, an
                    // installment of 50.00 is rejected and 50.01 passes.
                    foreach (var f in S.Instance.f())
                        if (f.Valor < val2 + 0.00009M)
                        {
                            await messageServices.DisplayAlert(AppResources.Atencao, String.Format(AppResources.PedValorDaParcInf, val2), AppResources.Ok);
                            return false;
                        }
                }
                else
                {
                    // A missing condition or an NPARC of 0 means one installment, which also keeps
                    // the division below from being by zero.
                    var num = S.Instance.OpcoesDeFaturamento.Condicao?.NPARC ?? 1;
                    if (num == 0)
                        num = 1;

                    if (val2 > 0)
                    {
                        // Uses the smallest subpedido total: 100.00 over 3 installments gives
                        // 33.333, truncated to 33.33, which fails against a minimum of 50.
                        if ((S.Instance.H().Min(a => a.Negociacao().TotalFinal) / num).TruncateDigits(2) < val2)
                        {
                            await messageServices.DisplayAlert(AppResources.Atencao, String.Format(AppResources.PedValorDaParcInf, val2), AppResources.Ok);
                            return false;
                        }
                    }
                    else if ((S.Instance.H().Min(a => a.Negociacao().TotalFinal).TruncateDigits(2) / num) < 0)
                    {
                        // Without a minimum, only a negative per-installment value is rejected.
                        await messageServices.DisplayAlert(AppResources.Atencao, String.Format(AppResources.PedValorDaParcInf, val2), AppResources.Ok);
                        return false;
                    }
                }
            }

            // Carrier and freight are required only when their options are enabled.
            if (S.Instance.C().OptEntrega_Transp && S.Instance.OpcoesDeTransporte.Transportadora == null)
            {
                await messageServices.DisplayAlert(AppResources.Atencao, AppResources.PedVcDeveEscolherTransp, AppResources.Ok);
                return false;
            }

            if (S.Instance.C().OptEntrega_Frete && S.Instance.OpcoesDeTransporte.Frete == null)
            {
                await messageServices.DisplayAlert(AppResources.Atencao, AppResources.PedVcDeveEScolherFrete, AppResources.Ok);
                return false;
            }

            // Codes from ValidaDataEntrega: 1 holiday, 2 before the zone's minimum lead time, 3
            // weekday not served by the zone, 4 urgent date too early, 0 valid.
            switch (ValidaDataEntrega(opcoesDeEntrega.Data))
            {
                case 1:
                    await messageServices.DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.PedDataEntFeriado, commerce.Resources.AppResources.Ok);
                    return false;
                case 2:
                    await messageServices.DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.PedDataEntInfMinZona, commerce.Resources.AppResources.Ok);
                    return false;
                case 3:
                    await messageServices.DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.PedNaoHaEntDiaZona, commerce.Resources.AppResources.Ok);
                    return false;
                case 4:
                    await messageServices.DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.PedDataEntPedUrgInvalida, commerce.Resources.AppResources.Ok);
                    return false;
                default:
                    {
                        var result = aka.bje.G();
                        // Code 1 blocks the order, 2 asks the user, and any other value lets
                        // validation pass; result is filled by the call and shown in the message.
                        var retornoMetas = S.Instance.c().ValidaMetas(out result);
                        if (retornoMetas == 1) //BLOQUEIA CONTINUAR
                        {
                            string msg = string.Format(AppResources.MetasAtingidas, result);
                            await messageServices.DisplayAlert(commerce.Resources.AppResources.Atencao, msg, commerce.Resources.AppResources.Ok);
                            return false;
                        }
                        else
                        {
                            if (retornoMetas == 2) //AVISA USUARIO E PERGUNTA PARA CONTINUAR
                            {
                                string msg = string.Format(AppResources.MetasAtingidasProsseguir, result);
                                var resultValidaMeta = await messageServices.DisplayAlert(commerce.Resources.AppResources.Atencao, msg, commerce.Resources.AppResources.sim, commerce.Resources.AppResources.nao);
                                if (!resultValidaMeta)
                                    return false;
                            }
                        }
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Checks run in this order and the first match wins, so a holiday returns 1 even when the
        /// date would also fail the zone rules.
        /// </summary>
        internal int ValidaDataEntrega(DateTime pPedEntDt)
        {
            var usaFeriado = S.Instance.C().OptEntrega_BloqueiaFeriado;

            if (usaFeriado)
            {
                if (feriados == null)
                {
                    var sqLiteConnectionWithLock = Database.GetConnection(false);

                    using (sqLiteConnectionWithLock.Lock(aka.bje.aBs()))
                        feriados = sqLiteConnectionWithLock.Table<FERIADO>().Where(a => a.DATA >= DateTime.Today).ToList();
                }

                // A holiday with no CIDADE applies to every client; one with a city applies only
                // when it equals the client's. Dates are compared as full DateTime values.
                foreach (var item in feriados)
                    if (String.IsNullOrEmpty(item.CIDADE) || item.CIDADE == S.Instance.Cliente.CIDADE)
                        if (item.DATA == pPedEntDt)
                            return 1;
            }

            if (S.Instance.OpcoesDeEntrega.Urgente)
            {
                // Urgent orders skip the zone rules and need a date at least one business day
                // after today, counted by AdicionaDiasUteis with the client's city and holiday
                // setting.
                if (pPedEntDt < commerce.Util.Util.AdicionaDiasUteis(1, DateTime.Today, S.Instance.Cliente.CIDADE, usaFeriado))
                    return 4;
            }
            else if (S.Instance.ClienteZonas.Count > 0)
            {
                // Only the first zone of the client is used; a MINDIASENT of 0 skips the lead-time
                // rule.
                if (S.Instance.ClienteZonas[0].MINDIASENT > 0)
                    if (pPedEntDt < commerce.Util.Util.AdicionaDiasUteis(S.Instance.ClienteZonas[0].MINDIASENT, DateTime.Today, S.Instance.Cliente.CIDADE, usaFeriado))
                        return 2;

                // DIASENT is a bit mask of weekdays, bit 0 for Sunday through bit 6 for Saturday.
                int DIASENT = S.Instance.ClienteZonas[0].DIASENT;

                // For a Wednesday, DayOfWeek is 3 and the mask bit is 8; with DIASENT 42 (Monday,
                // Wednesday, Friday) 42 & 8 is nonzero, so the date is accepted, while a Tuesday
                // (bit 4) returns 3.
                if (((1 << (int)pPedEntDt.DayOfWeek) & DIASENT) == 0)
                    return 3;
            }

            return 0;
        }


    }
}
