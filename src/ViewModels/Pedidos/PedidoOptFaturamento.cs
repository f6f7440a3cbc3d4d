/*
 * Drives the modal screen where one sub-order's billing options are chosen: payment condition,
 * bearer, incomplete-order request and a billing date given as a date, a week or a year-month.
 * Assigning SubPedido loads the sub-order's current options into OptFaturamento, and the screen's
 * properties then read terminal settings, the session and the local database to decide which
 * fields show and what each list offers. The OK command checks the choices, enforces a minimum
 * installment value, may switch the price table, saves the options and installments through the
 * sub-order, and only then completes the task returned by Result(). Cancel and the back button
 * complete that task with false instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Models.Pedidos;
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;
using Nextdata.Extensions;
using A;

namespace commerce.ViewModels.Pedidos
{
    /// <summary>
    /// View model bound to the billing-options modal; the caller sets SubPedido, pushes the screen
    /// and awaits Result().
    /// </summary>
    public class PedidoOptFaturamento : Base
    {
        /// <summary>
        /// Completed once per screen: true after a confirmed save, false on cancel or back; a
        /// second SetResult on a completed source throws.
        /// </summary>
        TaskCompletionSource<bool> _cs = new TaskCompletionSource<bool>();

        /// <summary>
        /// Installments computed during OK for the minimum-value check; replaced on every OK
        /// attempt.
        /// </summary>
        List<PedidoParcela> _parcelas = new List<PedidoParcela>();

        PedidoSubpedido _subPedido;
        /// <summary>
        /// Raw access to the sub-order; unlike SubPedido, assigning here does not reload
        /// OptFaturamento.
        /// </summary>
        public PedidoSubpedido _SubPedido
        {
            get
            {
                return _subPedido;
            }
            set
            {
                _subPedido = value;
            }
        }
        /// <summary>
        /// Must be assigned before the screen binds, because every other member reads it; the
        /// setter also replaces OptFaturamento with the sub-order's stored options, discarding any
        /// unsaved edits.
        /// </summary>
        public PedidoSubpedido SubPedido
        {
            get
            {
                return _SubPedido;
            }
            set
            {
                _SubPedido = value;
                OptFaturamento = value.OpcoesDeFaturamento();
            }
        }
        /// <summary>
        /// Leaves SubPedido and OptFaturamento unset; the creator must assign SubPedido next.
        /// </summary>
        internal PedidoOptFaturamento()
        {
            
        }

        PedidoOpcoesDeFaturamento _OptFaturamento;
        /// <summary>
        /// Edited copy of the billing options the screen binds to; OK validates it and hands it to
        /// SubPedido.Atualiza.
        /// </summary>
        public PedidoOpcoesDeFaturamento OptFaturamento
        {
            get
            {
                return _OptFaturamento;
            }
            set
            {
                _OptFaturamento = value;
            }
        }

        /// <summary>
        /// Orders use the _PED settings and quotes the _ORC settings; the picker shows when enabled
        /// and either not mandatory or flagged as the first option, so a mandatory condition
        /// without that flag stays hidden.
        /// </summary>
        public bool CondPgtoIsVisible
        {
            get
            {

                return (!S.Instance.Orcamento && TerminalParams.Instance.getBoolean(_PEDNOW14subpedCondPgtoVisible, false) && (!TerminalParams.Instance.getBoolean(_PEDNOW14subpedCondPgtoObrigatoria, false) || TerminalParams.Instance.getBoolean(_PEDNOW14subpedCondPgtoPrimeiraOpc, false))) ||
                    (S.Instance.Orcamento && (TerminalParams.Instance.getBoolean(_ORCNOW14subpedCondPgtoVisible, false) && (!TerminalParams.Instance.getBoolean(_ORCNOW14subpedCondPgtoObrigatoria, false) || TerminalParams.Instance.getBoolean(_ORCNOW14subpedCondPgtoPrimeiraOpc, false))));
            }
        }
        /// <summary>
        /// Payment conditions offered for this sub-order, built through Property.Get under
        /// _KeyCondPgtoItemsSource; each condition is kept or dropped by the rule chain below, in
        /// which later rules can override earlier ones.
        /// </summary>
        public List<COND_PGTO> CondPgtoItemsSource
        {
            get
            {
                return Property.Get<List<COND_PGTO>>(() => {

                    // Price-table filtering is on when configured or when any price table is
                    // selected; it narrows most rule tables to the current table and switches on
                    // the table-listing rule.
                    var bool_subped_FiltroPorTabpreco = S.Instance.GetConfiguracao().OptFinanceiro_CondPgtoDaTabPreco || S.Instance.TemTabPrecoSelecionada();
                    var bool_REPRES_DEFINE_CONDPGTO = S.Instance.GetConfiguracao().OptMultiRepres_SelInicio;
                    var bool_FATURAMENTO_PEDIDO_LIQUIDO_FILTRA_ORDEM = S.Instance.GetConfiguracao().OptFinanceiro_CndPLibOrd;
                    // Integer settings used by the order filter: a replacement order limit and the
                    // overdue-title count that triggers it.
                    var vINT_FATURAMENTO_PEDIDO_LIQUIDO_CONCETIQUE = TerminalParams.Instance.getInt(_PEDCON14subpedFatLiqFiltraOrdemLibOrd);
                    var vINT_FATURAMENTO_PEDIDO_QTDE_TIT_VENCIDOS_CONCETIQUE = TerminalParams.Instance.getInt(_PEDCON14subpedFatLiqFiltraOrdemNTitVencLibera);


                    var db = Database.GetConnection(false);
                    // Every query for this list runs under one named database lock.
                    using (db.Lock(_KeyCondPgtoItemsSource)) {

                        List<TABP_CPGTO> cpgtoTab = null;
                        // The second clause already implies a selected table and so the filter, so
                        // cpgtoTab is loaded exactly when filtering is on; the later uses of
                        // cpgtoTab rely on that.
                        if (bool_subped_FiltroPorTabpreco || (S.Instance.GetConfiguracao().OptFinanceiro_TabPrecoDaCondPgto && S.Instance.TemTabPrecoSelecionada()))
                            cpgtoTab = db.Table<TABP_CPGTO>().Where(a => a.ID_TABPRECO == S.Instance.IDTabPreco).ToList();

                        var cpgtoRepres = new List<REPRES_CPGTO>();
                        if (bool_subped_FiltroPorTabpreco) {
                            cpgtoRepres = db.Table<REPRES_CPGTO>().Where(a => a.ID_TABPRECO == S.Instance.IDTabPreco).ToList();
                        } else {
                            cpgtoRepres = db.Table<REPRES_CPGTO>().ToList();
                        }
                        // True when any representative rule exists; without the table filter this
                        // counts all tables, and any rule at all stops conditions from being
                        // enabled by default.
                        var lstRepresCPgto = (cpgtoRepres.Count > 0);
                        var cpgtoGrupoesp = new List<PRDGE_CPGTO>();
                        if (bool_subped_FiltroPorTabpreco) {
                            cpgtoGrupoesp = db.Table<PRDGE_CPGTO>().Where(a => a.ID_TABPRECO == S.Instance.IDTabPreco).ToList();
                        } else {
                            cpgtoGrupoesp = db.Table<PRDGE_CPGTO>().ToList();
                        }
                        var cpgtoGrupo = new List<PRDG_CPGTO>();
                        if (bool_subped_FiltroPorTabpreco) {
                            cpgtoGrupo = db.Table<PRDG_CPGTO>().Where(a => a.ID_TABPRECO == S.Instance.IDTabPreco).ToList();
                        } else {
                            cpgtoGrupo = db.Table<PRDG_CPGTO>().ToList();
                        }
                        var cpgtoSubgrupo = new List<PRDSG_CPGTO>();
                        if (bool_subped_FiltroPorTabpreco) {
                            cpgtoSubgrupo = db.Table<PRDSG_CPGTO>().Where(a => a.ID_TABPRECO == S.Instance.IDTabPreco).ToList();
                        } else {
                            cpgtoSubgrupo = db.Table<PRDSG_CPGTO>().ToList();
                        }
                        var cpgtoGrBloqueio = new List<PRDGBCPGTO>();
                        if (bool_subped_FiltroPorTabpreco) {
                            cpgtoGrBloqueio = db.Table<PRDGBCPGTO>().Where(a => a.ID_TABPRECO == S.Instance.IDTabPreco).ToList();
                        } else {
                            cpgtoGrBloqueio = db.Table<PRDGBCPGTO>().ToList();
                        }

                        // Client and state rules are always limited to the current price table,
                        // whatever the filter flag says.
                        var cpgtoCliente = db.Table<CLI_CNDPGTO>().Where(a => a.ID_TABPRECO == S.Instance.IDTabPreco && a.ID_CLIENTE == S.Instance.Cliente.CLIENTE_ID).ToList();
                        var cpgtoUF = db.Table<UF_CPGTO>().Where(a => a.ID_TABPRECO == S.Instance.IDTabPreco && a.ID_UF == S.Instance.Cliente.ID_UF).ToList();

                        List<ORC_CPGTO> cpgtoOrc = null;
                        // Se é Orçamento, filtra pelas ORC_CPGTOs:
                        if (S.Instance.Orcamento)
                            cpgtoOrc = db.Table<ORC_CPGTO>().Where(a => a.ID_TABPRECO == S.Instance.IDTabPreco).ToList();

                        List<COND_PGTO> listaOrig;
                        // With representative selection at start, only the sub-order
                        // representative's conditions are candidates; the list is ordered by
                        // description in both cases, and that order carries through to the result.
                        if (bool_REPRES_DEFINE_CONDPGTO)
                            listaOrig = db.Table<COND_PGTO>().Where(a => a.ID_REPRES == SubPedido.RepresentanteDoSubPedido()).OrderBy(a => a.DESCRICAO).ToList();
                        else
                            listaOrig = db.Table<COND_PGTO>().OrderBy(a => a.DESCRICAO).ToList();


                        // Orçamento: Filtra exceto REQUERGATEWAYPAGAMENTO:
                        if (S.Instance.Orcamento)
                            listaOrig = listaOrig.Where(d => !d.REQUERGATEWAYPAGAMENTO).ToList();

                        // Filtrando as cond. de Pgto:
                        Int32 cndFlt_ConcLibOrd = 0;
                        // Order limit: the ORDEM of the client's default condition, or 0 when that
                        // condition is not found. Example: default ORDEM 3, overdue threshold 2,
                        // client with 5 overdue titles, limit setting 1 gives a limit of 1.
                        if (bool_FATURAMENTO_PEDIDO_LIQUIDO_FILTRA_ORDEM) {
                            var cp = db.Find<COND_PGTO>(S.Instance.Cliente.ID_COND_PGTO);
                            if (cp != null)
                                cndFlt_ConcLibOrd = cp.ORDEM;
                            // A threshold of 0 or less disables the overdue replacement.
                            if (vINT_FATURAMENTO_PEDIDO_QTDE_TIT_VENCIDOS_CONCETIQUE > 0 && S.Instance.TitVencidos >= vINT_FATURAMENTO_PEDIDO_QTDE_TIT_VENCIDOS_CONCETIQUE)
                                cndFlt_ConcLibOrd = vINT_FATURAMENTO_PEDIDO_LIQUIDO_CONCETIQUE;
                        }

                        var lista = new List<COND_PGTO>();

                        // The minimum-value test uses the gross total of this sub-order only.
                        decimal pedTotal = SubPedido.Negociacao().TotalBruto;

                        // Hard exclusions come first (quote-only outside a quote, expired
                        // validity, total below VALORMIN), then enabling rules, then vetoes.
                        foreach (var cond in listaOrig) {
                            if (cond.SOMENTEORC && !S.Instance.Orcamento)
                                continue;
                            if (!cond.VALIDADE.IsDateValid(true))
                                continue;
                            // The CanSkipVlrMin setting lets a condition through even when the
                            // sub-order total is below its minimum.
                            if (pedTotal < cond.VALORMIN && !TerminalParams.Instance.getBoolean(_PEDNOW14subpedCondPgtoCanSkipVlrMin, false))
                                continue;

                            // Enabled by default only when no table filter, no representative
                            // rules and no order filter apply; otherwise one of the rules must
                            // enable it: order limit (ORDEM at or below the limit, without table
                            // filter), table listing, quote rule, representative, special group,
                            // group, subgroup or client.
                            var habProgra = !bool_subped_FiltroPorTabpreco && !lstRepresCPgto && (!bool_FATURAMENTO_PEDIDO_LIQUIDO_FILTRA_ORDEM);

                            // In a quote, a matching ORC_CPGTO row for a product group that has
                            // quantity in the sub-order and is not HABILITADA removes the
                            // condition outright, before any rule can enable it.
                            if (cpgtoOrc != null) {
                                var cpg_orc = cpgtoOrc.Find(a => a.ID_COND_PGTO == cond.COND_PGTO_ID && (a.ID_ESTOQUELOC == Guid.Empty || a.ID_ESTOQUELOC == SubPedido.EstoqueLocDoSubpedido()) && a.ID_PRODGRUPO != Guid.Empty && SubPedido.Pesquisa().QuantidadeDoGrupo(a.ID_PRODGRUPO) > 0);
                                if (cpg_orc != null && !cpg_orc.HABILITADA)
                                    continue;
                            }
                            // filtrando pelo CONCETIQUE:
                            if (!habProgra && bool_FATURAMENTO_PEDIDO_LIQUIDO_FILTRA_ORDEM && !bool_subped_FiltroPorTabpreco && cndFlt_ConcLibOrd >= cond.ORDEM)
                                habProgra = true;
                            // Listed in the current price table: enabled, but with the order
                            // filter only if ORDEM does not exceed the limit.
                            if (!habProgra && bool_subped_FiltroPorTabpreco && cpgtoTab.Find(a => a.ID_COND_PGTO == cond.COND_PGTO_ID) != null)
                                habProgra = (!bool_FATURAMENTO_PEDIDO_LIQUIDO_FILTRA_ORDEM) || !(cndFlt_ConcLibOrd < cond.ORDEM);
                            // Quote rule for a product group absent from the sub-order (quantity
                            // below 0.01) enables the condition.
                            if (!habProgra && cpgtoOrc != null) {
                                habProgra = cpgtoOrc.Find(a => a.ID_COND_PGTO == cond.COND_PGTO_ID && (a.ID_ESTOQUELOC == Guid.Empty || a.ID_ESTOQUELOC == SubPedido.EstoqueLocDoSubpedido()) && (a.ID_TABPRECO == Guid.Empty || a.ID_TABPRECO == S.Instance.IDTabPreco) && a.ID_PRODGRUPO != Guid.Empty && SubPedido.Pesquisa().QuantidadeDoGrupo(a.ID_PRODGRUPO) < 0.01M) != null;
                            }
                            // Representative rule applies only with the table filter; its QUANT is
                            // a minimum quantity from that representative in the sub-order.
                            if (!habProgra && lstRepresCPgto && bool_subped_FiltroPorTabpreco)
                                habProgra = cpgtoRepres.Find(a => a.ID_COND_PGTO == cond.COND_PGTO_ID && (a.ID_TABPRECO == Guid.Empty || a.ID_TABPRECO == S.Instance.IDTabPreco) && (a.ID_ESTOQUELOC == Guid.Empty || a.ID_ESTOQUELOC == SubPedido.EstoqueLocDoSubpedido()) && a.QUANT <= SubPedido.Pesquisa().QuantidadeDaRepres(a.ID_REPRES)) != null;
                            // Special-group rule: enabled when the sub-order holds at least QUANT
                            // of that special group.
                            if (!habProgra && cpgtoGrupoesp.Count > 0)
                                habProgra = cpgtoGrupoesp.Find(a => a.ID_COND_PGTO == cond.COND_PGTO_ID && (a.ID_TABPRECO == Guid.Empty || a.ID_TABPRECO == S.Instance.IDTabPreco) && (a.ID_ESTOQUELOC == Guid.Empty || a.ID_ESTOQUELOC == SubPedido.EstoqueLocDoSubpedido()) && a.QUANT <= SubPedido.Pesquisa().QuantidadeDoGrupoEspecial(a.ID_PRODGRPESP)) != null;
                            // Set only by group or subgroup rules, and only when they are the ones
                            // that enabled the condition; it later exempts it from the order
                            // limit.
                            bool ignoraOrdem = false;
                            if (!habProgra && cpgtoGrupo.Count > 0) {
                                // Here a rule also matches any stock location when the sub-order
                                // has none (Guid.Empty), unlike the other rule tables.
                                var obj = cpgtoGrupo.Find(a => a.ID_COND_PGTO == cond.COND_PGTO_ID && (a.ID_TABPRECO == Guid.Empty || a.ID_TABPRECO == S.Instance.IDTabPreco) && (a.ID_ESTOQUELOC == Guid.Empty || SubPedido.EstoqueLocDoSubpedido() == Guid.Empty || a.ID_ESTOQUELOC == SubPedido.EstoqueLocDoSubpedido()) && a.QUANT <= SubPedido.Pesquisa().QuantidadeDoGrupo(a.ID_PRODGRUPO));
                                if ((habProgra = obj != null))
                                    ignoraOrdem = obj.IGNORAORDEM;
                            }
                            if (!habProgra && cpgtoSubgrupo.Count > 0) {
                                var obj = cpgtoSubgrupo.Find(a => a.ID_COND_PGTO == cond.COND_PGTO_ID && (a.ID_TABPRECO == Guid.Empty || a.ID_TABPRECO == S.Instance.IDTabPreco) && (a.ID_ESTOQUELOC == Guid.Empty || SubPedido.EstoqueLocDoSubpedido() == Guid.Empty || a.ID_ESTOQUELOC == SubPedido.EstoqueLocDoSubpedido()) && a.QUANT <= SubPedido.Pesquisa().QuantidadeDoSubgrupo(a.ID_PRODSUBGRUPO));
                                if ((habProgra = obj != null))
                                    ignoraOrdem = obj.IGNORAORDEM;
                            }
                            // Client rule enables the condition when any listed product group has
                            // quantity in the sub-order.
                            if (!habProgra)
                                habProgra = cpgtoCliente.Find(a => a.ID_COND_PGTO == cond.COND_PGTO_ID && a.ID_PRODGRUPO != Guid.Empty && SubPedido.Pesquisa().QuantidadeDoGrupo(a.ID_PRODGRUPO) > 0) != null;
                            // A matching state rule overrides everything above in both directions:
                            // HABILITADA true enables, false disables.
                            if (cpgtoUF.Count > 0) {
                                var obj = cpgtoUF.Find(a => a.ID_COND_PGTO == cond.COND_PGTO_ID && (a.ID_ESTOQUELOC == Guid.Empty || a.ID_ESTOQUELOC == SubPedido.EstoqueLocDoSubpedido()));
                                if (obj != null)
                                    habProgra = obj.HABILITADA;
                            }
                            // Veto when the sub-order total of a listed product group exceeds
                            // VLRMBLQ for a matching block rule.
                            if (habProgra && cpgtoGrBloqueio.Any() && cpgtoGrBloqueio.Find(a => a.ID_COND_PGTO == cond.COND_PGTO_ID && (a.ID_ESTOQUELOC == Guid.Empty || a.ID_ESTOQUELOC == SubPedido.EstoqueLocDoSubpedido()) && a.ID_PRODGRUPO != Guid.Empty && a.VLRMBLQ < SubPedido.Negociacao().TotalPorProdGrupo(a.ID_PRODGRUPO)) != null)
                                habProgra = false;

                            // Final order check: a condition with ORDEM above the limit is dropped
                            // unless a group or subgroup rule set IGNORAORDEM. Example: limit 1,
                            // ORDEM 2, enabled by a client rule gives dropped.
                            if (habProgra && bool_FATURAMENTO_PEDIDO_LIQUIDO_FILTRA_ORDEM && !ignoraOrdem && cond.ORDEM > cndFlt_ConcLibOrd)
                                habProgra = false;

                            // When conditions must come from the price table, any condition not
                            // listed for the current table is dropped, even if a state rule
                            // enabled it.
                            if (habProgra && S.Instance.GetConfiguracao().OptFinanceiro_TabPrecoDaCondPgto && S.Instance.TemTabPrecoSelecionada() && cpgtoTab.All(a => a.ID_COND_PGTO != cond.COND_PGTO_ID))
                                habProgra = false;

                            if (habProgra)
                                lista.Add(cond);
                        }

                        return lista;
                    }
                }, null, _KeyCondPgtoItemsSource);
            }
        }
        /// <summary>
        /// Bearer field visibility from the order or quote setting.
        /// </summary>
        public bool PortadorIsVisible
        {
            get
            {
                return (!S.Instance.Orcamento && TerminalParams.Instance.getBoolean(_PEDNOW14subpedPortadorVisible, false)) ||
                    (S.Instance.Orcamento && TerminalParams.Instance.getBoolean(_ORCNOW14subpedPortadorVisible, false));

            }
        }
        /// <summary>
        /// Visibility of the request for balance release (PedIncompleto) from the order or quote
        /// setting.
        /// </summary>
        public bool PedIncompletoIsVisible
        {
            get
            {
                return (!S.Instance.Orcamento && TerminalParams.Instance.getBoolean(_PEDNOW14subpedSolicitarLiberacaoSaldoVisible, false)) ||
                    (S.Instance.Orcamento && TerminalParams.Instance.getBoolean(_ORCNOW14subpedSolicitarLiberacaoSaldoVisible, false));
            }
        }
        /// <summary>
        /// Billing-date mode: 1 installment dates, 2 free date picker, 3 week of month, 4
        /// year-month, 0 none; each Is*Visible property below recomputes it, including its database
        /// pass.
        /// </summary>
        public int DataFatIsVisible
        {
            get {
                // Faturamento pode ter um dos três tipos: Fix Data, escolher data ou escolher ANOMES/semana
                var useDataFat = ((!S.Instance.Orcamento && (TerminalParams.Instance.getBoolean(_PEDNOW14faturamentoUsarDataFat, false) || SubPedido.EstoqueControllerDoSubPedido().Faturamento.UsarDataFaturamento))
                || (S.Instance.Orcamento && (TerminalParams.Instance.getBoolean(_ORCNOW14faturamentoUsarDataFat, false) || SubPedido.EstoqueControllerDoSubPedido().Faturamento.UsarDataFaturamento)));

                // Date mode wins over week mode; the interval setting picks 1, otherwise the
                // picker (2).
                if (useDataFat)
                    return ((!S.Instance.Orcamento && TerminalParams.Instance.getBoolean(_PEDNOW14diadoFatIntervalo, false)) || (S.Instance.Orcamento && TerminalParams.Instance.getBoolean(_ORCNOW14diadoFatIntervalo, false))) ? 1 : 2;
                
                // A null anywhere in this chain gives a null uint?, which compares unequal to 0u,
                // so that case also enters the week branch.
                if (SubPedido?.EstoqueControllerDoSubPedido()?.Faturamento?.UsarSemanaFaturamento != 0u) {
                    var db = Database.GetConnection(false);
                    using (db.Lock(_KeyDataFatIsVisible)) {
                        // Verifica se tem algum produto no pedido que seja de PROD_GRUPO e que esse grupo tenha regras de Mes/Semana para faturamento:
                        foreach (var pGrout in db.Table<PRODGRUPO>()) {
                            // Any product group with quantity in the sub-order and FATPROG_USAR
                            // non-zero switches to year-month mode.
                            if (SubPedido.Pesquisa().QuantidadeDoGrupo(pGrout.PRODGRUPO_ID) > 0 && pGrout.FATPROG_USAR != 0)
                                return 4;
                        }
                    }
                    // Week mode when the stock controller allows weeks but no present group uses
                    // programmed billing.
                    return 3;
                }
                return 0;
            }
        }
        /// <summary>
        /// Installment-date fields show only in mode 1.
        /// </summary>
        public bool DataFatParcelasIsVisible
        {
            get
            {
                return DataFatIsVisible == 1;
            }
        }
        /// <summary>
        /// Week picker shows only in mode 3.
        /// </summary>
        public bool DataFatSemanaFatIsVisible
        {
            get
            {
                return DataFatIsVisible == 3;
            }
        }

        /// <summary>
        /// Week choices for mode 3; each item's key pairs the week bit with a year-month code
        /// Year*100+Month, and its value is the label.
        /// </summary>
        public List<commerce.Infrastructure.Tuple<commerce.Infrastructure.Tuple<uint, Int32>, string>> SemanaFatItemsSource
        {
            get
            {
                return Property.Get(() => {
                    // Starts from the controller's allowed-week bitmask; groups in the sub-order
                    // can only remove bits.
                    uint validSemanas = SubPedido.EstoqueControllerDoSubPedido().Faturamento.UsarSemanaFaturamento;

                    var db = Database.GetConnection(false);
                    Int32 qtdeMonthsPermitidos = -1;
                    using (db.Lock(_KeySemanaFatItemsSource))
                    {
                        foreach (var grupo in db.Table<PRODGRUPO>())
                        {
                            if (SubPedido.Pesquisa().QuantidadeDoGrupo(grupo.PRODGRUPO_ID)>0) {
                                // Groups without programmed billing intersect the mask with their
                                // own USARSEMANAFAT.
                                if (grupo.FATPROG_USAR == 0)
                                    validSemanas &= grupo.USARSEMANAFAT;
                                // Month limit: the smallest FATPROG_NMESES among present groups
                                // whose FATPROG_VLMIN is met by the smallest gross total among the
                                // session's orders; -1 means no group qualified.
                                if (S.Instance.PedidosDaSessao().Min(a => a.Negociacao().TotalBruto) >= grupo.FATPROG_VLMIN && (qtdeMonthsPermitidos == -1 || qtdeMonthsPermitidos > grupo.FATPROG_NMESES))
                                    qtdeMonthsPermitidos = grupo.FATPROG_NMESES;
                            }
                        }
                    }

                    // With no qualifying group the list covers only the current month.
                    if (qtdeMonthsPermitidos == -1) // Deu nenhum resultado nas regras da PRODGRUPO, entao pode faturar em curto prazo
                        qtdeMonthsPermitidos = 0;

                    // Week dates are counted from the first day of the current month.
                    var mesCurto = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    DateTime mesLongo;
                    // End of the window: today plus N months, or the first day of next month when
                    // N is 0.
                    if (qtdeMonthsPermitidos != 0)
                        mesLongo = (DateTime.Today.AddMonths(qtdeMonthsPermitidos));
                    else
                        mesLongo = mesCurto.AddMonths(1);

                    var items = new List<commerce.Infrastructure.Tuple<Int32, uint, string>>();
                    // Bits 256, 512 and 1024 add generic week 1 to 3 entries coded with the
                    // current month, without any date check.
                    if ((validSemanas & 256u) != 0)
                        items.Add(new commerce.Infrastructure.Tuple<Int32, uint, string>((mesCurto.Year * 100) + mesCurto.Month, 256u, _ped._Faturamento.sem1_no_mes));
                    if ((validSemanas & 512u) != 0)
                        items.Add(new commerce.Infrastructure.Tuple<Int32, uint, string>((mesCurto.Year * 100) + mesCurto.Month, 512u, _ped._Faturamento.sem2_no_mes));
                    if ((validSemanas & 1024u) != 0)
                        items.Add(new commerce.Infrastructure.Tuple<Int32, uint, string>((mesCurto.Year * 100) + mesCurto.Month, 1024u, _ped._Faturamento.sem3_no_mes));

                    // Runs N+1 months, inclusive. Each month tests the dates 7, 14, 21, 28 and 35
                    // days after its first day for weeks one to five; a date is kept only if it
                    // falls between today and the window end and its Semanas bit is allowed.
                    // Example: today is the 10th and N is 0, so the 7-day date is before today and
                    // skipped, and the 35-day date is past the first of next month and skipped.
                    for (var index = 0; index <= qtdeMonthsPermitidos; index++) {
                        var mesAtual = mesCurto;
                        mesCurto = mesCurto.AddDays(7);
                        // Labels and codes use the month being tested (mesAtual), not the shifted
                        // date.
                        if ((mesCurto >= DateTime.Today && mesCurto <= mesLongo) && (validSemanas & ((uint)Semanas.Um)) != 0)
                            items.Add(new commerce.Infrastructure.Tuple<Int32, uint, string>((mesAtual.Year * 100) + mesAtual.Month, (uint)Semanas.Um, string.Format(_ped._Faturamento.sem1_do_mes, mesAtual)));
                        mesCurto = mesCurto.AddDays(7);
                        if ((mesCurto >= DateTime.Today && mesCurto <= mesLongo) && (validSemanas & ((uint)Semanas.Dois)) != 0)
                            items.Add(new commerce.Infrastructure.Tuple<Int32, uint, string>((mesAtual.Year * 100) + mesAtual.Month, (uint)Semanas.Dois, string.Format(_ped._Faturamento.sem2_do_mes, mesAtual)));
                        mesCurto = mesCurto.AddDays(7);
                        if ((mesCurto >= DateTime.Today && mesCurto <= mesLongo) && (validSemanas & ((uint)Semanas.Tres)) != 0)
                            items.Add(new commerce.Infrastructure.Tuple<Int32, uint, string>((mesAtual.Year * 100) + mesAtual.Month, (uint)Semanas.Tres, string.Format(_ped._Faturamento.sem3_do_mes, mesAtual)));
                        mesCurto = mesCurto.AddDays(7);
                        if ((mesCurto >= DateTime.Today && mesCurto <= mesLongo) && (validSemanas & ((uint)Semanas.Quatro)) != 0)
                            items.Add(new commerce.Infrastructure.Tuple<Int32, uint, string>((mesAtual.Year * 100) + mesAtual.Month, (uint)Semanas.Quatro, string.Format(_ped._Faturamento.sem4_do_mes, mesAtual)));
                        mesCurto = mesCurto.AddDays(7);
                        if ((mesCurto >= DateTime.Today && mesCurto <= mesLongo) && (validSemanas & ((uint)Semanas.Cinco)) != 0)
                            items.Add(new commerce.Infrastructure.Tuple<Int32, uint, string>((mesAtual.Year * 100) + mesAtual.Month, (uint)Semanas.Cinco, string.Format(_ped._Faturamento.sem5_do_mes, mesAtual)));

                        // Resets to the first day of the following month, dropping the accumulated
                        // day offsets.
                        mesCurto = mesAtual.AddMonths(1);
                    }

                    // Reorders each triple into ((bit, year-month), label) for binding.
                    return items.Select(a => new commerce.Infrastructure.Tuple<commerce.Infrastructure.Tuple<uint, Int32>, string>(new commerce.Infrastructure.Tuple<uint, Int32>(a.Item2, a.Item1), a.Item3)).ToList();
                }, null, _KeySemanaFatItemsSource);
            }
        }

        /// <summary>
        /// Year-month picker shows only in mode 4.
        /// </summary>
        public bool DataFatAnoMesIsVisible
        {
            get
            {
                return DataFatIsVisible == 4;
            }
        }

        /// <summary>
        /// Year-month choices for mode 4, using the same month limit as the week list; the code is
        /// Year*100+Month and the label is formatted year/month.
        /// </summary>
        public List<commerce.Infrastructure.Tuple<Int32, string>> ANOMESItemsSource
        {
            get
            {
                return Property.Get(() => {
                    var db = Database.GetConnection(false);
                    Int32 qtdeMonthsPermitidos = -1;
                    using (db.Lock(_KeyANOMESItemsSource))
                    {
                        foreach (var grupo in db.Table<PRODGRUPO>())
                        {
                            if (SubPedido.Pesquisa().QuantidadeDoGrupo(grupo.PRODGRUPO_ID)>0) {
                                if (S.Instance.PedidosDaSessao().Min(a => a.Negociacao().TotalBruto) >= grupo.FATPROG_VLMIN && (qtdeMonthsPermitidos == -1 || qtdeMonthsPermitidos > grupo.FATPROG_NMESES))
                                    qtdeMonthsPermitidos = grupo.FATPROG_NMESES;
                            }
                        }
                    }

                    if (qtdeMonthsPermitidos == -1) // Deu nenhum resultado nas regras da PRODGRUPO, entao pode faturar em curto prazo
                        qtdeMonthsPermitidos = 0;

                    var items = new List<commerce.Infrastructure.Tuple<int, string>>();

                    // Exclusive bound starting at today's month: N=3 gives this month and the next
                    // two, while N=0 gives an empty list.
                    for (var index = 0; index < qtdeMonthsPermitidos; index++) {
                        var mesAtual = DateTime.Today.AddMonths(index);
                        items.Add(new commerce.Infrastructure.Tuple<int, string>((mesAtual.Year * 100) + mesAtual.Month, string.Format(_ped._Faturamento.anomesonly_xxxx_xx, mesAtual)));
                    }
                    return items;
                }, null, _KeyANOMESItemsSource);
            }
        }


        /// <summary>
        /// Free date picker shows only in mode 2.
        /// </summary>
        public bool DataFatPickerIsVisible
        {
            get
            {
                return DataFatIsVisible == 2;
            }
        }

        /// <summary>
        /// The tap lock ignores repeated taps; the awaiting caller gets false before the modal is
        /// popped, and the pop is not awaited.
        /// </summary>
        protected override void Toolbar_CancelCommand(object args)
        {
            if (AcquireTapLock()) {
                _cs.SetResult(false);
                GetNavigation().PopModalAsync();
            }
        }
        /// <summary>
        /// Back is handled as Cancel and reported as consumed.
        /// </summary>
        internal override bool? OnBackButtonPressed(Object sender, EventArgs e)
        {
            Toolbar_CancelCommand(e);
            return true;
        }
        /// <summary>
        /// Validates in order: week mode needs a week above 0; a controller-enforced date must lie
        /// within DataInicio..DataFim; picker mode rejects past dates; a condition with non-zero
        /// NPARC is required, which also keeps the later division by NPARC valid. Each failure
        /// alerts, releases the tap lock and returns.
        /// </summary>
        async protected override void Toolbar_OkCommand(object args)
        {
            if (AcquireTapLock()) {
                decimal PardMinValue = 0.0M;
                var db = Database.GetConnection(false);
                using (db.Lock(_KeyOptFaturamentoOk))
                {
                    if (DataFatSemanaFatIsVisible && OptFaturamento.Semana <= 0) {
                        await GetMessageServices().DisplayAlert(AppResources.Atencao, AppResources.DataFatForaIntPerm, AppResources.Ok);
                        ReleaseTapLock();
                        return;
                    } else if (SubPedido.EstoqueControllerDoSubPedido().Faturamento.UsarDataFaturamento 
                            && (OptFaturamento.Data < SubPedido.EstoqueControllerDoSubPedido().Faturamento.DataInicio
                                || OptFaturamento.Data > SubPedido.EstoqueControllerDoSubPedido().Faturamento.DataFim)) {
                        await GetMessageServices().DisplayAlert(AppResources.Atencao, AppResources.DataFatForaIntPerm, AppResources.Ok);
                        ReleaseTapLock();
                        return;
                    } else if (DataFatPickerIsVisible && OptFaturamento.Data < DateTime.Today) {
                        await GetMessageServices().DisplayAlert(AppResources.Atencao, AppResources.DataFatForaIntPerm, AppResources.Ok);
                        ReleaseTapLock();
                        return;
                    } else if (OptFaturamento.Condicao == null || OptFaturamento.Condicao.NPARC == 0) {
                        await GetMessageServices().DisplayAlert(AppResources.Atencao, AppResources.PedCondPgtoNenhumaSelecionada, AppResources.Ok);
                        ReleaseTapLock();
                        return;
                    }
#region Verificando o valor mínimo da prestação:
                    // Ve o valor minimo da parcela:
                    var idsRepres = S.Instance.ProdutosDaSessao().Select(a => a.ID_REPRES).Distinct();
                    // Minimum installment: the largest PARCELA_MINIMA among representatives of the
                    // session's products.
                    var repreMin = db.Table<REPRES>().Where(a => idsRepres.Contains(a.REPRES_ID));
                    foreach (var repre in repreMin)
                    {
                        if (PardMinValue < repre.PARCELA_MINIMA)
                            PardMinValue = repre.PARCELA_MINIMA;
                    }
                    // Below 0.01 (no representative minimum), the order or quote setting supplies
                    // the minimum instead.
                    if (PardMinValue < 0.01M)
                        PardMinValue = S.Instance.Orcamento ? TerminalParams.Instance.getDecimal(_ORC14mobMinValPrestRepres) : TerminalParams.Instance.getDecimal(_PED14mobMinValPrestRepres);
                }

                // valor total da parcela
                SubPedido.Negociacao().CalculaTotais(OptFaturamento.Condicao, OptFaturamento.Portador, S.Instance.OpcoesDeTransporte.Frete, out decimal strip1, out strip1, out strip1, out strip1, out strip1, out strip1, out strip1, out strip1, out strip1, out Decimal Total);
                // Only the last out value, the total, is used from CalculaTotais; the installments
                // are then built from that total and the chosen condition.
                _parcelas = new PedidoParcelas(SubPedido.SUBPEDIDO).GetParcelas(OptFaturamento.Condicao, Total, true);

                // verifica se alguma parcela está abaixo do minimo estipulado
                if (S.Instance.Orcamento ? TerminalParams.Instance.getBoolean(_ORCNOW14diadoFatIntervalo, false) : TerminalParams.Instance.getBoolean(_PEDNOW14diadoFatIntervalo, false))
                {
                    foreach (var parcela in _parcelas)
                    {
                        // With installment-date mode each installment, truncated to two decimals,
                        // must reach the minimum.
                        if (parcela.Valor.TruncateDigits(2) < PardMinValue)
                        {             
                            await GetMessageServices().DisplayAlert(AppResources.Atencao, AppResources.PedValorDaParcInf, AppResources.Ok);
                            ReleaseTapLock();
                            return;
                        }
                    }
                } else {
                    // Otherwise an even split is checked. Example: total 100 over 3 gives 33.333,
                    // truncated to 33.33, which fails a minimum of 40.
                    if (((Total / OptFaturamento.Condicao.NPARC).TruncateDigits(2) < PardMinValue))
                    {
                        await GetMessageServices().DisplayAlert(AppResources.Atencao, string.Format(AppResources.PedValorDaParcInf, PardMinValue), AppResources.Ok);
                        ReleaseTapLock();
                        return;
                    }
                }
#endregion

                // A condition below its VALORMIN only triggers a warning here; saving continues.
                if (CondPgtoIsVisible) {
                    if (OptFaturamento.Condicao != null && OptFaturamento.Condicao.VALORMIN > SubPedido.Negociacao().TotalBruto) {
                        await GetMessageServices().DisplayAlert(AppResources.Atencao, string.Format(AppResources.PedValorMinParaNaoAting, OptFaturamento.Condicao.VALORMIN.ToString(_FormatoValor), AppResources.condPagto.ToLower()), AppResources.Ok);
                    }
                    
                    // For a mandatory condition the price tables listing it are collected; when
                    // exactly one table lists it, that listing can set the bearer and force a
                    // table switch.
                    if (S.Instance.Orcamento ? TerminalParams.Instance.getBoolean(_ORCNOW14subpedCondPgtoObrigatoria, false) : TerminalParams.Instance.getBoolean(_PEDNOW14subpedCondPgtoObrigatoria, false)) {
                        var cp = OptFaturamento.Condicao;
                        List<TABP_CPGTO> tabCond;
                        using (db.Lock(_KeyOptFaturamentoOk))
                        {
                            tabCond = db.Table<TABP_CPGTO>().Where(a => a.ID_COND_PGTO == cp.COND_PGTO_ID).ToList();
                        }
                        // Grouping by condition and table gives one group per price table listing
                        // the condition.
                        var tabsId = tabCond.GroupBy(a => new { ID_COND_PGTO = a.ID_COND_PGTO, ID_TABPRECO = a.ID_TABPRECO }).ToList();
                        // With zero or several listing tables nothing changes.
                        if (tabsId.Count == 1) {
                            if (tabsId[0].FirstOrDefault().ID_PORTADOR != Guid.Empty) {
                                using (db.Lock(_KeyOptFaturamentoOk))
                                {
                                    OptFaturamento.Portador = db.Find<PORTADOR>(tabsId[0].FirstOrDefault().ID_PORTADOR);
                                }
                            }
                            // A refused or failed price-table switch cancels the whole
                            // confirmation, leaving the lock released and nothing saved.
                            if (tabsId[0].Key.ID_TABPRECO != S.Instance.IDTabPreco && !(await S.Instance.TrocaTabelaDePrecos(tabsId[0].Key.ID_TABPRECO)))
                            {
                                ReleaseTapLock();
                                return;
                            }
                        }
                    }
                }

                // Informational only; the incomplete-order flag is saved as chosen.
                if (OptFaturamento.PedIncompleto) {
                    await GetMessageServices().DisplayAlert(AppResources.Atencao, AppResources.PedidoBloqueadoSolicitacao, AppResources.Ok);
                }

                // Saving happens before _cs completes, so awaiting callers see the stored options
                // and the sub-order's installments.
                SubPedido.Atualiza(OptFaturamento);
                // Installments are rebuilt from the same condition and total used for the minimum
                // check.
                new PedidoParcelas(SubPedido.SUBPEDIDO).AdicionarParcelas(OptFaturamento.Condicao, Total, true);

                // The tap lock is not released on success, so further taps are ignored until the
                // modal closes.
                _cs.SetResult(true);
                await GetNavigation().PopModalAsync();
            }
        }

        // Setting names of the billing options (orders _PED*, quotes _ORC*), each stored under its own name.
        const string _PEDNOW14subpedCondPgtoVisible = nameof(_PEDNOW14subpedCondPgtoVisible);
        const string _PEDNOW14subpedCondPgtoObrigatoria = nameof(_PEDNOW14subpedCondPgtoObrigatoria);
        const string _PEDNOW14subpedCondPgtoPrimeiraOpc = nameof(_PEDNOW14subpedCondPgtoPrimeiraOpc);
        const string _PEDNOW14subpedCondPgtoCanSkipVlrMin = nameof(_PEDNOW14subpedCondPgtoCanSkipVlrMin);
        const string _PEDNOW14subpedPortadorVisible = nameof(_PEDNOW14subpedPortadorVisible);
        const string _PEDNOW14subpedSolicitarLiberacaoSaldoVisible = nameof(_PEDNOW14subpedSolicitarLiberacaoSaldoVisible);
        const string _PEDNOW14faturamentoUsarDataFat = nameof(_PEDNOW14faturamentoUsarDataFat);
        const string _PEDNOW14diadoFatIntervalo = nameof(_PEDNOW14diadoFatIntervalo);
        /// <summary>
        /// Integer settings for the order filter; the other names are read as flags or decimals.
        /// </summary>
        const string _PEDCON14subpedFatLiqFiltraOrdemLibOrd = nameof(_PEDCON14subpedFatLiqFiltraOrdemLibOrd);
        const string _PEDCON14subpedFatLiqFiltraOrdemNTitVencLibera = nameof(_PEDCON14subpedFatLiqFiltraOrdemNTitVencLibera);
        /// <summary>
        /// Decimal fallback minimum installment value when no representative sets one.
        /// </summary>
        const string _PED14mobMinValPrestRepres = nameof(_PED14mobMinValPrestRepres);
        const string _ORCNOW14subpedCondPgtoVisible = nameof(_ORCNOW14subpedCondPgtoVisible);
        const string _ORCNOW14subpedCondPgtoObrigatoria = nameof(_ORCNOW14subpedCondPgtoObrigatoria);
        const string _ORCNOW14subpedCondPgtoPrimeiraOpc = nameof(_ORCNOW14subpedCondPgtoPrimeiraOpc);
        const string _ORCNOW14subpedPortadorVisible = nameof(_ORCNOW14subpedPortadorVisible);
        const string _ORCNOW14subpedSolicitarLiberacaoSaldoVisible = nameof(_ORCNOW14subpedSolicitarLiberacaoSaldoVisible);
        const string _ORCNOW14faturamentoUsarDataFat = nameof(_ORCNOW14faturamentoUsarDataFat);
        const string _ORCNOW14diadoFatIntervalo = nameof(_ORCNOW14diadoFatIntervalo);
        const string _ORC14mobMinValPrestRepres = nameof(_ORC14mobMinValPrestRepres);
        // Lock names and the value format.
        const string _KeyCondPgtoItemsSource = nameof(_KeyCondPgtoItemsSource);
        /// <summary>
        /// Names passed to db.Lock and Property.Get, one per property or command.
        /// </summary>
        const string _KeyDataFatIsVisible = nameof(_KeyDataFatIsVisible);
        const string _KeySemanaFatItemsSource = nameof(_KeySemanaFatItemsSource);
        const string _KeyANOMESItemsSource = nameof(_KeyANOMESItemsSource);
        const string _KeyOptFaturamentoOk = nameof(_KeyOptFaturamentoOk);
        /// <summary>
        /// Standard two-decimal number format used for VALORMIN in the warning.
        /// </summary>
        const string _FormatoValor = "N2";

        /// <summary>
        /// Week-of-month bits of UsarSemanaFaturamento.
        /// </summary>
        enum Semanas : uint { Um = 1, Dois = 2, Tres = 4, Quatro = 8, Cinco = 16 }

        /// <summary>
        /// Labels for the week and year-month lists; the week 1 to 3 generic labels come from
        /// resources, the rest are composite formats applied to a DateTime.
        /// </summary>
        static class _ped
        {
            internal static class _Faturamento
            {
                internal static string sem1_no_mes => AppResources.semana1;
                internal static string sem2_no_mes => AppResources.semana2;
                internal static string sem3_no_mes => AppResources.semana3;
                /// <summary>
                /// {0:MM/yyyy} renders the tested month as two-digit month and four-digit year.
                /// </summary>
                internal const string sem1_do_mes = "1ª semana de {0:MM/yyyy}";
                internal const string sem2_do_mes = "2ª semana de {0:MM/yyyy}";
                internal const string sem3_do_mes = "3ª semana de {0:MM/yyyy}";
                internal const string sem4_do_mes = "4ª semana de {0:MM/yyyy}";
                internal const string sem5_do_mes = "5ª semana de {0:MM/yyyy}";
                internal const string anomesonly_xxxx_xx = "{0:yyyy/MM}";
            }
        }

        /// <summary>
        /// Task completed true after OK saved the options, false after Cancel or back.
        /// </summary>
        public Task<bool> Result()
        {
            return _cs.Task;
        }
    }
}
