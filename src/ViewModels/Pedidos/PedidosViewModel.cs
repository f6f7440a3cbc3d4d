/*
 * Lists orders and quotes for the current user, runs the commands on them, and can act as a modal
 * picker that returns one chosen order. DataSource builds the list asynchronously under the
 * PEDIDO_GERAL property key. It reads the B2B service for B2B quotes and otherwise the local
 * SQLite database, using assembled query fragments. It then narrows the rows in memory by the
 * modal day window, the filter and the search text, and sorts them by PRIORIDADE and then CODIGO.
 * Refresh, search, filter and delete all invalidate that same key to reload. Each command takes
 * the tap lock first, so a second tap is ignored while one runs. For picking, call
 * EscolhePedidoImportar before the list loads and then await Result, which ItemTapped or Cancelar
 * completes.
 */
using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.IoC;
using commerce.Infrastructure.SQLite;
using commerce.Models.Sistema;
using commerce.Resources;
using commerce.Services;
using commerce.Services.Messages;
using commerce.Services.Platform.Device;
using commerce.Util;
using commerce.ViewModels.Services;
using commerce.ViewModels.Sistema;
using Nextdata.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using commerce.Terminal;
using commerce.Common;
using ConfiguracaoConsts = commerce.Terminal.TerminalParams;

namespace commerce.ViewModels.Pedidos
{
    public class PedidosViewModel : Base
    {
        /// <summary>
        /// Set to the tapped item on every ItemTapped, in both modal and normal mode, before any
        /// navigation.
        /// </summary>
        internal PedidoGeral mpLClickedPedGeral;

        /// <summary>
        /// Null means every order type is listed. A value narrows both the list query and
        /// GetPedidoGeral to that type.
        /// </summary>
        private TipoPedido? miTipoPedido;

        /// <summary>
        /// Criteria from the filter page. It stays null until the user confirms a filter, and while
        /// null no filter clauses run.
        /// </summary>
        private PedidosFiltroViewModel.Filtro Filter;

        /// <summary>
        /// Created only by EscolhePedidoImportar. ItemTapped completes it with the chosen order and
        /// Cancelar completes it with null.
        /// </summary>
        private TaskCompletionSource<PedidoGeral> mtcsPedidoEscolhido;

        public PedidosViewModel(TipoPedido? tipoPedido = null)
        {
            NovoCommand = new Command(Novo);
            EditarCommand = new Command(Editar);
            ApagarCommand = new Command(Apagar);
            DetalhesCommand = new Command(Detalhes);
            CancelarCommand = new Command(Cancelar);
            LegendaCommand = new Command(Legenda);
            RefreshCommand = new Command(Refresh);
            SearchCommand = new Command(DataSourceSearch);
            FiltroCommand = new Command(_FiltroCommand);
            // A null argument leaves miTipoPedido unset, so the screen covers all types.
            if (tipoPedido.HasValue)
                miTipoPedido = tipoPedido;
            // Set after miTipoPedido because the plural label depends on the order type.
            Title = LabelPedidoPlural;
        }

        /// <summary>
        /// True for a null type and for every type except the two quote types. For example, null or
        /// PedidoPalm gives true, and OrcamentoB2B gives false.
        /// </summary>
        private bool mbIsPedido { get { return (miTipoPedido != TipoPedido.Orcamento && miTipoPedido != TipoPedido.OrcamentoB2B); } }

        /// <summary>
        /// Orders and B2B quotes use fixed resource texts. Plain quotes use the configured entity
        /// label, and a null, empty or whitespace-only label falls back to the Orcamento resource.
        /// </summary>
        public string LabelPedido
        {
            get
            {
                if (mbIsPedido)
                    return AppResources.Pedido;

                if (miTipoPedido == TipoPedido.OrcamentoB2B)
                    return AppResources.OrcamentoB2B;

                string label = TerminalParams.Instance.getString(ConfiguracaoConsts.Label_EntidadePedido);
                if (!string.IsNullOrWhiteSpace(label))
                    return label;
                else
                    return AppResources.Orcamento;
            }
        }

        /// <summary>
        /// Plural form of LabelPedido, with the same order of choices and the same blank-label
        /// fallback.
        /// </summary>
        public string LabelPedidoPlural
        {
            get
            {
                if (mbIsPedido)
                    return AppResources.pedidos;

                if (miTipoPedido == TipoPedido.OrcamentoB2B)
                    return AppResources.OrcamentosB2B;

                string label = TerminalParams.Instance.getString(ConfiguracaoConsts.Label_EntidadePedidoPlural);
                if (!string.IsNullOrWhiteSpace(label))
                    return label;
                else
                    return AppResources.Orcamentos;
            }
        }

        /// <summary>
        /// Reads the GPS requirement that matches the kind of entity on screen, the order flag or
        /// the quote flag, and defaults to false when the setting is absent.
        /// </summary>
        private bool mbExigeGpsEntreTentativas { get { return (TerminalParams.Instance.getBoolean(mbIsPedido ? ConfiguracaoConsts.Pedido_ExigirGPS : ConfiguracaoConsts.Orcamento_ExigirGPS, false)); } }

        /// <summary>
        /// Hidden for B2B quotes, in picker mode, when sales off the route are on but commercial
        /// proposals on the route are not, and when order inactivation is on. Novo repeats these
        /// terminal checks, except the modal and B2B ones, and explains each refusal in an alert.
        /// </summary>
        public bool NovoIsVisible
        {
            get
            {
                return (miTipoPedido != TipoPedido.OrcamentoB2B &&
                        !mbModalPage &&
                        (!TerminalParams.Instance.getBoolean(ConfiguracaoConsts.VendaForaRota, false) || TerminalParams.Instance.getBoolean(ConfiguracaoConsts.Rota_PropostaComercial, false)) &&
                        !TerminalParams.Instance.getBoolean(ConfiguracaoConsts.Ped_InativarPedidos, false));
            }
        }

        public Command NovoCommand { get; private set; }

        private async void Novo()
        {
            if (AcquireTapLock())
            {
                // Every check runs even after an earlier one fails, so several alerts can appear
                // in sequence before creation is refused.
                bool lbPermiteNovo = true;
                if (TerminalParams.Instance.getBoolean(ConfiguracaoConsts.VendaForaRota, false) && !TerminalParams.Instance.getBoolean(ConfiguracaoConsts.Rota_PropostaComercial, false))
                {
                    lbPermiteNovo = false;
                    await base.DisplayAlert(AppResources.Atencao, string.Format(AppResources.NaoPermOrcForaRota, LabelPedido.ToLower()), AppResources.Ok);
                }
                // A missing GPS position blocks creation only when the matching GPS setting is on.
                if (mbExigeGpsEntreTentativas && commerce.Models.Sistema.App.Current.Coords == null)
                {
                    lbPermiteNovo = false;
                    await base.DisplayAlert(AppResources.Atencao, string.Format(AppResources.NaoPermPedSemGPS, LabelPedido.ToLower()), AppResources.Ok);
                }
                if (TerminalParams.Instance.getBoolean(ConfiguracaoConsts.Ped_InativarPedidos, false))
                {
                    lbPermiteNovo = false;
                    await base.DisplayAlert(AppResources.Atencao, string.Format(AppResources.NaoPermPedForaRota, LabelPedido), AppResources.Ok);
                }
                if (lbPermiteNovo)
                {
                    // The flag is true only for the plain Orcamento type. A null type, with all
                    // types listed, therefore creates an order.
                    ReturnMessage retorno = await SendToServer.CriarPedidoNovo((miTipoPedido == TipoPedido.Orcamento));
                    // A null reply is treated as success, and only an explicit failure shows its
                    // message.
                    if (retorno != null && !retorno.Success)
                        await this.DisplayAlert(AppResources.Atencao, retorno.Message, AppResources.Ok);
                }
                ReleaseTapLock();
            }
        }

        public Command EditarCommand { get; private set; }

        private async void Editar(object arg)
        {
            if (AcquireTapLock())
            {
                // The argument must be a PedidoGeral. The second argument is true for both quote
                // types.
                ReturnMessage retorno = await SendToServer.EditarPedido(((PedidoGeral)arg).ID_PEDIDO, !mbIsPedido);
                if (retorno != null && !retorno.Success)
                    await this.DisplayAlert(AppResources.Atencao, retorno.Message, AppResources.Ok);
                ReleaseTapLock();
            }
        }

        public Command ApagarCommand { get; private set; }

        private async void Apagar(object arg)
        {
            if (AcquireTapLock())
            {
                // Deleting while a sync runs is refused, and the lock is released before the early
                // return.
                if (DataSync.Instance.IsRunning)
                {
                    await DependencyService.Get<IMessageServices>().DisplayAlert(AppResources.msgAlertTitle, AppResources.AguardarSinc, AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }

                PedidoGeral pedGeral = arg as PedidoGeral;
                if (pedGeral == null)
                    throw new ArgumentNullException(PedidoGeralConsts.PARAM_PEDIDO, PedidoGeralConsts.MSG_PEDIDO_NULO);

                DB.PEDIDO ped = null;
                // Count query for the current order table. The other branches pick the count query
                // for their own table.
                string sqlCountItens = Consts.Sql.PedidoItens.CountItensPedido;
                int itensCount = 0;

                SQLiteAsyncConnection conn = commerce.Util.Database.GetAsyncConnection(false);
                // Each order type lives in its own table, so the lookup and the item count must
                // use the matching entity and query. Both quote types read from ORCAMENT.
                switch (pedGeral.TIPO_PEDIDO)
                {
                    case TipoPedido.PedidoPalm:
                        ped = await conn.FindAsync<DB.PEDIDO>(pedGeral.ID_PEDIDO);
                        itensCount = await conn.ExecuteScalarAsync<int>(sqlCountItens, ped.PEDIDO_ID);
                        break;

                    case TipoPedido.PedidoAnt:
                        ped = await conn.FindAsync<DB.PEDIDO_ANT>(pedGeral.ID_PEDIDO);
                        itensCount = await conn.ExecuteScalarAsync<int>(Consts.Sql.PedidoItens.CountItensPedidoAnt, ped.PEDIDO_ID);
                        break;

                    case TipoPedido.PedidoPnd:
                        ped = await conn.FindAsync<DB.PEDIDO_PND>(pedGeral.ID_PEDIDO);
                        itensCount = await conn.ExecuteScalarAsync<int>(Consts.Sql.PedidoItens.CountItensPedidoPnd, ped.PEDIDO_ID);
                        break;

                    case TipoPedido.Orcamento:
                        ped = await conn.FindAsync<ORCAMENT>(pedGeral.ID_PEDIDO);
                        itensCount = await conn.ExecuteScalarAsync<int>(Consts.Sql.PedidoItens.CountItensOrcamento, ped.PEDIDO_ID);
                        break;

                    case TipoPedido.OrcamentoB2B:
                        ped = await conn.FindAsync<ORCAMENT>(pedGeral.ID_PEDIDO);
                        itensCount = await conn.ExecuteScalarAsync<int>(Consts.Sql.PedidoItens.CountItensOrcamento, ped.PEDIDO_ID);
                        break;
                }
                // A type with no case, or a missing row, leaves ped null and ends in this
                // exception.
                if (ped == null)
                    throw new Exception(string.Format(AppResources.ProblemaRecuperarPedido));

                // The count chooses the wording: exactly 1 uses the singular text, while 0 or 2
                // and more use the plural. The action runs only when the user confirms with Ok.
                if (await base.DisplayAlert(AppResources.Atencao, string.Format((itensCount == 1 ? AppResources.RemoverPedidoSingular : AppResources.RemoverPedidoPlural), LabelPedido.ToLower(), itensCount), AppResources.Ok, AppResources.Cancelar))
                {
                    // The lost-sale path applies only to orders, not quotes, and only when both
                    // the off-route sale setting and the agenda no-sale release setting are on.
                    if (mbIsPedido && TerminalParams.Instance.getBoolean(ConfiguracaoConsts.VendaForaRota, false) && TerminalParams.Instance.getBoolean(ConfiguracaoConsts.Agenda_LiberarNaoVenda, false))
                    {
                        // Matches today's visit of the order. A visit is relinked only when that
                        // match succeeds; otherwise the lost-sale record is not written.
                        DateTime hoje = DateTime.Today, amanha = hoje.AddDays(1);
                        // The range from today's midnight up to, but not including, tomorrow's
                        // midnight matches any time of day on today's date.
                        VISITA visita = await conn.FindAsync<VISITA>(f => f.DATA >= hoje && f.DATA < amanha && f.ID_PEDIDO == ped.PEDIDO_ID);
                        if (visita != null)
                        {
                            // Records the deletion as a lost sale for the order's client, stamped
                            // with the current time.
                            PEDIDO_NEG pedneg = new PEDIDO_NEG
                            {
                                DATA = DateTime.Now,
                                ID_CLIENTE = ped.ID_CLIENTE,
                                MOTIVO = AppResources.ExcluidoNaTelaDePedidos
                            };
                            // Position fields are filled only when a GPS fix exists, and otherwise
                            // keep their defaults.
                            if (commerce.Models.Sistema.App.Current.Coords != null)
                            {
                                pedneg.LATITUDE = commerce.Models.Sistema.App.Current.Coords.Latitude;
                                pedneg.LONGITUDE = commerce.Models.Sistema.App.Current.Coords.Longitude;
                                pedneg.LATLONGPREC = commerce.Models.Sistema.App.Current.Coords.Accuracy;
                            }
                            // The record is inserted before the visit is updated to point at its
                            // id.
                            await conn.InsertAsync(pedneg);
                            // Unlinks the visit from the deleted order and links it to the new
                            // lost-sale record with state "N".
                            visita.ID_PEDIDO = Guid.Empty;
                            visita.ID_PEDIDONEG = pedneg.PEDIDO_NEG_ID;
                            visita.ESTADO = "N";
                            await conn.UpdateAsync(visita);
                            pedneg = null;
                        }
                        visita = null;
                    }
                    // The delete and send call is not awaited, so the list refresh below can run
                    // before the deletion finishes.
                    SendToServer.DeletaPedidoeEnvia(ped.PEDIDO_ID, !mbIsPedido);
                    RefreshDataSource();
                }
                ReleaseTapLock();
            }
        }

        public Command DetalhesCommand { get; private set; }

        private async void Detalhes(object arg)
        {
            if (AcquireTapLock())
            {
                // Copies this screen's label and modal flag onto the item before it is passed to
                // the details tab page.
                PedidoGeral p = arg as PedidoGeral;
                p.Title = LabelPedido;
                p.mbModalPage = mbModalPage;
                await base.PushModalAsync(PageName.PedidoTabPage, p);
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// The cancel button appears only when the list is open as a picker.
        /// </summary>
        public bool CancelarCommandIsVisible { get { return mbModalPage; } }

        public Command CancelarCommand { get; private set; }

        /// <summary>
        /// Closes the modal and completes the selection task with null, nothing chosen, as Back
        /// does. Like ItemTapped's modal path it keeps the tap lock, so Back during the pop cannot
        /// complete the task again.
        /// </summary>
        private async void Cancelar()
        {
            if (AcquireTapLock())
            {
                await PopModalAsync();
                this.mtcsPedidoEscolhido.SetResult(null);
            }
        }

        public Command LegendaCommand { get; private set; }

        private async void Legenda(object arg)
        {
            if (AcquireTapLock())
            {
                // Builds the legend for the order status icons. Two fixed entries come first, then
                // one entry for each status row in TPPEDIDOSTATUS.
                List<LegendaVM.Legenda> legendas = new List<LegendaVM.Legenda>();

                List<TPPEDIDOSTATUS> liPedidoStatus = await commerce.Util.Database.GetAsyncConnection(false).Table<TPPEDIDOSTATUS>().ToListAsync();

                legendas.Add(new LegendaVM.Legenda
                {
                    IMAGEM = ImageSource.FromFile(StyleConsts.StatusNaoEnviado),
                    TITULO = AppResources.PedidoNaoTransmitido
                });
                legendas.Add(new LegendaVM.Legenda
                {
                    IMAGEM = ImageSource.FromFile(StyleConsts.StatusPendente),
                    TITULO = AppResources.PedidoPendente
                });

                foreach (TPPEDIDOSTATUS status in liPedidoStatus)
                {
                    // The order of the tests matters because the ranges overlap. Id 21 is tested
                    // before the range of 20 and above, so it gets the supervisor-approved icon.
                    // An id of 25 falls into the 20 to 29 range and shows the sent icon under the
                    // fixed invoiced title instead of its own description.
                    long statusId = status.TPPEDIDOSTATUS_ID.ToLong();
                    if (statusId >= 80)
                    {
                        legendas.Add(new LegendaVM.Legenda
                        {
                            IMAGEM = ImageSource.FromFile(StyleConsts.StatusAprovadoSupervisor),
                            TITULO = status.DESCRICAO
                        });
                    }
                    else if (statusId == 21)
                    {
                        legendas.Add(new LegendaVM.Legenda
                        {
                            IMAGEM = ImageSource.FromFile(StyleConsts.StatusAprovadoSupervisor),
                            TITULO = status.DESCRICAO
                        });
                    }
                    else if (statusId >= 30)
                    {
                        legendas.Add(new LegendaVM.Legenda
                        {
                            IMAGEM = ImageSource.FromFile(StyleConsts.StatusNovoIncompleto),
                            TITULO = status.DESCRICAO
                        });
                    }
                    else if (statusId >= 20)
                    {
                        legendas.Add(new LegendaVM.Legenda
                        {
                            IMAGEM = ImageSource.FromFile(StyleConsts.StatusEnviado),
                            TITULO = AppResources.PedidoFaturado
                        });
                    }
                    else if (statusId == 10)
                    {
                        legendas.Add(new LegendaVM.Legenda
                        {
                            IMAGEM = ImageSource.FromFile(StyleConsts.StatusCancelado),
                            TITULO = status.DESCRICAO
                        });
                    }
                    else if (statusId > 10)
                    {
                        legendas.Add(new LegendaVM.Legenda
                        {
                            IMAGEM = ImageSource.FromFile(StyleConsts.StatusNovoIncompleto),
                            TITULO = status.DESCRICAO
                        });
                    }
                    else if (statusId == 4)
                    {
                        legendas.Add(new LegendaVM.Legenda
                        {
                            IMAGEM = ImageSource.FromFile(StyleConsts.StatusCompleto),
                            TITULO = status.DESCRICAO
                        });
                    }
                    else
                    {
                        legendas.Add(new LegendaVM.Legenda
                        {
                            IMAGEM = ImageSource.FromFile(StyleConsts.StatusPendente),
                            TITULO = status.DESCRICAO
                        });
                    }
                }

                LegendaVM vm = new LegendaVM(legendas, false, true, false);
                await PushModalAsync(PageName.Legendas, vm);
                ReleaseTapLock();
            }
        }

        public bool mbOptCotacao_SupervisorAutCot { get { return TerminalParams.Instance.getBoolean(ConfiguracaoConsts.OptCotacao_SupervisorAutCot, false); } }

        public ObservableCollection<PedidoGeral> DataSource
        {
            get
            {
                // The loader is registered under the PEDIDO_GERAL key. Invalidating that key from
                // Refresh, search, filter or delete runs it again. The two busy flags are raised
                // at the start and cleared at the end.
                return base.Property.Get(async () =>
                {
                    IsPullToRefresh = true;
                    IsLoading = true;
                    ObservableCollection<PedidoGeral> result = null;

                    Guid repId = TerminalParams.Instance.getLong(TerminalParams.ID_USUARIO).ToGuid();
                    IEnumerable<PedidoGeral> mvCollection = null;

                    // B2B quotes come from the remote service, not from SQLite. The result is kept
                    // in the static Pedidos_B2B.
                    if (miTipoPedido.HasValue && miTipoPedido.Value == TipoPedido.OrcamentoB2B)
                    {
                        Pedidos_B2B = await B2BService.GetOrders();

                        // With no service result, the empty-list text is shown and null is
                        // returned. IsPullToRefresh is left set in this case.
                        if (Pedidos_B2B == null)
                        {
                            EmptyListHeaderTemplate = AppResources.EmptyList;
                            IsLoading = false;
                            return null;
                        }

                        mvCollection = Pedidos_B2B.PEDIDO_GERAL;
                    }
                    else
                    {
                        SQLiteAsyncConnection database = commerce.Util.Database.GetAsyncConnection(false);
                        string sql, deviceId = null;
                        // With no fixed type, a structured query is assembled from a base, a
                        // condition and an ordering fragment.
                        if (!miTipoPedido.HasValue)
                        {
                            string strBase = Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__Base;
                            string strCondition = Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__ConditionDefault;
                            string strOrdenamento = Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__OrdenamentoDefault;
                            // Adds a quote-specific condition only in picker mode with telesales
                            // quotes on. Which fragment is used depends on whether telesales may
                            // approve discounts.
                            if (TerminalParams.Instance.getBoolean(ConfiguracaoConsts.Orcamento_Televendas, false) && mbModalPage)
                            {
                                if (TerminalParams.Instance.getBoolean(ConfiguracaoConsts.Televendas_AprovarDescontos, false))
                                {
                                    strCondition += Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__ConditionCondicaoOrcamentoTelevendas;
                                }
                                else
                                {
                                    strCondition += Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__ConditionOrcamentoTelevendasSemPermissao;
                                }

                            }
                            // Fills the three fragments into the structured template in the order
                            // base, condition, ordering.
                            sql = string.Format(Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__BaseComWhereEstruturado, strBase, strCondition, strOrdenamento);
                        }
                        else
                        {
                            // For a fixed type the supervisor fragment is always appended. The device
                            // filter is added only when viewing other representatives' orders is
                            // disabled and a device id is configured.
                            sql = Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__TipoPedido + Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__SupervisorComSubordinados;
                            if (!TerminalParams.Instance.getBoolean(ConfiguracaoConsts.Rep_VisualizarPedidosOutros, false))
                            {
                                if (!string.IsNullOrEmpty(UserConfig.Instance.getString(ConfiguracaoConsts.Device_Id)))
                                {
                                    IDevice device = Resolver.Resolve<IDevice>();
                                    sql += Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__TipoPedidoPedidoEOrcamentoParaDevice;
                                    // When deviceId stays null, no device filter fragment is in
                                    // the SQL, so the null value of the third parameter is not
                                    // used.
                                    deviceId = device.Id;
                                }
                            }
                        }

                        // The closing fragment is appended on both branches, after any device
                        // filter.
                        sql += Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__end;

                        // Values go as parameters: ?1 the representative, ?2 the order type, ?3 the device.
                        List<PedidoGeral> liPedidoGeral = await database.QueryAsync<PedidoGeral>(sql, repId, (int?)miTipoPedido, deviceId);

                        mvCollection = liPedidoGeral;
                    }

                    // The day window applies only in picker mode, and a day count of 0 turns it
                    // off.
                    if (mbModalPage && Qtd_Pedido != 0)
                    {
                        mvCollection = mvCollection.Where(_FilterWhereDateOrderNumbe);
                    }

                    if (Filter != null)
                    {
                        // Only criteria that are set become predicates. A row must pass every one
                        // of them, and an empty list lets every row through, because TrueForAll on
                        // an empty list returns true.
                        List<Func<PedidoGeral, bool>> whereClauses = new List<Func<PedidoGeral, bool>>();

                        // Guid.Empty in a Guid criterion means "any".
                        if (Filter.Situacao != Guid.Empty)
                            whereClauses.Add(_FilterWhereStatusEquals);

                        if (Filter.Cliente != Guid.Empty)
                            whereClauses.Add(_FilterWhereClienteEquals);

                        if (Filter.Holding != Guid.Empty)
                            whereClauses.Add(_FilterWhereHoldingEquals);

                        // A null date bound means the range is open on that side.
                        if (Filter.DataIni != null)
                            whereClauses.Add(_FilterWhereDataIniMin);

                        if (Filter.DataFim != null)
                            whereClauses.Add(_FilterWhereDatafinMax);

                        if (Filter.DataFatIni != null)
                            whereClauses.Add(_FilterWhereDataFatIniMin);

                        if (Filter.DataFatFim != null)
                            whereClauses.Add(_FilterWhereDataFatFinMax);

                        mvCollection = mvCollection.Where((x) => whereClauses.TrueForAll(y => y.Invoke(x)));
                    }

                    // An empty or null search term skips text matching.
                    if (!string.IsNullOrEmpty(Search))
                    {
                        mvCollection = mvCollection.Where(_SearchFilterWhere);
                    }
                    // Sorting is by PRIORIDADE ascending first. The CODIGO value read by
                    // reflection breaks ties, in descending order while mbEmOrdemDeExibicao is
                    // true.
                    if (mbEmOrdemDeExibicao)
                        result = new ObservableCollection<PedidoGeral>(mvCollection.OrderBy(x => x.PRIORIDADE).ThenByDescending(x => GetPedidoGeralPropertyValue(x)));
                    else
                        result = new ObservableCollection<PedidoGeral>(mvCollection.OrderBy(x => x.PRIORIDADE).ThenBy(x => GetPedidoGeralPropertyValue(x)));

                    // The empty-list text is set when, after all filters, no row remains.
                    EmptyListHeaderTemplate = (result.Any() ? string.Empty : AppResources.EmptyList);
                    IsLoading = false;
                    // Clears the pull-to-refresh flag for every case except B2B quotes.
                    if ((!miTipoPedido.HasValue) || (miTipoPedido.HasValue && miTipoPedido.Value != TipoPedido.OrcamentoB2B))
                        IsPullToRefresh = false;
                    return result;
                }, listener: null, Consts.Data.PedidoGeral.PEDIDO_GERAL);
            }
        }

        /// <summary>
        /// Reflection lookup of the CODIGO property done once per instance. It is used as the
        /// secondary sort key.
        /// </summary>
        private System.Reflection.PropertyInfo CampoPedidoOrdenacao = typeof(PedidoGeral).GetRuntimeProperty(PedidoGeralConsts.CAMPO_NUMERO_PEDIDO);
        private bool mbEmOrdemDeExibicao = true;
        /// <summary>
        /// Static, so it is shared by all instances and holds the last B2B load from any of them.
        /// </summary>
        internal static B2BPedido Pedidos_B2B { get; private set; }

        /// <summary>
        /// Returns null at once for Guid.Empty. Otherwise it runs a synchronous query under the
        /// named lock and returns the first match or null.
        /// </summary>
        public PedidoGeral GetPedidoGeral(Guid ID)
        {
            if (ID == Guid.Empty)
                return null;

            SQLiteConnectionWithLock conn = commerce.Util.Database.GetConnection(false);
            using (conn.Lock(Consts.Data.PedidoGeral.LOCK_PEDIDO_GERAL))
            {
                string sql = string.Empty;
                // Only a null type and the Orcamento type build a query here.
                if (!miTipoPedido.HasValue)
                {
                    sql += Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__Completo;
                    sql += Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__PorId;
                }
                else if (miTipoPedido.Value == TipoPedido.Orcamento)
                {
                    sql = Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__TipoPedidoOrcamento + Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__SupervisorOrcamento + Consts.Sql.CompactPedidoGeralQueryBuilder.CompactPedidoGeral__OrcamentoPorId;
                }
                // The parameters are, in order, the user id as a Guid, the order type and the
                // requested id.
                return conn.Query<PedidoGeral>(sql, TerminalParams.Instance.getLong(TerminalParams.ID_USUARIO).ToGuid(), (int?)miTipoPedido, ID).FirstOrDefault();
            }
        }

        public Command RefreshCommand { get; set; }

        private void Refresh()
        {
            // Invalidating the key makes DataSource load again on its next read.
            Property.Invalidate(Consts.Data.PedidoGeral.PEDIDO_GERAL);
        }

        private bool _isPullToRefresh = false;

        public bool IsPullToRefresh
        {
            get { return _isPullToRefresh; }
            set { SetProperty(ref _isPullToRefresh, value); }
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        private string _EmptyListHeaderTemplate = string.Empty;

        public string EmptyListHeaderTemplate
        {
            get { return _EmptyListHeaderTemplate; }
            set { SetProperty(ref _EmptyListHeaderTemplate, value); }
        }

        public Command FiltroCommand { get; set; }

        /// <summary>
        /// A null result from the filter page, meaning cancel, keeps the previous filter and does
        /// not reload. A confirmed filter replaces the old one and reloads.
        /// </summary>
        public async void _FiltroCommand()
        {
            if (AcquireTapLock())
            {
                PedidosFiltroViewModel filtro = new PedidosFiltroViewModel(Filter);
                var tmpFilter = await filtro.Result();
                if (tmpFilter != null)
                {
                    Filter = tmpFilter;
                    Property.Invalidate(Consts.Data.PedidoGeral.PEDIDO_GERAL);
                }
                ReleaseTapLock();
            }
        }

        private string _Search;

        public string Search
        {
            get { return _Search; }
            set
            {
                // Reloads only when the text really changes, because SetProperty reports whether
                // the value differed.
                if (SetProperty(ref _Search, value))
                    DataSourceSearch();
            }
        }

        public Command SearchCommand { get; set; }

        private void DataSourceSearch()
        {
            this.Property.Invalidate(Consts.Data.PedidoGeral.PEDIDO_GERAL);
        }

        public void RefreshDataSource()
        {
            Property.Invalidate(Consts.Data.PedidoGeral.PEDIDO_GERAL);
        }

        /// <summary>
        /// In picker mode the modal is popped first and the task is then completed with the item.
        /// The tap lock is not released on this path, so further taps do nothing while the page
        /// closes. In normal mode the item opens in the tab page with this screen's label.
        /// </summary>
        public async void ItemTapped(PedidoGeral item)
        {
            if (AcquireTapLock())
            {
                mpLClickedPedGeral = item;
                if (mbModalPage)
                {
                    await PopModalAsync();
                    this.mtcsPedidoEscolhido.SetResult(item);
                }
                else
                {
                    if (item != null)
                    {
                        item.Title = this.LabelPedido;
                        await PushAsync(PageName.PedidoTabPage, item);
                        ReleaseTapLock();
                    }
                }
            }
        }

        /// <summary>
        /// Pops the modal page without taking the tap lock and without completing the selection
        /// task.
        /// </summary>
        public async void CancelarToolBar()
        {
            await PopModalAsync();
        }

        /// <summary>
        /// True only after EscolhePedidoImportar. It affects button visibility, the telesales query
        /// conditions, the day window and how a tap is handled.
        /// </summary>
        public bool mbModalPage;
        /// <summary>
        /// The number of days back that picker mode shows. Zero disables the window.
        /// </summary>
        private int Qtd_Pedido;

        /// <summary>
        /// Must run before the list is first loaded and before Result is awaited. It sets picker
        /// mode, reads the day window from configuration and creates a new selection task each time
        /// it is called.
        /// </summary>
        public void EscolhePedidoImportar()
        {
            mbModalPage = true;
            Qtd_Pedido = TerminalParams.Instance.getInt(ConfiguracaoConsts.Norvitra_Qtd_Dias_Recuperar_Pedido);
            this.mtcsPedidoEscolhido = new TaskCompletionSource<PedidoGeral>();
        }

        public Task<PedidoGeral> Result()
        {
            // Returns null when EscolhePedidoImportar was never called.
            return this.mtcsPedidoEscolhido?.Task;
        }

        /// <summary>
        /// Keeps only rows dated strictly after now minus the day count. For example, with 30 days,
        /// an order from 31 days ago is dropped.
        /// </summary>
        private bool _FilterWhereDateOrderNumbe(PedidoGeral x) => x.DATA > DateTime.Now.AddDays(-Qtd_Pedido);

        /// <summary>
        /// Each predicate reads the current Filter when it runs, so it depends on the Filter that
        /// DataSource checked just before.
        /// </summary>
        private bool _FilterWhereStatusEquals(PedidoGeral x) => x.ID_TPPEDIDOSTATUS == Filter.Situacao;

        private bool _FilterWhereClienteEquals(PedidoGeral x) => x.ID_CLIENTE == Filter.Cliente;

        private bool _FilterWhereHoldingEquals(PedidoGeral x) => x.ID_CLIENTE_HOLDING == Filter.Holding;

        /// <summary>
        /// The date bounds are inclusive, so an order dated exactly on a bound is kept.
        /// </summary>
        private bool _FilterWhereDataIniMin(PedidoGeral x) => x.DATA >= Filter.DataIni;

        private bool _FilterWhereDatafinMax(PedidoGeral x) => x.DATA <= Filter.DataFim;

        private bool _FilterWhereDataFatIniMin(PedidoGeral x) => x.DATA_FAT >= Filter.DataFatIni;

        private bool _FilterWhereDataFatFinMax(PedidoGeral x) => x.DATA_FAT <= Filter.DataFatFim;

        /// <summary>
        /// Matches if the client name or business name contains the term, or if the code starts
        /// with it, ignoring case in the current culture. For example, "12" matches code "1234" but
        /// not "5123". A null CODIGO counts as empty.
        /// </summary>
        private bool _SearchFilterWhere(PedidoGeral x) => x.CLIENTE_NOME.IndexOf(Search, StringComparison.CurrentCultureIgnoreCase) >= 0
                                                            || x.CLIENTE_RSOCIAL.IndexOf(Search, StringComparison.CurrentCultureIgnoreCase) >= 0
                                                                || (x.CODIGO ?? string.Empty).StartsWith(Search, StringComparison.CurrentCultureIgnoreCase);

        /// <summary>
        /// Returns the boxed CODIGO value, which the LINQ sort compares with the default comparer.
        /// </summary>
        private object GetPedidoGeralPropertyValue(PedidoGeral x) => CampoPedidoOrdenacao.GetValue(x, null);
    }

    /// <summary>
    /// Text constants used by the view model's argument checks and sorting.
    /// </summary>
    internal static class PedidoGeralConsts
    {
        /// <summary>
        /// The parameter name and message used for the exception when Apagar receives something
        /// that is not a PedidoGeral.
        /// </summary>
        public const string PARAM_PEDIDO = "pedido";
        public const string MSG_PEDIDO_NULO = "Pedido nulo";
        /// <summary>
        /// Order-number property of PedidoGeral that breaks ties in the list order.
        /// </summary>
        public const string CAMPO_NUMERO_PEDIDO = nameof(PedidoGeral.CODIGO);
    }
}
