/*
 * Drives the route screen: a main list of clients coloured by today's visit state and a list of
 * extra visits, with actions to open, close or order on a visit. ItemsSourceClientes raises three
 * events: the prepare handler fills ProximoCliente, visitados, agendados and the visit counters
 * under a database lock; the query handler turns the filter dictionary and search text into SQL;
 * and the create-object handler wraps each CLIENTE in a VisitaViewModel, reading that shared
 * state. The extra-visit list comes from Property.Get and is rebuilt whenever its filter, order or
 * the visits change. A tapped row opens an action picker; the order and visit paths check for a
 * running sync, the unsynced-visit limit and the GPS fix before they create or load a VISITA. A
 * tap lock stops a second tap from starting another action while one is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using commerce.Services;
using commerce.Util;
using commerce.Terminal;
using Acr.UserDialogs;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using System.Text.RegularExpressions;
using commerce.DB;
using commerce.ViewModels.Sistema;
using commerce.Helpers;
using commerce.Infrastructure;
using commerce.Models.Rotas;
using commerce.ViewModels.Clientes;
using commerce.Models.Sistema;
using Nextdata.Extensions;
using Nextdata.Extensions.Linq;
using commerce.Infrastructure.SQLite;
using commerce.Pages.Clientes;
using commerce.Pages.Pedidos;
using commerce.ViewModels.Pedidos;
using commerce.Resources;
using commerce.Common;

namespace commerce.ViewModels.Rotas
{
    public partial class Zonas : Base
    {
        #region Propriedades

        /// <summary>
        /// These four commands are created in the constructor; the two tap commands expect
        /// ItemTappedEventArgs whose Item is a VisitaViewModel.
        /// </summary>
        public ICommand FiltroCommand { get; set; }
        public ICommand LegendasCommand { get; set; }
        public ICommand VisitasTappedCommand { get; set; }
        public ICommand VisitasExtrasTappedCommand { get; set; }

        /// <summary>
        /// Free-text search for the main list; OnQuery reads it on each query, and the public
        /// setter starts that query.
        /// </summary>
        private string _ItemSourceClientesFilter;
        /// <summary>
        /// Base ORDER BY for the main list; OnQuery appends FIELD.clie_query_orderby_hide_visits to
        /// it when ItemSourceClientesHideVisits is true.
        /// </summary>
        private string ItemSourceClientesOrderBy = FIELD.clie_query_orderby;
        /// <summary>
        /// The daily target from K.NUM_VISITAS_DIA minus the visits counted today. There is no
        /// clamp, so more visits than the target gives a negative number (target 12, 14 visits
        /// gives -2).
        /// </summary>
        public long VisitasRestantes { get; private set; }
        /// <summary>
        /// Counted in OnPrepareQuery after SQL_ATUALIZA_VISITAS runs;
        /// verificaLimiteVisitasSemSincronismo compares it with K.NUM_MAX_VISITAS_SEM_SINC.
        /// </summary>
        public long VisitasNaoSincronizadas { get; private set; }
        /// <summary>
        /// Set only in OnPrepareQuery and not cleared there. If the stored id finds no client, the
        /// previous value is kept, and the first-client-of-route fallback runs only while this is
        /// still null.
        /// </summary>
        public CLIENTE ProximoCliente;

        /// <summary>
        /// Both sets are rebuilt in OnPrepareQuery from today's window. Lookups wrap the id in a
        /// new Tuple, so they rely on Infrastructure.Tuple&lt;Guid&gt; comparing by value.
        /// </summary>
        HashSet<Infrastructure.Tuple<Guid>> visitados;
        HashSet<Infrastructure.Tuple<Guid>> agendados;
        /// <summary>
        /// Each assignment, one keystroke included, runs a new query of the main list through
        /// Requery.
        /// </summary>
        public string ItemSourceClientesFilter
        {
            get { return _ItemSourceClientesFilter; }
            set
            {
                SetProperty(ref _ItemSourceClientesFilter, value, nameof(ItemSourceClientesFilter));
                ItemsSourceClientes.Requery();
            }
        }

        /// <summary>
        /// Keys chosen on the filter page, with Guid values except K.CIDADE, which holds a string.
        /// It stays null until the first filter, and OnQuery treats null or empty as no filter.
        /// </summary>
        private Dictionary<string, object> ItemSourceClientesParams = null;

        /// <summary>
        /// When true, OnQuery extends the order clause.
        /// </summary>
        private bool ItemSourceClientesHideVisits = false;


        /// <summary>
        /// Main client list; the handlers wired in the constructor build its SQL and turn each
        /// CLIENTE row into a VisitaViewModel.
        /// </summary>
        private DataSource<VisitaViewModel, CLIENTE> _ItemsSourceClientes = new DataSource<VisitaViewModel, CLIENTE>();
        public DataSource<VisitaViewModel, CLIENTE> ItemsSourceClientes
        {
            get { return _ItemsSourceClientes; }
            private set { _ItemsSourceClientes = value; }
        }

        /// <summary>
        /// The handlers are attached here, before any Requery can run, so the first query already
        /// goes through OnPrepareQuery, OnQuery and OnCreateObject.
        /// </summary>
        public Zonas()
        {
            VisitasTappedCommand = new Command(VisitasTappedCommand_Task);
            VisitasExtrasTappedCommand = new Command(VisitasExtrasTappedCommand_Task);
            LegendasCommand = new Command(VisitasLegendas);
            FiltroCommand = new Command(VisitasFiltro);
            AddVisitaExtraCommand = new Command(AddVisitaExtraCommand_Task);
            OrdenarVisitaExtraCommand = new Command(OrdenarVisitaExtraCommand_Task);
            ItemsSourceClientes.OnPrepareQuery += OnPrepareQuery_ItemsSourceClientes;
            ItemsSourceClientes.OnCreateObject += OnCreateObject_ItemsSourceClientes;
            ItemsSourceClientes.OnQuery += OnQuery_ItemsSourceClientes;
        }

        /// <summary>
        /// Row tap in the main list. Passing false makes the order paths create a new VISITA
        /// through CriaVisita rather than load one. An args that is not ItemTappedEventArgs leaves
        /// ev null, and the next line throws.
        /// </summary>
        async void VisitasTappedCommand_Task(Object args)
        {

            if (AcquireTapLock())
            {
                var ev = args as ItemTappedEventArgs;
                VisitaViewModel v = (VisitaViewModel)ev.Item;
                RotasSelectAction rsa = new RotasSelectAction();
                rsa.LoadCommands(v);
                var result = await rsa.Result();
                switch (result)
                {
                    case RotasSelectAction.AcaoSelecionada.Detalhes:
                        await ((App)Xamarin.Forms.Application.Current).PushAsync(new ClienteTabPage(v.ID_CLIENTE.CLIENTE_ID));
                        break;
                    case RotasSelectAction.AcaoSelecionada.Pedido:
                        await VisitaAgendadaFazerPedido(v, false);
                        break;
                    case RotasSelectAction.AcaoSelecionada.Pedidoneg:
                        await VisitaAgendadaFazerPedidoNeg(v, false);
                        break;
                    case RotasSelectAction.AcaoSelecionada.VisitaAbrir:
                        await ZonaIniciarVisita(v);
                        break;
                    case RotasSelectAction.AcaoSelecionada.VisitaFechar:
                        await ZonaCancelarVisita(v);
                        break;
                    default:

                        break;
                }


                // The lock is released only after the chosen action has finished, so taps made
                // during a dialog or page are ignored.
                ReleaseTapLock();
            }
        }


        /// <summary>
        /// Same picker as the main list, but passing true makes the order paths load the existing
        /// VISITA by ID_VISITA through CarregaVisitaExtra instead of inserting a new one.
        /// </summary>
        async void VisitasExtrasTappedCommand_Task(Object args)
        {
            if (AcquireTapLock())
            {
                var ev = args as ItemTappedEventArgs;
                VisitaViewModel v = (VisitaViewModel)ev.Item;
                RotasSelectAction rsa = new RotasSelectAction();
                rsa.LoadCommands(v);
                var result = await rsa.Result();
                switch (result)
                {
                    case RotasSelectAction.AcaoSelecionada.Detalhes:
                        await ((App)Xamarin.Forms.Application.Current).PushAsync(new ClienteTabPage(v.ID_CLIENTE.CLIENTE_ID));
                        break;
                    case RotasSelectAction.AcaoSelecionada.Pedido:
                        await VisitaAgendadaFazerPedido(v, true);
                        break;
                    case RotasSelectAction.AcaoSelecionada.Pedidoneg:
                        await VisitaAgendadaFazerPedidoNeg(v, true);
                        break;
                    case RotasSelectAction.AcaoSelecionada.VisitaAbrir:
                        await ZonaIniciarVisita(v);
                        break;
                    case RotasSelectAction.AcaoSelecionada.VisitaFechar:
                        await ZonaCancelarVisita(v);
                        break;
                    default:

                        break;
                }


                ReleaseTapLock();
            }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Builds the legend. Each entry is offered only when its K.LEGENDA_ flag is nonzero, and
        /// legenda_add also drops it when its colour is zero, so the list can end up empty. Entries
        /// keep the order written here.
        /// </summary>
        void VisitasLegendas()
        {
            List<commerce.ViewModels.Sistema.LegendaVM.Legenda> lega = new List<commerce.ViewModels.Sistema.LegendaVM.Legenda>();
            if (TerminalParams.Instance.getInt(K.LEGENDA_CLIENTEEXTRA_SELECIONADO) != 0)
                legenda_add(lega, TerminalParams.Instance.getInt(K.COR_CLIENTEEXTRA_SELECIONADO), K.TITULO_CLIENTEEXTRA_SELECIONADO);
            if (TerminalParams.Instance.getInt(K.LEGENDA_VISITAS_SELECIONADO) != 0)
                legenda_add(lega, TerminalParams.Instance.getInt(K.COR_VISITAS_SELECIONADO), K.TITULO_VISITAS_SELECIONADO);
            if (TerminalParams.Instance.getInt(K.LEGENDA_VISITAS_EMANDAMENTO) != 0)
                legenda_add(lega, TerminalParams.Instance.getInt(K.COR_VISITAS_EMANDAMENTO), K.TITULO_VISITAS_EMANDAMENTO);
            if (TerminalParams.Instance.getInt(K.LEGENDA_VISITAS_EMANDAMENTO_SELECIONADO) != 0)
                legenda_add(lega, TerminalParams.Instance.getInt(K.COR_VISITAS_EMANDAMENTO_SELECIONADO), K.TITULO_VISITAS_EMANDAMENTO_SELECIONADO);
            if (TerminalParams.Instance.getInt(K.LEGENDA_VISITAS_VISITADO) != 0)
                legenda_add(lega, TerminalParams.Instance.getInt(K.COR_VISITAS_VISITADO), K.TITULO_VISITAS_VISITADO);
            if (TerminalParams.Instance.getInt(K.LEGENDA_VISITAS_VISITADO_SELECIONADO) != 0)
                legenda_add(lega, TerminalParams.Instance.getInt(K.COR_VISITAS_VISITADO_SELECIONADO), K.TITULO_VISITAS_VISITADO_SELECIONADO);
            if (TerminalParams.Instance.getInt(K.LEGENDA_VISITAS_FUTURO) != 0)
                legenda_add(lega, TerminalParams.Instance.getInt(K.COR_VISITAS_FUTURO), K.TITULO_VISITAS_FUTURO);
            if (TerminalParams.Instance.getInt(K.LEGENDA_VISITAS_FUTURO_SELECIONADO) != 0)
                legenda_add(lega, TerminalParams.Instance.getInt(K.COR_VISITAS_FUTURO_SELECIONADO), K.TITULO_VISITAS_FUTURO_SELECIONADO);
            if (TerminalParams.Instance.getInt(K.LEGENDA_VISITAS_PENDENTE) != 0)
                legenda_add(lega, TerminalParams.Instance.getInt(K.COR_VISITAS_PENDENTE), K.TITULO_VISITAS_PENDENTE);
            if (TerminalParams.Instance.getInt(K.LEGENDA_VISITAS_PENDENTE_SELECIONADO) != 0)
                legenda_add(lega, TerminalParams.Instance.getInt(K.COR_VISITAS_PENDENTE_SELECIONADO), K.TITULO_VISITAS_PENDENTE_SELECIONADO);

            var legendas = new commerce.ViewModels.Sistema.LegendaVM(lega, true, false, false);
            Navegacao().PushModalAsync(PageName.Legendas, legendas, true);
        }

        /// <summary>
        /// The cast keeps the bits of the stored int, so a negative value such as -16777216 becomes
        /// 0xFF000000, an opaque black in the ARGB form Color.FromUint takes.
        /// </summary>
        void legenda_add(List<commerce.ViewModels.Sistema.LegendaVM.Legenda> lega, Int32 color, string text)
        {
            if (color != 0)
                lega.Add(new ViewModels.Sistema.LegendaVM.Legenda()
                {
                    COR = Color.FromUint((uint)color),
                    TITULO = text
                });

        }

        /// <summary>
        /// The status is picked in priority order: the next client wins over visited, and visited
        /// wins over scheduled; any other client gets an empty status. ProximoCliente must have
        /// been set by OnPrepareQuery, because its CLIENTE_ID is read for every row.
        /// </summary>
        void OnCreateObject_ItemsSourceClientes(object sender, EventArgs<object> args)
        {
            VisitaViewModel visita = new VisitaViewModel();
            visita.ID_CLIENTE = args.Value as CLIENTE;
            if (visita.ID_CLIENTE.CLIENTE_ID == ProximoCliente.CLIENTE_ID)
                visita.STATUS = VisitaStatus.Visitado;
            else if (visitados.Contains(new Infrastructure.Tuple<Guid>(visita.ID_CLIENTE.CLIENTE_ID)))
                visita.STATUS = VisitaStatus.Concluida;
            else if (agendados.Contains(new Infrastructure.Tuple<Guid>(visita.ID_CLIENTE.CLIENTE_ID)))
                visita.STATUS = VisitaStatus.Agendada;
            else
                visita.STATUS = string.Empty;
            // Replacing args.Value hands the wrapped row back to the data source in place of the
            // raw CLIENTE.
            args.Value = visita;
        }

        /// <summary>
        /// Loads the state OnCreateObject reads. The next-client id is stored either as Guid text
        /// or, when that does not parse, as a number that ToGuid converts.
        /// </summary>
        void OnPrepareQuery_ItemsSourceClientes(object sender, EventArgs<object> args)
        {
            Guid idProximoCliente = Guid.Empty;
            if (!Guid.TryParse(TerminalParams.Instance.getString(K.ID_PROXIMO_CLIENTE), out idProximoCliente))
                idProximoCliente = TerminalParams.Instance.getLong(K.ID_PROXIMO_CLIENTE).ToGuid();

            // The K.LOCK_ZONAS lock keeps these reads and the SQL_ATUALIZA_VISITAS update together
            // as one unit on the shared connection.
            var connection = commerce.Util.Database.GetConnection(false);
            using (connection.Lock(K.LOCK_ZONAS))
            {
                if (idProximoCliente != Guid.Empty)
                {
                    var proximos = connection.Query<CLIENTE>(FIELD.SQL_CLIENTE_POR_ID, idProximoCliente);
                    if (proximos.Count > 0)
                        ProximoCliente = proximos[0];
                }
                // Falls back to the first client of the route, and only when no next client has
                // been found so far.
                if (ProximoCliente == null)
                {
                    var primeiros = connection.Query<CLIENTE>(FIELD.SQL_PRIMEIRO_CLIENTE_ROTA);
                    if (primeiros.Count > 0)
                        ProximoCliente = primeiros[0];
                }
                // Today is the half-open window [Today, Today+1), so visits at any time today
                // count and midnight tomorrow does not.
                visitados = connection.Query<Infrastructure.Tuple<Guid>>(FIELD.SQL_CLIENTES_VISITADOS, DateTime.Today, DateTime.Today.AddDays(1)).ToHashSet();
                agendados = connection.Query<Infrastructure.Tuple<Guid>>(FIELD.SQL_CLIENTES_AGENDADOS, DateTime.Today, DateTime.Today.AddDays(1)).ToHashSet();
                VisitasRestantes = TerminalParams.Instance.getLong(K.NUM_VISITAS_DIA);
                long visitasHoje = connection.ExecuteScalar<long>(FIELD.SQL_QTD_VISITAS_HOJE, DateTime.Today, DateTime.Today.AddDays(1));
                // Example: K.NUM_VISITAS_DIA of 12 and 5 visits today gives 7.
                VisitasRestantes -= visitasHoje;
                // Runs before the unsynced count, so the count sees what this statement writes.
                connection.Execute(FIELD.SQL_ATUALIZA_VISITAS);
                VisitasNaoSincronizadas = connection.ExecuteScalar<long>(FIELD.SQL_QTD_VISITAS_NAO_SINC);
            }
        }

        /// <summary>
        /// Builds the main-list query. Each clause adds its placeholder values to queryparams in
        /// the same order as the clause, because the values are positional. The clauses are joined
        /// with K.AND; none at all gives an empty WHERE string.
        /// </summary>
        void OnQuery_ItemsSourceClientes(object sender, EventArgs<DataSource<CLIENTE>> args)
        {
            DataSource<CLIENTE> dataSource = new DataSource<CLIENTE>();
            string fields = FIELD.clie_query_fields;
            string tables = FIELD.clie_query_tables;
            List<string> whereclause = new List<string>();
            string orderby = string.Empty;
            List<object> queryparams = new List<object>();
            string _filter = ItemSourceClientesFilter;
            // A Guid.Empty value or an unknown key adds nothing, so clearing a choice on the
            // filter page removes its condition.
            if (ItemSourceClientesParams != null && ItemSourceClientesParams.Count > 0)
            {
                foreach (var param in ItemSourceClientesParams)
                {
                    if (param.Value is Guid id && id != Guid.Empty)
                    {
                        // These keys become a direct column comparison named after the key.
                        // That is why only known keys are accepted here.
                        if (param.Key == K.ID_MEDICAO || param.Key == K.ID_RAMO || param.Key == K.ID_PERFILCLIENTE || param.Key == K.ID_SEGMENTO || param.Key == K.UF)
                        {
                            whereclause.Add(K.CLIENTE_CAMPO + param.Key + K.IGUAL_PARAM);
                            queryparams.Add(id);
                        }
                        else if (param.Key == K.ID_REDE)
                        {
                            whereclause.Add(FIELD.clie_rede_where);
                            queryparams.Add(id);
                        }
                        else if (param.Key == K.ID_GRPREDE)
                        {
                            whereclause.Add(FIELD.clie_grprede_where);
                            queryparams.Add(id);
                        }
                    }
                    // The city filter is the only string key. A Guid value gives null here, so it
                    // cannot add a second clause.
                    string texto = param.Value as string;
                    if (!string.IsNullOrEmpty(texto) && param.Key == K.CIDADE)
                    {
                        whereclause.Add(K.CLIENTE_CAMPO + param.Key + K.IGUAL_PARAM);
                        queryparams.Add(texto);
                    }
                }
            }
            if (!string.IsNullOrEmpty(_filter))
            {
                List<string> filterclause = new List<string>();
                // A single character skips the four text-column searches, and only the code match
                // below can add a clause.
                if (_filter.Length > 1)
                {
                    filterclause.Add(FIELD.busca_razao_social);
                    queryparams.Add(_filter);
                    filterclause.Add(FIELD.busca_int_nome);
                    queryparams.Add(_filter);
                    filterclause.Add(FIELD.busca_nome_fantasia);
                    queryparams.Add(_filter);
                    filterclause.Add(FIELD.busca_endereco);
                    queryparams.Add(_filter);
                }
                // After tabs become spaces, the anchored pattern accepts only digits with an
                // optional dot and dash. Any letter or space means no match, so a name search such
                // as "Silva" gets the text clauses only.
                string _cleanfilter = _filter.Replace(K.tab, K.SPACE);
                string pattern = @"^(\d{8}\.?)?(\d*)-?(\d{0,8})$";
                MatchCollection matches = Regex.Matches(_cleanfilter, pattern, RegexOptions.IgnoreCase);
                if (matches.Count > 0)
                {
                    var match = matches[0];
                    string param = string.Empty;
                    // The parts are built in a chain: each is added only if the one before it took
                    // part in the match. PadLeft(4,'0') turns "7" into "0007" and leaves longer
                    // parts as they are. The last part is appended with no separator.
                    if (match.Groups[K.cidade_id_part].Success)
                    {
                        param += match.Groups[K.cidade_id_part].Value.PadLeft(4, '0');
                        if (match.Groups[K.med_id_part].Success)
                        {
                            param += K.SPACE + match.Groups[K.med_id_part].Value.PadLeft(4, '0');
                            if (match.Groups[K.cgrup_id_part].Success)
                            {
                                param += K.SPACE + match.Groups[K.cgrup_id_part].Value.PadLeft(4, '0');
                                if (match.Groups[K.clie_codigo_part].Success)
                                {
                                    param += match.Groups[K.clie_codigo_part].Value;
                                }
                            }
                        }
                    }
                    // This runs on every match, even when the first group did not take part, in
                    // which case an empty string is sent as the code parameter.
                    filterclause.Add(FIELD.busca_cliente_id);
                    queryparams.Add(param);
                }

                if (filterclause.Count > 0)
                {
                    // The search alternatives are wrapped in parentheses so they join the filter
                    // clauses under K.AND as one condition.
                    whereclause.Add(K.OPEN_PARENTHESIS + String.Join(K.OR, filterclause) + K.CLOSE_PARENTHESIS);
                }
            }
            orderby = ItemSourceClientesOrderBy;
            if (ItemSourceClientesHideVisits)
                orderby += FIELD.clie_query_orderby_hide_visits;
            // The parameter array follows the clause order built above, which the positional
            // placeholders rely on.
            args.Value = dataSource.Query(fields, tables, String.Join(K.AND, whereclause), orderby, queryparams.ToArray());
        }

        /// <summary>
        /// Opens the filter page seeded with the current choices, and applies whatever it returns.
        /// The direct casts need the stored values to be Guid, or string for K.CIDADE; any other
        /// type throws InvalidCastException.
        /// </summary>
        async void VisitasFiltro()
        {
            if (AcquireTapLock())
            {
                Guid cidade = Guid.Empty, med = Guid.Empty, ramo = Guid.Empty, rca = Guid.Empty, segmento = Guid.Empty, grpRede = Guid.Empty;
                Guid uf = Guid.Empty;
                string nomeCidade = string.Empty;
                // The K.ID_REDE value (the holding) goes into the variable named cidade and is
                // passed as the holding argument; the city name comes under K.CIDADE.
                if (ItemSourceClientesParams != null && ItemSourceClientesParams.ContainsKey(K.ID_REDE))
                    cidade = (Guid)ItemSourceClientesParams[K.ID_REDE];
                if (ItemSourceClientesParams != null && ItemSourceClientesParams.ContainsKey(K.ID_MEDICAO))
                    med = (Guid)ItemSourceClientesParams[K.ID_MEDICAO];
                if (ItemSourceClientesParams != null && ItemSourceClientesParams.ContainsKey(K.ID_RAMO))
                    ramo = (Guid)ItemSourceClientesParams[K.ID_RAMO];
                if (ItemSourceClientesParams != null && ItemSourceClientesParams.ContainsKey(K.ID_PERFILCLIENTE))
                    rca = (Guid)ItemSourceClientesParams[K.ID_PERFILCLIENTE];
                if (ItemSourceClientesParams != null && ItemSourceClientesParams.ContainsKey(K.ID_SEGMENTO))
                    segmento = (Guid)ItemSourceClientesParams[K.ID_SEGMENTO];
                if (ItemSourceClientesParams != null && ItemSourceClientesParams.ContainsKey(K.UF))
                    uf = (Guid)ItemSourceClientesParams[K.UF];
                if (ItemSourceClientesParams != null && ItemSourceClientesParams.ContainsKey(K.CIDADE))
                    nomeCidade = (string)ItemSourceClientesParams[K.CIDADE];
                if (ItemSourceClientesParams != null && ItemSourceClientesParams.ContainsKey(K.ID_GRPREDE))
                    grpRede = (Guid)ItemSourceClientesParams[K.ID_GRPREDE];
                var clie = new A.FiltroClientes(med, uf, ramo, rca, segmento, nomeCidade, cidade);
                await Navegacao().PushModalAsync(PageName.ClientesFiltroPage, clie, true);
                var cli = await clie.Result();
                // The result replaces the dictionary as a whole, so a null result removes every
                // filter on the next query.
                ItemSourceClientesParams = cli;
                ItemsSourceClientes.Requery();
                // The extra-visit list is also marked for reload, although it reads its own filter
                // and order properties.
                Property.Invalidate(nameof(ItemsSourceClientesExtras));
                ReleaseTapLock();
            }
        }



        /// <summary>
        /// The add button shows when either kind of extra-client request is allowed; both flags
        /// default to false.
        /// </summary>
        public bool AddVisitaExtraIsVisible
        {
            get
            {
                return TerminalParams.Instance.getBoolean(K.SOLICITACAOCLIENTEEXTRA_CLIENTENORMAL, false) || TerminalParams.Instance.getBoolean(K.SOLICITACAOCLIENTEEXTRA_CLIENTENEGOCIACAO, false);
            }
        }


        public ICommand OrdenarVisitaExtraCommand { get; set; }


        /// <summary>
        /// Offers eight label/clause pairs. The labels are dictionary keys, so two equal labels
        /// would make Add throw.
        /// </summary>
        async void OrdenarVisitaExtraCommand_Task()
        {
            if (AcquireTapLock())
            {
                Dictionary<string, string> _ch = new Dictionary<string, string>();

                _ch.Add(AppResources.codigo + K.asc, MODEL.ORDERBY_CODIGO_ASC);
                _ch.Add(AppResources.codigo + K.desc, MODEL.ORDERBY_CODIGO_DESC);
                _ch.Add(AppResources.nome + K.asc, MODEL.ORDERBY_NOME_ASC);
                _ch.Add(AppResources.nome + K.desc, MODEL.ORDERBY_NOME_DESC);
                _ch.Add(AppResources.rsocial + K.asc, MODEL.ORDERBY_RSOCIAL_ASC);
                _ch.Add(AppResources.rsocial + K.desc, MODEL.ORDERBY_RSOCIAL_DESC);
                _ch.Add(AppResources.endereco + K.asc, MODEL.ORDERBY_ENDERECO_ASC);
                _ch.Add(AppResources.endereco + K.desc, MODEL.ORDERBY_ENDERECO_DESC);
                var result_ch = await Dialogos().DisplayActionSheet(AppResources.Ordenamento, AppResources.Cancelar, null, _ch.Keys.ToArray());
                // The lock is released before the order is applied; the property setter below then
                // marks the extra list for reload.
                ReleaseTapLock();
                // Cancel or dismissing the sheet, which returns null, leaves the current order
                // unchanged.
                if (result_ch != null && result_ch != AppResources.Cancelar)
                {
                    // The chosen clause is prefixed with K.clieu__. A clause ending in
                    // K.sufixo_desc has any K.asc text removed; any other clause has any K.desc
                    // text removed and K.order_desc appended.
                    if (_ch[result_ch].EndsWith(K.sufixo_desc))
                        ItemSourceClientesExtrasOrderBy = K.clieu__ + _ch[result_ch].Replace(K.asc, string.Empty);
                    else
                        ItemSourceClientesExtrasOrderBy = K.clieu__ + _ch[result_ch].Replace(K.desc, string.Empty) + K.order_desc;
                }
            }
        }






        public Command AddVisitaExtraCommand { get; set; }
        /// <summary>
        /// Opens the extra-client request with a template visit for today (order 0, pending, zone
        /// 0). Only a non-null result reloads the extra list.
        /// </summary>
        async void AddVisitaExtraCommand_Task()
        {

            if (AcquireTapLock())
            {
                var clie = new RotasSolicitaCliente(ClienteExtraCriaVisita(DateTime.Today, 0, VisitaStatus.Pendente));
                await Navegacao().PushModalAsync(PageName.RotasSolicitaCliente, clie, true);
                var visitaExtra = await clie.Result();
                if (visitaExtra != null)
                {
                    Property.Invalidate(nameof(ItemsSourceClientesExtras));
                }
                ReleaseTapLock();
            }
        }



        /// <summary>
        /// Setting this marks the extra list for reload; LoadItemsSourceClientesExtras falls back
        /// to FIELD.SQL_GENERIC_ORDERBY while it is empty.
        /// </summary>
        private string _ItemSourceClientesExtrasOrderBy;
        public string ItemSourceClientesExtrasOrderBy
        {
            get { return _ItemSourceClientesExtrasOrderBy; }
            set
            {
                SetProperty(ref _ItemSourceClientesExtrasOrderBy, value, nameof(ItemSourceClientesExtrasOrderBy));
                Property.Invalidate(nameof(ItemsSourceClientesExtras));
            }
        }


        /// <summary>
        /// Each change marks the extra list for reload, and the reload passes the text to
        /// extrasSearchWhere.
        /// </summary>
        string _ItemSourceClientesExtrasFilter;
        public string ItemSourceClientesExtrasFilter
        {
            get { return _ItemSourceClientesExtrasFilter; }
            set
            {
                SetProperty(ref _ItemSourceClientesExtrasFilter, value, nameof(ItemSourceClientesExtrasFilter));
                Property.Invalidate(nameof(ItemsSourceClientesExtras));
            }
        }

        /// <summary>
        /// Adds search clauses and their values to pms, in clause order. The result starts with
        /// K.AND so it can follow the base SQL's own conditions. An empty filter returns K.AND
        /// alone; LoadItemsSourceClientesExtras calls this only when the filter is set.
        /// </summary>
        string extrasSearchWhere(List<object> pms)
        {
            List<string> whereclause = new List<string>();
            string _filter = ItemSourceClientesExtrasFilter;
            if (!String.IsNullOrEmpty(_filter))
            {
                List<string> filterclause = new List<string>();

                // Three or more characters use the _like clauses, and one or two use the _lk0
                // ones. For example, "ab" takes the _lk0 branch and "abc" the _like branch. Unlike
                // the main list, a single character still searches the text columns here.
                if (_filter.Length > 2)
                {
                    filterclause.Add(FIELD.clie_razao_social_like);
                    pms.Add(_filter);
                    filterclause.Add(FIELD.clie_int_nome_like);
                    pms.Add(_filter);
                    filterclause.Add(FIELD.clie_nome_fantasia_like);
                    pms.Add(_filter);
                    filterclause.Add(FIELD.clie_endereco_like);
                    pms.Add(_filter);
                }
                else
                {
                    filterclause.Add(FIELD.clie_razao_social_lk0);
                    pms.Add(_filter);
                    filterclause.Add(FIELD.clie_int_nome_lk0);
                    pms.Add(_filter);
                    filterclause.Add(FIELD.clie_nome_fantasia_lk0);
                    pms.Add(_filter);
                    filterclause.Add(FIELD.clie_endereco_lk0);
                    pms.Add(_filter);

                }
                // Same code parsing as OnQuery, matched here against FIELD.clie_cliente_id_like.
                string _cleanfilter = _filter.Replace(K.tab, K.SPACE);
                string pattern = @"^(\d{8}\.?)?(\d*)-?(\d{0,8})$";
                MatchCollection matches = Regex.Matches(_cleanfilter, pattern, RegexOptions.IgnoreCase);
                if (matches.Count > 0)
                {
                    var match = matches[0];
                    string param = string.Empty;
                    if (match.Groups[K.cidade_id_part].Success)
                    {
                        param += match.Groups[K.cidade_id_part].Value.PadLeft(4, '0');
                        if (match.Groups[K.med_id_part].Success)
                        {
                            param += K.SPACE + match.Groups[K.med_id_part].Value.PadLeft(4, '0');
                            if (match.Groups[K.cgrup_id_part].Success)
                            {
                                param += K.SPACE + match.Groups[K.cgrup_id_part].Value.PadLeft(4, '0');
                                if (match.Groups[K.clie_codigo_part].Success)
                                {
                                    param += match.Groups[K.clie_codigo_part].Value;
                                }

                            }
                        }

                    }
                    filterclause.Add(FIELD.clie_cliente_id_like);
                    pms.Add(param);
                }

                if (filterclause.Count > 0)
                {
                    whereclause.Add(K.OPEN_PARENTHESIS + String.Join(K.OR, filterclause) + K.CLOSE_PARENTHESIS);
                }
            }
            return K.AND + String.Join(K.AND, whereclause);
        }

        /// <summary>
        /// Read through Property.Get with LoadItemsSourceClientesExtras as the loader. Code that
        /// changes extra visits calls Property.Invalidate with this name to have it loaded again.
        /// </summary>
        public List<VisitaViewModel> ItemsSourceClientesExtras
        {
            get
            {
                return Property.Get<List<VisitaViewModel>>(LoadItemsSourceClientesExtras, null, nameof(ItemsSourceClientesExtras));
            }
        }

        /// <summary>
        /// Runs two queries and joins them in memory. The clients query carries the search filter;
        /// the visits query carries the order. Each visit is matched to its client by a linear
        /// Find, so the join costs visits × clients comparisons.
        /// </summary>
        async Task<List<VisitaViewModel>> LoadItemsSourceClientesExtras()
        {
            var connection = commerce.Util.Database.GetAsyncConnection(false);
            List<object> queryparams = new List<object>();

            var sql = FIELD.clie_sql_field_zstatus;
            queryparams.Add(DateTime.Today);
            queryparams.Add(DateTime.Today.AddDays(1));
            // The three fixed values come first, and extrasSearchWhere appends its own after them,
            // matching the placeholder order.
            queryparams.Add(Guid.Empty);
            if (!string.IsNullOrEmpty(ItemSourceClientesExtrasFilter))
            {
                sql += extrasSearchWhere(queryparams);
            }
            var _Items = await connection.QueryAsync<CLIENTE>(sql, queryparams.ToArray());
            sql = FIELD.visi_sql_field_zstatus;

            if (!string.IsNullOrEmpty(ItemSourceClientesExtrasOrderBy))
                sql += ItemSourceClientesExtrasOrderBy;
            else
                sql += FIELD.SQL_GENERIC_ORDERBY;


            // Only the fixed values are passed, so the search text reaches the visits only through
            // the client join below.
            var _visitas = await connection.QueryAsync<VISITA>(sql, new object[] { DateTime.Today, DateTime.Today.AddDays(1), Guid.Empty });

            // The ROTACLI lookups run concurrently, one per visit, and give null when the visit
            // has no route link.
            var tasks_visitas_or_clientes = _visitas.Select(async i => new VisitaViewModel
            {
                ID_CLIENTE = _Items.Find(I => I.CLIENTE_ID == i.ID_CLIENTE),
                ID_PEDIDO = i.ID_PEDIDO,
                ID_PEDIDONEG = i.ID_PEDIDONEG,
                ID_VISITA = i.VISITA_ID,
                ORDEM = i.ORDEM,
                STATUS = i.ESTADO,
                ROTACLI_ID = i.ID_ROTACLI == Guid.Empty ? null : await connection.FindAsync<ROTACLI>(i.ID_ROTACLI)
            }).ToArray();

            // Task.WhenAll keeps task order, so the chosen ORDER BY survives. Visits whose client
            // was not returned by the filtered client query are dropped here.
            var lst = (await Task.WhenAll(tasks_visitas_or_clientes)).Where(i => i.ID_CLIENTE != null).ToList();
            return lst;

        }

        /// <summary>
        /// A fix counts only when Coords exists and IsZero reports neither latitude nor longitude
        /// as zero.
        /// </summary>
        bool CoordenadasValidas()
        {
            return commerce.Models.Sistema.App.Current.Coords != null
                && !commerce.Models.Sistema.App.Current.Coords.Latitude.IsZero()
                && !commerce.Models.Sistema.App.Current.Coords.Longitude.IsZero();
        }

        /// <summary>
        /// Wait while the accuracy value is above 10, or while the fix is identical to the one
        /// stored for a different client. The double.Epsilon test means exact equality. Example:
        /// client A was stored at (-23.5, -46.6); tapping B at the same point waits, and tapping A
        /// again does not wait unless the accuracy is above 10. Coords must be non-null.
        /// </summary>
        bool AguardaAtualizacaoGPS(VisitaViewModel v, Guid ZonaGPS_LastClienteId, double ZonaGPS_LastLatitude, double ZonaGPS_LastLongitude)
        {
            return commerce.Models.Sistema.App.Current.Coords.Accuracy > 10
                || (ZonaGPS_LastClienteId != v.ID_CLIENTE.CLIENTE_ID
                    && Math.Abs(ZonaGPS_LastLatitude - commerce.Models.Sistema.App.Current.Coords.Latitude) < double.Epsilon
                    && Math.Abs(ZonaGPS_LastLongitude - commerce.Models.Sistema.App.Current.Coords.Longitude) < double.Epsilon);
        }

        /// <summary>
        /// Polls once a second on a background task behind a loading dialog, for up to 30 seconds.
        /// It returns 0 if the fix settles. Otherwise it returns the seconds component of how far
        /// the last check overran the deadline, so a check 0.4 s late gives 0.
        /// </summary>
        async Task<int> AtualizaGPS(VisitaViewModel v, Guid ZonaGPS_LastClienteId, double ZonaGPS_LastLatitude, double ZonaGPS_LastLongitude)
        {
            int ZonaGPS_Timeout = 0;
            await Task.Run(async () =>
            {
                using (UserDialogs.Instance.Loading(AppResources.AtualizandoGPS))
                {
                    DateTime _timeout = DateTime.Now.AddSeconds(30);
                    while (AguardaAtualizacaoGPS(v, ZonaGPS_LastClienteId, ZonaGPS_LastLatitude, ZonaGPS_LastLongitude))
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        if (_timeout < DateTime.Now)
                        {
                            var _deltaT = DateTime.Now.Subtract(_timeout);
                            ZonaGPS_Timeout = _deltaT.Seconds;
                            break;
                        }
                    }
                }
            });
            return ZonaGPS_Timeout;
        }

        /// <summary>
        /// These stored values become the previous client and position that AguardaAtualizacaoGPS
        /// compares against on the next order.
        /// </summary>
        void RegistraZonaGPSSelecionada(VisitaViewModel v)
        {
            AppConfig.Instance.setParam(commerce.Util.Constants.ConfigurationKeys.ID_ITEM_CLIENTE_SELECIONADO, v.ID_CLIENTE.CLIENTE_ID.ToString());
            AppConfig.Instance.setParam(commerce.Util.Constants.ConfigurationKeys.LATITUDE_ITEM_SELECIONADO, commerce.Models.Sistema.App.Current.Coords.Latitude);
            AppConfig.Instance.setParam(commerce.Util.Constants.ConfigurationKeys.LONGITUDE_ITEM_SELECIONADO, commerce.Models.Sistema.App.Current.Coords.Longitude);
        }

        /// <summary>
        /// Sends the stored previous client and position together with the current fix and its
        /// accuracy, so the two can be compared in analytics.
        /// </summary>
        void RegistraEventoGPS(Guid ZonaGPS_LastClienteId, double ZonaGPS_LastLatitude, double ZonaGPS_LastLongitude)
        {
            Analytics.TrackEvent(commerce.Util.Constants.AppCenterAnalytics.EVENT_ZONA_GPS, new Dictionary<string, string> {
                { commerce.Util.Constants.ConfigurationKeys.ID_ITEM_CLIENTE_SELECIONADO, ZonaGPS_LastClienteId.ToString() },
                { commerce.Util.Constants.ConfigurationKeys.LATITUDE_ITEM_SELECIONADO, ZonaGPS_LastLatitude.ToString() },
                { commerce.Util.Constants.ConfigurationKeys.LONGITUDE_ITEM_SELECIONADO, ZonaGPS_LastLongitude.ToString() },
                { commerce.Util.Constants.AppCenterAnalytics.Latitude, commerce.Models.Sistema.App.Current.Coords.Latitude.ToString() },
                { commerce.Util.Constants.AppCenterAnalytics.Longitude, commerce.Models.Sistema.App.Current.Coords.Longitude.ToString() },
                { commerce.Util.Constants.AppCenterAnalytics.Accuracy, commerce.Models.Sistema.App.Current.Coords.Accuracy.ToString() }
            });
        }

        /// <summary>
        /// Loads the existing visit and overwrites its position with the current fix when there is
        /// one. The opening time is stamped only when K.GEOLOCZONA is off. Nothing is saved here;
        /// the caller decides.
        /// </summary>
        async Task<VISITA> CarregaVisitaExtra(VisitaViewModel v)
        {
            var oVisita = await commerce.Util.Database.GetAsyncConnection(false).FindAsync<VISITA>(v.ID_VISITA);
            if (commerce.Models.Sistema.App.Current.Coords != null)
            {
                oVisita.LATITUDE = commerce.Models.Sistema.App.Current.Coords.Latitude;
                oVisita.LONGITUDE = commerce.Models.Sistema.App.Current.Coords.Longitude;
                oVisita.LATLONGPREC = commerce.Models.Sistema.App.Current.Coords.Accuracy;
                oVisita.LATLONGDATA = commerce.Models.Sistema.App.Current.Coords.Timestamp.DateTime;
            }
            if (!TerminalParams.Instance.getBoolean(K.GEOLOCZONA, false))
            {
                oVisita.DATA_ABERTURA = DateTime.Now;
            }
            return oVisita;
        }

        /// <summary>
        /// Refusal-order path, with the same guards as VisitaAgendadaFazerPedido but without the
        /// distance warning. The GPS event is sent before and after the wait, both times with the
        /// previous stored values, so the two records differ only in the current fix.
        /// </summary>
        async Task VisitaAgendadaFazerPedidoNeg(VisitaViewModel v, bool ClienteExtra)
        {
            if (DataSync.Instance.IsRunning)
            {
                await Dialogos().DisplayAlert(K.ATENCAO, Resources.AppResources.ErroPedDuranteSinc, Resources.AppResources.Ok);
                return;
            }

            if (!await verificaLimiteVisitasSemSincronismo())
            {
                return;
            }
            int ZonaGPS_Timeout = 0;
            if (TerminalParams.Instance.getBoolean(K.GPS_ACTIVE, false))
            {
                if (!CoordenadasValidas())
                {
                    await Dialogos().DisplayAlert(K.ATENCAO, K.tele_erro_coords, Resources.AppResources.Ok);
                    return;
                }
                var ZonaGPS_LastClienteId = AppConfig.Instance.getGuid(commerce.Util.Constants.ConfigurationKeys.ID_ITEM_CLIENTE_SELECIONADO);
                var ZonaGPS_LastLatitude = AppConfig.Instance.getDouble(commerce.Util.Constants.ConfigurationKeys.LATITUDE_ITEM_SELECIONADO);
                var ZonaGPS_LastLongitude = AppConfig.Instance.getDouble(commerce.Util.Constants.ConfigurationKeys.LONGITUDE_ITEM_SELECIONADO);
                RegistraEventoGPS(ZonaGPS_LastClienteId, ZonaGPS_LastLatitude, ZonaGPS_LastLongitude);
                if (AguardaAtualizacaoGPS(v, ZonaGPS_LastClienteId, ZonaGPS_LastLatitude, ZonaGPS_LastLongitude))
                {
                    ZonaGPS_Timeout = await AtualizaGPS(v, ZonaGPS_LastClienteId, ZonaGPS_LastLatitude, ZonaGPS_LastLongitude);
                }
                RegistraZonaGPSSelecionada(v);
                RegistraEventoGPS(ZonaGPS_LastClienteId, ZonaGPS_LastLatitude, ZonaGPS_LastLongitude);
            }
            // Passing 1 as tipoLocal opens the refusal page modally.
            var oVisita = ClienteExtra ? await CarregaVisitaExtra(v) : await CriaVisita(v);
            oVisita.LATLONGTIMEOUT = ZonaGPS_Timeout;
            await PedidoNegFactory(oVisita, true, 1);
        }

        /// <summary>
        /// Order path. It stops on a running sync, on the unsynced-visit limit, or, with GPS
        /// active, on an invalid fix. Otherwise it waits for a fresh fix when needed, records the
        /// selection, warns about distance, and then starts the order with the visit attached.
        /// </summary>
        async Task VisitaAgendadaFazerPedido(VisitaViewModel v, bool ClienteExtra)
        {
            if (DataSync.Instance.IsRunning)
            {
                await Dialogos().DisplayAlert(K.ATENCAO, Resources.AppResources.ErroPedDuranteSinc, Resources.AppResources.Ok);
                return;
            }

            if (!await verificaLimiteVisitasSemSincronismo())
            {
                return;
            }
            int ZonaGPS_Timeout = 0;
            if (TerminalParams.Instance.getBoolean(K.GPS_ACTIVE, false))
            {
                if (!CoordenadasValidas())
                {
                    await Dialogos().DisplayAlert(K.ATENCAO, K.tele_erro_coords, Resources.AppResources.Ok);
                    return;
                }
                var ZonaGPS_LastClienteId = AppConfig.Instance.getGuid(commerce.Util.Constants.ConfigurationKeys.ID_ITEM_CLIENTE_SELECIONADO);
                var ZonaGPS_LastLatitude = AppConfig.Instance.getDouble(commerce.Util.Constants.ConfigurationKeys.LATITUDE_ITEM_SELECIONADO);
                var ZonaGPS_LastLongitude = AppConfig.Instance.getDouble(commerce.Util.Constants.ConfigurationKeys.LONGITUDE_ITEM_SELECIONADO);
                if (AguardaAtualizacaoGPS(v, ZonaGPS_LastClienteId, ZonaGPS_LastLatitude, ZonaGPS_LastLongitude))
                {
                    ZonaGPS_Timeout = await AtualizaGPS(v, ZonaGPS_LastClienteId, ZonaGPS_LastLatitude, ZonaGPS_LastLongitude);
                }
                RegistraZonaGPSSelecionada(v);

                var cliente = v.ID_CLIENTE;
                // The distance check runs when either client coordinate is nonzero. Being out of
                // range only shows a warning, and the order still goes ahead.
                if (!cliente.LATITUDE.IsZero() || !cliente.LONGITUDE.IsZero())
                {
                    double distancia = commerce.Util.Util.Distancia(cliente.LATITUDE, cliente.LONGITUDE, commerce.Models.Sistema.App.Current.Coords.Latitude, commerce.Models.Sistema.App.Current.Coords.Longitude);
                    // A nonzero client tolerance is used as is. Otherwise the terminal value is
                    // divided by 1000: 500 gives 0.5, so a Distancia result of 0.8 triggers the
                    // warning.
                    double tolerancia = cliente.TOLERANCIA_GPS.IsZero() ? TerminalParams.Instance.getDouble(K.TOLERANCIA_GPS) / 1000 : cliente.TOLERANCIA_GPS;
                    if (distancia > tolerancia)
                    {
                        await Dialogos().DisplayAlert(K.ATENCAO, K.MSG_FORA_TOLERANCIA_GPS, Resources.AppResources.Ok);
                    }
                }
            }
            // For a scheduled visit, CriaVisita has already inserted the row, so it stays even
            // when IniciarPedido fails below.
            var oVisita = ClienteExtra ? await CarregaVisitaExtra(v) : await CriaVisita(v);
            oVisita.LATLONGTIMEOUT = ZonaGPS_Timeout;
            Atendimento.Instance.Visita = oVisita;
            var retorno = await Atendimento.IniciarPedido(oVisita.ID_CLIENTE, false);
            if (!retorno.Success)
            {
                await Dialogos().DisplayAlert(K.ATENCAO, retorno.Message, Resources.AppResources.Ok);
            }
        }

        /// <summary>
        /// Builds an unsaved template with no client and no generated key, in zone 0. CriaVisita
        /// uses zone 1.
        /// </summary>
        internal VISITA ClienteExtraCriaVisita(DateTime data, int ord, string estado)
        {
            return new VISITA()
            {
                MOTIVO_AGENDAMENTO = string.Empty,
                DATA = data,
                ESTADO = estado,
                ORDEM = ord,
                ZONA = 0
            };
        }


        /// <summary>
        /// With tipoLocal 0 the refusal page replaces the main page, and PrincipalPage is restored
        /// after it returns; any other value pushes it modally. A true result returns to the root,
        /// and starts a sync when K.VISITA_FINALIZADA_ENVIAPEDIDOS is set.
        /// </summary>
        internal async Task PedidoNegFactory(VISITA visistaAPesquisar, bool _ClienteExtra, int tipoLocal)
        {

            PedidoNeg _v2 = new PedidoNeg(visistaAPesquisar, true, tipoLocal);

            if (tipoLocal == 0)
                await Navegacao().SetMainPageAsync(PageName.PedidoNegPage, _v2, true);
            else
                await Navegacao().PushModalAsync(PageName.PedidoNegPage, _v2, true);
            bool _CloseVisit = await _v2.Result();

            if (tipoLocal == 0)
            {
                await Navegacao().SetMainPageAsync(PageName.PrincipalPage, null, true);
                await Task.Delay(50);
            }
            if (_CloseVisit)
            {
                await Navegacao().PopToRootAsync();
                if (TerminalParams.Instance.getBoolean(K.VISITA_FINALIZADA_ENVIAPEDIDOS, false))
                {
                    await Navegacao().PushAsync(PageName.SincronismoPage, new Sincronismo(), true);
                    DataSync.Instance.Sync();
                }
            }
        }

        /// <summary>
        /// Blocks only when the unsynced count has reached the maximum and neither release check
        /// passes. The short-circuit means the release checks run only at the limit. A maximum of 0
        /// makes every count reach it. Example: maximum 3 and 3 unsynced with no release leads to
        /// the prompt.
        /// </summary>
        internal async Task<bool> verificaLimiteVisitasSemSincronismo()
        {
            if (VisitasNaoSincronizadas >= TerminalParams.Instance.getInt(K.NUM_MAX_VISITAS_SEM_SINC) && !await commerce.Util.Util.verificaLiberacaoDiaria(6) && ! await commerce.Util.Util.liberaZonasCadastradasDeTravVisitas())
            {
                return await solicitaLiberacaoVisitas();
            }
            return true;
        }

        /// <summary>
        /// Choosing sync returns to the root, starts the sync and returns false, which cancels the
        /// action. The other choice asks for an access key, and the page result decides.
        /// </summary>
        internal async Task<bool> solicitaLiberacaoVisitas()
        {
            if (await Dialogos().DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.NumMaxVisitasSemSinc, Resources.AppResources.Sincronizar, Resources.AppResources.codigo))
            {
                await Navegacao().PopToRootAsync();
                await Navegacao().PushAsync(PageName.SincronismoPage, new Sincronismo(), true);
                DataSync.Instance.Sync();
                return false;
            }

            var cvis = new commerce.ViewModels.Sistema.ChaveDeAcesso(Common.Liberacao.LiberarVisitaSemSincornismo);
            await Navegacao().PushModalAsync(PageName.ChaveDeAcesso, cvis, true);
            return await cvis.Result();
        }


        /// <summary>
        /// Inicia uma Visita
        /// </summary>
        /// <param name="vmVisita"></param>
        async Task<VISITA> CriaVisita(VisitaViewModel vmVisita)
        {
            // Inserted straight away with a new key, marked as visited, order 0, zone 1. The order
            // flows therefore work on a saved row.
            VISITA visita = new VISITA
            {
                ID_CLIENTE = vmVisita.ID_CLIENTE.CLIENTE_ID,
                DATA = DateTime.Today,
                ESTADO = VisitaStatus.Visitado,
                ORDEM = 0,
                ZONA = 1
            };
            visita.GeneratePrimaryKey();
            if (commerce.Models.Sistema.App.Current.Coords != null)
            {
                visita.LATITUDE = commerce.Models.Sistema.App.Current.Coords.Latitude;
                visita.LONGITUDE = commerce.Models.Sistema.App.Current.Coords.Longitude;
                visita.LATLONGPREC = commerce.Models.Sistema.App.Current.Coords.Accuracy;
                visita.LATLONGDATA = commerce.Models.Sistema.App.Current.Coords.Timestamp.DateTime;
            }
            // With K.GEOLOCZONA on, the opening time is left unset here.
            if (!TerminalParams.Instance.getBoolean(K.GEOLOCZONA, false))
            {
                visita.DATA_ABERTURA = DateTime.Now;
            }

            await commerce.Util.Database.GetAsyncConnection(false).InsertOrReplaceAsync(visita);
            return visita;
        }

        // Opens a visit to the client without an order, under the same checks as an order.
        async Task ZonaIniciarVisita(VisitaViewModel v)
        {
            if (DataSync.Instance.IsRunning)
            {
                await Dialogos().DisplayAlert(K.ATENCAO, Resources.AppResources.ErroPedDuranteSinc, Resources.AppResources.Ok);
                return;
            }
            if (!await verificaLimiteVisitasSemSincronismo())
                return;
            if (TerminalParams.Instance.getBoolean(K.GPS_ACTIVE, false) && !CoordenadasValidas())
            {
                await Dialogos().DisplayAlert(K.ATENCAO, K.tele_erro_coords, Resources.AppResources.Ok);
                return;
            }
            // A visit with an id is reloaded and its position refreshed; one without an id is
            // created and inserted. The opening time is then forced for both cases, whatever
            // K.GEOLOCZONA says, and saved again.
            var oVisita = v.ID_VISITA != Guid.Empty ? await CarregaVisitaExtra(v) : await CriaVisita(v);
            oVisita.DATA_ABERTURA = DateTime.Now;
            await commerce.Util.Database.GetAsyncConnection(false).InsertOrReplaceAsync(oVisita);
            // Reloads both lists so the new status shows.
            AtualizaListas();
        }

        // Drops the visit of today that was opened without an order or a refusal; one that has
        // either is closed instead.
        async Task ZonaCancelarVisita(VisitaViewModel v)
        {
            var connection = commerce.Util.Database.GetAsyncConnection(false);
            // Without an id, it takes the first visited-state visit for this client dated today or
            // later. A null result leaves everything unchanged.
            var oVisita = v.ID_VISITA != Guid.Empty ? await connection.FindAsync<VISITA>(v.ID_VISITA)
                : await connection.Table<VISITA>().Where(i => i.ID_CLIENTE == v.ID_CLIENTE.CLIENTE_ID && i.DATA >= DateTime.Today && i.ESTADO == VisitaStatus.Visitado).FirstOrDefaultAsync();
            if (oVisita == null)
                return;
            if (oVisita.ID_PEDIDO == Guid.Empty && oVisita.ID_PEDIDONEG == Guid.Empty)
                await connection.DeleteAsync(oVisita);
            else
            {
                oVisita.DATA_FECHAMENTO = DateTime.Now;
                await connection.UpdateAsync(oVisita);
            }
            AtualizaListas();
        }

        /// <summary>
        /// Requery reloads the main list through the data source events; the extra list is only
        /// marked for reload, so it loads again on its next read.
        /// </summary>
        void AtualizaListas()
        {
            ItemsSourceClientes.Requery();
            Property.Invalidate(nameof(ItemsSourceClientesExtras));
        }

        // Shows the client's receivables, then the refusal screen of the visit.
        internal async Task AcessaFinanceiroCliente(VISITA visita, bool ClienteExtra, int tipoLocal)
        {
            // The client view model gets only its id. The refusal flow starts after the
            // receivables page signals its result.
            var page = new Cliente_TitulosPage { BindingContext = new ViewModels.Clientes.Cliente { CLIENTE_ID = visita.ID_CLIENTE } };
            await ((App)Xamarin.Forms.Application.Current).PushModalAsync(new NavigationPage(page));
            await page.Result();
            await PedidoNegFactory(visita, ClienteExtra, tipoLocal);
        }

        #endregion

    }
}
