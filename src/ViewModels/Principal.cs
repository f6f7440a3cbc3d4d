/*
 * Backs the app's main menu. Each menu button is a Command whose handler takes a shared tap lock,
 * runs ValidaPermissao's chain of device, version, schedule and cash-register checks, pushes the
 * target page and may speak the button's text aloud. The dashboard lists are async loaders read
 * through Property.Get and reloaded by name with Property.Invalidate: banners, inbox messages,
 * untransmitted and differentiated orders, the monthly revenue chart, the client-goal chart and
 * the alert board. The revenue chart loader also records ID_RELATORIO, which RedirecionaRelatorio
 * needs later. Loaded invalidates the lists and calls AnunciarAlertas, which pops at most one
 * pending announcement per call, gated by static flags that every instance shares. Parameter
 * reloads, finished syncs, banner downloads, new orders and new messages arrive as events
 * subscribed in the constructor, and they refresh bindings and cached lists.
 */
using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.IoC;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Services.LatestVersion;
using commerce.Services.Messages;
using commerce.Util;
using commerce.ViewModels.Pedidos;
using static commerce.Terminal.TerminalParams;
using Validacoes = A.Validacoes;
using ControlInfo = A.ControlInfo;
using TituloStatus = A.TituloStatus;
using Nextdata.Extensions;
using Plugin.TextToSpeech;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using commerce.Terminal;
using commerce.Common;

namespace commerce.ViewModels
{
    public partial class Principal : Base
    {
        #region static
        /// <summary>
        /// These flags are static, so every Principal instance shares them and they last for the
        /// whole process. AnunciarAlertas sets each one when it tries that kind of announcement.
        /// App_ReloadedEvent clears the quotes, message and financial flags but leaves the B2B flag
        /// set. ValidaPermissao sets alertaNewVersionAnunciado after the minimum-version prompt,
        /// and nothing here clears it.
        /// </summary>
        static bool alertaOrcamentosJaAnunciado;
        static bool alertaOrcamentosB2BAnunciado;
        static bool alertaCliPenFinancAnunciado;
        static bool alertaMsgAnuncidado;
        static bool alertaNewVersionAnunciado;
        #endregion

        /// <summary>
        /// Page kinds passed to ValidaPermissao. Only Relatorios, Sistema and Km stop before its
        /// final cash-register and Km step; every other value runs the full chain.
        /// </summary>
        internal enum TipoPagina
        {
            Clientes,
            Produtos,
            Pedidos,
            Orcamentos,
            OrcamentosB2B,
            Rotas,
            Km,
            Relatorios,
            Aualizar,
            Noticias,
            Mensagens,
            Tutoriais,
            Sistema,
            Banner
        }

        #region Propriedades

        /// <summary>
        /// The routes button shows when either the full route access flag or the view-only route
        /// flag is on. Rotas then uses the view-only flag to choose which page opens.
        /// </summary>
        public bool IsRotasVisible
        {
            get
            {
                return TerminalParams.Instance.getBoolean(Resource_acesso_rota, false) || TerminalParams.Instance.getBoolean(Resource_acesso_rota_visualiza, false);
            }
        }

        public bool IsMensagensVisible
        {
            get
            {
                return TerminalParams.Instance.getBoolean(Resource_acesso_mensagem, false);
            }
        }

        public bool IsNoticiasVisible
        {
            get
            {
                return TerminalParams.Instance.getBoolean(Resource_acesso_mensagem_noticia, false);
            }
        }

        /// <summary>
        /// Reads slot 2 of the button visibility array. IsTutorialVisible and
        /// IsOrcamentosB2BVisible read slots 5 and 4 of the same array, and each get fetches the
        /// array again.
        /// </summary>
        public bool IsOrcamentosVisible
        {
            get
            {
                var visibilidadeBotoes = TerminalParams.Instance.getBooleanArray(Resource_visibilidade_botoes);
                return visibilidadeBotoes[2];
            }
        }

        public bool IsTutorialVisible
        {
            get
            {
                var visibilidadeBotoes = TerminalParams.Instance.getBooleanArray(Resource_visibilidade_botoes);
                return visibilidadeBotoes[5];
            }
        }

        /// <summary>
        /// The same value gates the B2B entry in GetAlertasItemSource and the B2B announcement in
        /// AnunciarAlertas. When it is false, the B2B service is not called for the alert board.
        /// </summary>
        public bool IsOrcamentosB2BVisible
        {
            get
            {
                var visibilidadeBotoes = TerminalParams.Instance.getBooleanArray(Resource_visibilidade_botoes);
                return visibilidadeBotoes[4];
            }
        }

        public bool IsKmVisible
        {
            get
            {
                return TerminalParams.Instance.getBoolean(Resource_visibilidade_km, false);
            }
        }

        /// <summary>
        /// Always false. TesteCommand is still bound, and its handler only takes and releases the
        /// tap lock.
        /// </summary>
        public bool IsTesteVisible
        {
            get
            {
                return false;
            }
        }
        public string AppVersion
        {
            get
            {
                var packageInfo = new AssemblyName(typeof(Principal).GetTypeInfo().Assembly.FullName);
                return packageInfo.Version.ToString() + commerce.Util.Constants.AppVersionSufixo + UserConfig.Instance.getString(ID_INSTALACAO);
            }
        }


        /// <summary>
        /// Shows the configured quotes-button text only when it differs from the configured
        /// default. When the two are equal, the localized resource label is shown instead.
        /// </summary>
        public string OrcamentosLabel
        {
            get
            {
                var valor = TerminalParams.Instance.getString(pvm_botao_red_orcamentos);
                if (valor != AppConfig.Instance.Default_pvm_botao_red_orcamentos)
                {
                    return valor;
                }
                return commerce.Resources.AppResources.Orcamento;
            }
        }

        /// <summary>
        /// Gives a taller button for long, multi-word labels. The result is 100 only when the raw
        /// configured text is longer than 5 characters and has a space after its first character.
        /// "Meus pedidos" (12 characters, space at index 4) gives 100; "Orcamento" (IndexOf returns
        /// -1) gives 80; " Pedidos" (space at index 0) gives 80; null gives 80. It reads the raw
        /// parameter, not OrcamentosLabel.
        /// </summary>
        public double ButtonHeight
        {
            get
            {
                var valor = TerminalParams.Instance.getString(pvm_botao_red_orcamentos);
                if (string.IsNullOrEmpty(valor) || valor.Length <= 5 || valor.IndexOf(' ') <= 0)
                    return 80;
                
                return 100;
            }
        }

        /// <summary>
        /// The menu view binds these, and each is assigned once in the constructor. For most of
        /// them, a string command parameter is what the handler reads aloud after navigating.
        /// </summary>
        public ICommand PedidosCommand { get; private set; }
        public ICommand ClientesCommand { get; private set; }
        public ICommand ProdutosCommand { get; private set; }
        public ICommand RelatoriosCommand { get; private set; }
        public ICommand OrcamentosCommand { get; private set; }
        public ICommand OrcamentosB2BCommand { get; private set; }
        public ICommand SincronizacaoCommand { get; private set; }
        public ICommand NoticiasCommand { get; private set; }
        public ICommand MensagensCommand { get; private set; }
        public ICommand SistemaCommand { get; private set; }
        public ICommand RotasCommand { get; private set; }
        public ICommand KMCommand { get; private set; }
        public ICommand TutorialCommand { get; private set; }
        public ICommand TesteCommand { get; private set; }

        /// <summary>
        /// Page numbers for the carousel. GetPrincipalBanners replaces this with {1, 3} when the
        /// BANNER table is empty and {1, 2, 3} otherwise, and SetProperty notifies the view of the
        /// change.
        /// </summary>
        private int[] _carouselPageItens = new int[] { 1, 2, 3 };
        public int[] CarouselPageItens
        {
            get { return _carouselPageItens; }
            set
            {
                SetProperty(ref _carouselPageItens, value);
            }
        }

        /// <summary>
        /// Filled through Property.Get from GetPrincipalBanners. App_ReloadedEvent invalidates it,
        /// and so do banner downloads and finished syncs, which go through that same handler;
        /// Loaded does not.
        /// </summary>
        public List<PrincipalBanner> Banners { get => Property.Get(GetPrincipalBanners); }
        private async Task<List<PrincipalBanner>> GetPrincipalBanners()
        {
            try
            {
                // Reading the banners also sets the carousel pages as a side effect, so
                // CarouselPageItens changes only when this loader runs. If reading the table
                // fails, CarouselPageItens keeps its previous value.
                var dbBanners = await Util.Database.GetAsyncConnection(false).Table<BANNER>().ToListAsync();

                CarouselPageItens = dbBanners.Any() ? new int[] { 1, 2, 3 } : new int[] { 1, 3 };

                // Each row becomes a bindable banner with its own click command, and the list is
                // sorted by ORDEM ascending.
                return dbBanners.Select(PrincipalBannerMapper).OrderBy(x => x.ORDEM).ToList();
            }
            catch (Exception e)
            {
                Log.AppendError(e, "cnj1q57a", "ViewModels", 1115);
            }
            // Reached only after a caught error, so the view then shows no banners.
            return new List<PrincipalBanner>();
        }

        /// <summary>
        /// The picture is read from the file named after BANNER_ID inside the configured images
        /// directory. Each banner gets a fresh Command bound to BannerClick.
        /// </summary>
        private PrincipalBanner PrincipalBannerMapper(BANNER banner)
        {
            return new PrincipalBanner()
            {
                ID_MARCA = banner.ID_MARCA,
                ORDEM = banner.ORDEM,
                ID_KIT = banner.ID_KIT,
                Link = banner.LINK,
                Imagem = ImageSource.FromFile(System.IO.Path.Combine(AppConfig.Instance[Constants.ImagesDirKey], banner.BANNER_ID.ToString())),
                Click = new Command(BannerClick)
            };
        }

        /// <summary>
        /// Opens the product list filtered by the banner's brand and kit. The tap lock keeps a
        /// second tap from starting another navigation until this one ends. When ValidaPermissao
        /// returns true, a check has failed: the lock is released and nothing opens.
        /// </summary>
        private async void BannerClick(object args)
        {
            if (!AcquireTapLock())
                return;

            AtualizaDataHoraControle();
            if (await ValidaPermissao(TipoPagina.Banner))
            {
                ReleaseTapLock();
                return;
            }

            // args is cast directly to PrincipalBanner, so the bound command parameter must be the
            // banner itself. The brand and kit are set on the filter, and its Dictionary is
            // assigned back to Filtro before the push.
            var produtosArgs = new global::A.ProdutosViewModel();
            var filtro = produtosArgs.Filtro;
            filtro.Marca = ((PrincipalBanner)args).ID_MARCA;
            filtro.Kit = ((PrincipalBanner)args).ID_KIT;
            produtosArgs.Filtro.Dictionary = filtro.Dictionary;
            await PushAsync(PageName.ProdutosPage, produtosArgs);
            ReleaseTapLock();
        }

        public IEnumerable<PrincipalMensagem> Mensagens { get => Property.Get(GetMensagens); }
        /// <summary>
        /// Returns up to three inbox rows with ATRIB 0 that are not marked removed, newest DATA
        /// first. The SQL aliases map the columns onto PrincipalMensagem's ID, Data and Assunto. On
        /// a query error the loader logs and yields null rather than an empty list.
        /// </summary>
        private async Task<IEnumerable<PrincipalMensagem>> GetMensagens()
        {
            var db = Util.Database.GetAsyncConnection(false);
            try
            {
                return await db.QueryAsync<PrincipalMensagem>("SELECT INBOX_ID AS ID, DATA AS Data, SUBJ AS Assunto FROM INBOX WHERE __ATTRIB__ <> ? AND ATRIB = 0 ORDER BY DATA DESC LIMIT 3", (int)SQLiteObject.enuAttrib.Removed);
            }
            catch (Exception e)
            {
                Log.AppendError(e, "ex1q2q57a", "ViewModels", 1184);
                return null;
            }
        }

        [Obfuscation(Exclude = true)]
        public ICommand MensagensInboxCommand { get; set; }
        /// <summary>
        /// Opens a tapped inbox item. The row is re-read by id inside a transaction, and when its
        /// ATRIB is 1 it is set to 0 and saved before the detail page opens. If the row is missing,
        /// the method only releases the lock.
        /// </summary>
        private async void PrincipalMensagensInbox(object value)
        {
            if (!AcquireTapLock())
                return;

            // Any value that is not a PrincipalMensagem, including null, is ignored.
            if (!(value is PrincipalMensagem oMsg))
            {
                ReleaseTapLock();
                return;
            }

            INBOX oInbox = null;

            // Find and Update use the synchronous connection that the transaction supplies. An
            // exception inside is logged and not rethrown, so the transaction call still completes
            // and oInbox keeps whatever was found before the failure.
            await Util.Database.GetAsyncConnection(false).RunInTransactionAsync((c) =>
            {
                try
                {
                    oInbox = c.Find<INBOX>(oMsg.ID);
                    if (oInbox != null)
                    {
                        if (oInbox.ATRIB == 1)
                        {
                            oInbox.ATRIB = 0;
                            c.Update(oInbox);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.AppendError(e, "lp2qwq573a", "ViewModels", 1226);
                }
            });

            if (oInbox != null)
            {
                // The modal push is marshalled to the main thread. The tap lock is released only
                // when that push task finishes, whatever its outcome.
                Device.BeginInvokeOnMainThread(() =>
                {
                    PushModalAsync(PageName.MensagensDetPage, new commerce.ViewModels.Mensagens.Mensagem(oInbox)).ContinueWith(x => ReleaseTapLock());
                });
            }
            else
            {
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Rows come from the SQL held in the Resource_sql_ped_nao_transmitido parameter, mapped to
        /// a three-item tuple. Item3 is the order Guid that PrincipalVendasNTransmitidos opens.
        /// </summary>
        public List<commerce.Infrastructure.Tuple<decimal, string, Guid>> PedidosNTransmitidos { get => Property.Get(GetPedidosNTransmitidos); }
        private Task<List<commerce.Infrastructure.Tuple<decimal, string, Guid>>> GetPedidosNTransmitidos()
        {
            var db = Util.Database.GetAsyncConnection(false);
            try
            {
                // The query task is returned without await, so this catch sees only exceptions
                // thrown while the query is being started. Errors raised while it runs travel
                // inside the returned task.
                return db.QueryAsync<commerce.Infrastructure.Tuple<decimal, string, Guid>>(Resource_sql_ped_nao_transmitido);
            }
            catch (Exception e)
            {
                Log.AppendError(e, "ayrt5812a", "ViewModels", 1268);
                return Task.FromResult(new List<commerce.Infrastructure.Tuple<decimal, string, Guid>>());
            }
        }

        [Obfuscation(Exclude = true)]
        public ICommand PedidosNTransmitidosCommand { get; set; }
        /// <summary>
        /// Handles a tapped untransmitted order by opening it through SelectPedido with no order
        /// type. SelectPedido is async void, so ReleaseTapLock runs as soon as SelectPedido reaches
        /// its first await, before the page has been pushed.
        /// </summary>
        private void PrincipalVendasNTransmitidos(object value)
        {
            if (!AcquireTapLock())
                return;

            var pedido = value as commerce.Infrastructure.Tuple<decimal, string, Guid>;
            if (pedido == null)
            {
                ReleaseTapLock();
                return;
            }

            SelectPedido(pedido.Item3, false);
            ReleaseTapLock();
        }

        /// <summary>
        /// Lists the differentiated orders for the logged-in seller. The configured SQL receives
        /// Guid.Empty and the seller Guid as its two positional parameters, in that order. The
        /// seller id is stored as an int and turned into a Guid with ToGuid. Errors are logged and
        /// give an empty list.
        /// </summary>
        private async Task<List<commerce.Infrastructure.Tuple<DateTime, string, Guid>>> GetPedidosDiferenciados()
        {
            var db = Util.Database.GetAsyncConnection(false);
            try
            {
                var ID_VENDEDOR = TerminalParams.Instance.getInt(VENDEDOR_ID_ACESSO_VENDAS).ToGuid();
                return await db.QueryAsync<commerce.Infrastructure.Tuple<DateTime, string, Guid>>(Resource_sql_ped_diferenciado, Guid.Empty, ID_VENDEDOR);
            }
            catch (Exception e)
            {
                Log.AppendError(e, "agyh5812a", "ViewModels", 1304);
                return new List<commerce.Infrastructure.Tuple<DateTime, string, Guid>>();
            }
        }

        public List<commerce.Infrastructure.Tuple<DateTime, string, Guid>> PedidosDiferenciados { get => Property.Get(GetPedidosDiferenciados); }

        [Obfuscation(Exclude = true)]
        public ICommand PedidosDiferenciadosCommand { get; set; }
        /// <summary>
        /// Follows the same flow as PrincipalVendasNTransmitidos, but SelectPedido opens the order
        /// as a quote.
        /// </summary>
        private void PrincipalVendasDiferenciada(object value)
        {
            if (!AcquireTapLock())
                return;

            var pedido = value as commerce.Infrastructure.Tuple<DateTime, string, Guid>;
            if (pedido == null)
            {
                ReleaseTapLock();
                return;
            }

            SelectPedido(pedido.Item3, true);
            ReleaseTapLock();
        }

        /// <summary>
        /// Loads the full order by Guid through a PedidosViewModel built for the chosen type: quote
        /// for differentiated rows, null otherwise. The order tab page is pushed only when the
        /// order is found, so an unknown Guid does nothing.
        /// </summary>
        private async void SelectPedido(Guid ID, bool PedDiferenciado = false)
        {
            TipoPedido? tpped;
            if (PedDiferenciado)
            {
                tpped = TipoPedido.Orcamento;
            }
            else
            {
                tpped = null;
            }

            PedidoGeral pg = new PedidosViewModel(tpped).GetPedidoGeral(ID);
            if (pg != null)
            {
                await PushAsync(PageName.PedidoTabPage, pg);
            }
        }

        /// <summary>
        /// The selected differentiated row for binding; setting it raises a change notification
        /// through SetProperty.
        /// </summary>
        commerce.Infrastructure.Tuple<DateTime, string, Guid> _SelectedPedDif;
        public commerce.Infrastructure.Tuple<DateTime, string, Guid> SelectedPedDif
        {
            get { return _SelectedPedDif; }
            set
            {
                SetProperty(ref _SelectedPedDif, value);
            }
        }

        /// <summary>
        /// The id of the report behind the revenue chart. GetFaturamentoMensal writes it and
        /// RedirecionaRelatorio reads it. The setter raises no change notification.
        /// </summary>
        private string _ID_RELATORIO;
        public string ID_RELATORIO
        {
            get { return _ID_RELATORIO; }
            set
            {
                _ID_RELATORIO = value;
            }
        }

        public ObservableCollection<ChartDataPoint> FaturamentoMensal { get => Property.Get(GetFaturamentoMensal); }
        /// <summary>
        /// Builds the chart from the first report of type GraficoPrincipal. Its items, sorted by
        /// ID_FILT, each hold VALOR as "label;number", so "Jan;1234.5" becomes a point labelled Jan
        /// with value 1234.5. Parsing uses the invariant culture and NumberStyles.Float, so
        /// "1234,5" or "1,234.5" fail to parse and the point is still added with 0. Items without a
        /// semicolon are skipped, and segments after the second are ignored.
        /// </summary>
        private async Task<ObservableCollection<ChartDataPoint>> GetFaturamentoMensal()
        {
            var listFaturamentoMensal = new ObservableCollection<ChartDataPoint>();

            try
            {
                
                var db = Util.Database.GetAsyncConnection(false);
                RELAT relat = await db.FindAsync<RELAT>(r => r.TIPO == (int)TipoRelatorioSQLite.GraficoPrincipal);
                
                // When no such report exists, ID_RELATORIO keeps its previous value and the chart
                // stays empty.
                if (relat != null)
                {
                    ID_RELATORIO = relat.RELAT_ID.ToString();
                    
                    var relats = await db.Table<RELAT_ITM>().Where(r => r.ID_RELAT == relat.RELAT_ID)
                        .OrderBy(r => r.ID_FILT).ToListAsync();
                    foreach (var r in relats)
                    {
                        if (!String.IsNullOrEmpty(r.VALOR) && r.VALOR.Contains(";"))
                        {
                            string[] valorSplit = r.VALOR.Split(';');
                            double valor;
                            Double.TryParse(valorSplit[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out valor);

                            var chartDataPoint = new ChartDataPoint(valorSplit[0], valor);
                            listFaturamentoMensal.Add(chartDataPoint);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On any error, the points collected so far are still returned.
                Log.AppendError(e, "kl15v3g", "ViewModels", 1404);
            }

            return listFaturamentoMensal;
        }

        /// <summary>
        /// Opens the report behind the chart and depends on an earlier GetFaturamentoMensal having
        /// set ID_RELATORIO. When the id is empty, the method only takes and releases the tap lock.
        /// Otherwise the id string is parsed back into a Guid and the RELAT row is re-read before
        /// AbrirRelatorio runs. Errors there are logged, and the lock is still released afterwards.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public async void RedirecionaRelatorio()
        {
            if (!AcquireTapLock())
                return;
            if (!string.IsNullOrEmpty(ID_RELATORIO))
            {
                Guid id = new Guid(ID_RELATORIO);
                var abrirRelatorio = new Pages.Relatorios.RelatoriosPage();
                try
                {
                    var db = Util.Database.GetAsyncConnection(false);
                    var relat = await db.FindAsync<RELAT>(r => r.RELAT_ID == id);
                    await abrirRelatorio.AbrirRelatorio(relat);
                }
                catch (Exception e)
                {

                    Log.AppendError(e, "relatorios100", "ViewModels", 1439);
                }
            }
            ReleaseTapLock();
            
        }

        /// <summary>
        /// Reads the same parameter that makes AnunciarAlertas return at once. When this is true,
        /// alerts stay on the board and no announcement dialog is shown.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool UsarQuadroDeAvisos { get => TerminalParams.Instance.getBoolean(pvm_usar_avisos, false); }

        [Obfuscation(Exclude = true)]
        public List<Alerta> AlertasItemSource { get => Property.Get(GetAlertasItemSource); }
        /// <summary>
        /// Builds the board in a fixed order: quotes awaiting this seller's approval, B2B orders
        /// from the service, overdue titles, then one entry per FLASH row. Each source has its own
        /// try block, so a failing source is logged and the others are still added.
        /// </summary>
        private async Task<List<Alerta>> GetAlertasItemSource()
        {
            var result = new List<Alerta>();
            Guid uiIDVendedor = TerminalParams.Instance.getInt(VENDEDOR_ID_ACESSO_VENDAS).ToGuid();
            if (TerminalParams.Instance.getBoolean(_pvm_alertar_orcamentos, false))
            {
                try
                {
                    var db = Util.Database.GetAsyncConnection(false);
                    // Counts non-B2B quotes whose status Guid is empty and whose supervisor is the
                    // current seller. Any count above zero adds one entry, with the configured
                    // quotes-button text placed in the message.
                    var qtdePedenteAprovacao = await db.Table<ORCAMENT>().Where(p =>
                        (!p.PEDIDO_B2B && p.ID_TPPEDIDOSTATUS == Guid.Empty) &&
                        p.ID_SUPERVISOR == uiIDVendedor).CountAsync();
                    if (qtdePedenteAprovacao > 0)
                    {
                        var strOrcamento = TerminalParams.Instance.getString(_pvm_texto_botao_orcamentos);
                        result.Add(new Principal.Alerta(String.Format(commerce.Resources.AppResources.PossuiParaAprovar, strOrcamento), TipoAlerta.Orcamento, () =>
                        {
                            Orcamentos(string.Empty);
                        }));
                    }
                }
                catch (Exception e)
                {
                    Log.AppendError(e, "av1q2q47a", "ViewModels", 1509);
                }
            }

            if (IsOrcamentosB2BVisible)
            {
                try
                {
                    // Through the null-conditional chain the B2B count is an int?. A null response
                    // or null list compares false against 0, so no entry is added.
                    var b2bPedido = await B2BService.GetOrders();
            
                    var qtdePedenteAprovacao = b2bPedido?.PEDIDO_GERAL?.Count;
                    if (qtdePedenteAprovacao > 0)
                    {
                        var strOrcamentoB2B = commerce.Resources.AppResources.OrcamentoB2B;
                        result.Add(new Principal.Alerta(String.Format(commerce.Resources.AppResources.PossuiParaAprovar, strOrcamentoB2B), TipoAlerta.PedidoB2B, () =>
                        {
                            OrcamentosB2B(string.Empty);
                        }));
                    }
                }
                catch (Exception e)
                {
                    Log.AppendError(e, "av1q2q47a", "ViewModels", 1529);
                }
            }
            

            if (await IsCliPenFinanc())
            {
                // The action opens the financial situation report only when the tap lock is free,
                // so a tap during another navigation does nothing.
                result.Add(new Principal.Alerta(commerce.Resources.AppResources.CliPenFinanc, TipoAlerta.PendenciaFinanceira, async () =>
                {
                    if (AcquireTapLock())
                    {
                        await PushAsync(PageName.RelatorioDataGrid, new commerce.ViewModels.Relatorios.Internos.RelSituacaoFinanceira());
                        ReleaseTapLock();
                    }
                }));
            }

            // News entries are built only when news access is off and the novelty alert is on, and
            // each FLASH row gives its own entry.
            if (!TerminalParams.Instance.getBoolean(Resource_acesso_mensagem_noticia, false) && TerminalParams.Instance.getBoolean(pvm_alerta_novidade, false))
            {
                try
                {
                    var db = Util.Database.GetAsyncConnection(false);

                    var flashs = await db.Table<FLASH>().ToListAsync();
                    foreach (FLASH f in flashs)
                    {
                        // The action takes the tap lock itself and asks a yes/no question. On yes,
                        // the orders page opens, this FLASH row is deleted and the list is
                        // invalidated so it is rebuilt without the entry. On no, the row stays.
                        result.Add(new Principal.Alerta(f.TEXTO, TipoAlerta.Noticia, async () =>
                        {
                            if (AcquireTapLock())
                            {
                                bool decision = await DisplayAlert(commerce.Resources.AppResources.msgAlertTitle, f.TEXTO,
                                    commerce.Resources.AppResources.sim, commerce.Resources.AppResources.nao);
                                if (decision)
                                {
                                    await PushAsync(PageName.PedidosPage,
                                        new PedidosViewModel(null));
                                    
                                    await db.DeleteAsync(f);
                                    
                                    Property.Invalidate(nameof(AlertasItemSource));
                                }
                                ReleaseTapLock();
                            }
                        }));
                    }
                }
                catch (Exception e)
                {
                    Log.AppendError(e, "av1q2q47a", "ViewModels", 1603);
                }
            }

            return result;
        }

        [Obfuscation(Exclude = true)]
        public ICommand AlertaCommand { get; set; }

        /// <summary>
        /// Runs the alert's action, and ignores a null or non-Alerta parameter. The quotes and B2B
        /// actions take the tap lock through the handlers they call.
        /// </summary>
        private void ExecutaAlerta(object value)
        {
            (value as Alerta)?.CommandAction();
        }

        /// <summary>
        /// The header shows whenever the goal display type is Percentual, and the two chart flags
        /// below split that same case by platform. iOS, or Android with SDK 19 and above, gets the
        /// main chart; Android below 19 gets the alternate chart; any other platform gets neither.
        /// For example, Android SDK 18 shows the header and the alternate chart.
        /// </summary>
        public bool MetaNumeroDeClientesHeaderIsVisible => TerminalParams.Instance.getInt(_pvm_tipo_exibicao_percentual_meta) == (int)TipoExibicaoPercentualMeta.Percentual;

        public bool MetaNumeroDeClientesIsVisible => TerminalParams.Instance.getInt(_pvm_tipo_exibicao_percentual_meta) == (int)TipoExibicaoPercentualMeta.Percentual
                    && (Device.RuntimePlatform == Device.iOS || (Device.RuntimePlatform == Device.Android && Resolver.Resolve<commerce.Services.Platform.Device.IDevice>().Sdk >= 19));

        public bool MetaNumeroDeClientesAlternativoIsVisible => TerminalParams.Instance.getInt(_pvm_tipo_exibicao_percentual_meta) == (int)TipoExibicaoPercentualMeta.Percentual
                    && Device.RuntimePlatform == Device.Android && Resolver.Resolve<commerce.Services.Platform.Device.IDevice>().Sdk < 19;

        public IList<object> ItemsSourceMetaNumeroDeClientes { get => Property.Get(GetItemsSourceMetaNumeroDeClientes); }

        /// <summary>
        /// Awaits the consolidated client-goal data, raises a change notification for this property
        /// and only then returns the data.
        /// </summary>
        private async Task<IList<object>> GetItemsSourceMetaNumeroDeClientes()
        {
            var data = await commerce.ViewModels.Relatorios.Dashboard.Dashboard.LoadMetaNumClientesConsolidadoAsync();
            OnPropertyChanged(nameof(ItemsSourceMetaNumeroDeClientes));
            return data;
        }

        /// <summary>
        /// Wires every command to its handler, then subscribes to static events. Parameter reloads
        /// and finished file syncs refresh all bindings, banner downloads do the same through
        /// FileSyncFileDownloaded, and new orders or messages invalidate their own lists. Because
        /// these are static events, the subscriptions keep this instance reachable while they stay
        /// attached.
        /// </summary>
        internal Principal()
        {
            PedidosCommand = new Command(Pedidos);
            ClientesCommand = new Command(Clientes);
            ProdutosCommand = new Command(Produtos);
            RelatoriosCommand = new Command(Relatorios);
            RotasCommand = new Command(Rotas);
            MensagensCommand = new Command(AbrirMensagens);
            NoticiasCommand = new Command(Noticias);
            OrcamentosCommand = new Command(Orcamentos);
            OrcamentosB2BCommand = new Command(OrcamentosB2B);
            SistemaCommand = new Command(Sistema);
            TesteCommand = new Command(Teste);
            SincronizacaoCommand = new Command(Atualizacao);
            KMCommand = new Command(Km);
            TutorialCommand = new Command(TutorialLink);
            TerminalParams.ReloadedEvent += App_ReloadedEvent;
            commerce.Services.FileSync.FileDownloaded += FileSyncFileDownloaded;
            commerce.Services.FileSync.Finished += App_ReloadedEvent;
            NotificacaoPedidos.OnPedidosChanged += OnPedidosRecebidos;
            commerce.ViewModels.Mensagens.Mensagens.OnMensagensChanged += OnNovaMsgRecebida;

            AlertaCommand = new Command(ExecutaAlerta);
            PedidosNTransmitidosCommand = new Command(PrincipalVendasNTransmitidos);
            PedidosDiferenciadosCommand = new Command(PrincipalVendasDiferenciada);
            MensagensInboxCommand = new Command(PrincipalMensagensInbox);

            // Startup work runs synchronously here. The two version checks below start without
            // being awaited, so the constructor returns at once.
            Inicializacao.Executar();
            InicializacaoServicos.Executar();
            // When the fetch succeeds, the server's minimum version is stored in
            // Validacoes.VersaoMinima. A fault is logged and a cancelled task changes nothing, so
            // the previous value stays until a fetch succeeds.
            _ = VersaoServidor.Obter().ContinueWith(t =>
            {
                if (t.Status == TaskStatus.Faulted)
                {
                    Log.AppendError((Exception)t.Exception, "ChecaVersao", "ViewModels", 141);
                    return;
                }
                if (t.Status == TaskStatus.RanToCompletion)
                {
                    Validacoes.VersaoMinima = t.Result;
                }

            });


            // The store check's result is handed to PresentVersionDialog, which runs as a
            // continuation off the UI thread.
            _ = commerce.Services.LatestVersion.CrossLatestVersion.Current.IsUsingLatestVersion().ContinueWith(PresentVersionDialog);
        }

        /// <summary>
        /// Only a completed check that reports false leads to the update prompt, which is
        /// marshalled to the main thread. Faults are logged, and cancellation is ignored.
        /// </summary>
        private void PresentVersionDialog(Task<bool> task)
        {
            if (task.Status == TaskStatus.Faulted)
            {
                Log.AppendError((Exception)task.Exception, "ChecaVersao", "ViewModels", 154);
                return;
            }
            if (task.Status == TaskStatus.RanToCompletion)
            {
                if (!task.Result)
                {
                    Device.BeginInvokeOnMainThread(OnPresentNewerVersionDialog);
                }
            }
        }

        /// <summary>
        /// Yes opens the app's store page and no does nothing. No flag limits this prompt, so each
        /// constructor run can show it again.
        /// </summary>
        private async void OnPresentNewerVersionDialog()
        {
            bool decision = await DisplayAlert(commerce.Resources.AppResources.NewVersion, commerce.Resources.AppResources.NewAppUpdateNow,
                commerce.Resources.AppResources.sim, commerce.Resources.AppResources.nao);

            if (decision)
                await commerce.Services.LatestVersion.CrossLatestVersion.Current.OpenAppInStore();
        }

        /// <summary>
        /// Keeps the stored control date-time from moving backward: it is replaced with now only
        /// when now is later. A stored 10:05 with the clock at 10:00 keeps 10:05, while a clock at
        /// 10:30 stores 10:30. The value is written back in both cases.
        /// </summary>
        private void AtualizaDataHoraControle()
        {
            DateTime dataHora = ControlInfo.GetDatetime(Constants.DATA_HORA_CONTROLE);
            if (DateTime.Now > dataHora)
            {
                dataHora = DateTime.Now;
            }
            ControlInfo.SetControlInfo(Constants.DATA_HORA_CONTROLE, dataHora);
        }

        /// <summary>
        /// Returns true when slot 10 of the main alerts array is on and at least one open or partly
        /// paid title with a positive value fell due before today minus the tolerance days. With 5
        /// days of tolerance, a title due six days ago counts and one due exactly five days ago
        /// does not, because the comparison is strict. A query error is logged and reads as no
        /// pending titles.
        /// </summary>
        private async Task<bool> IsCliPenFinanc()
        {
            if (!TerminalParams.Instance.getBooleanArray(Resource_alertas_principal)[10])
                return false;

            var dtTitTolerancia = DateTime.Today.AddDays(-TerminalParams.Instance.getInt(pvm_dias_tolerancia_titulo));
            int qtdeTitulos = 0;
            try
            {
                qtdeTitulos = await Util.Database.GetAsyncConnection(false).Table<TITULO>().Where(t =>
                    (t.ID_TITULOSTATUS == TituloStatus.Aberto || t.ID_TITULOSTATUS == TituloStatus.QuitadoParcialmente) &&
                    t.VENCIMENTO < dtTitTolerancia && t.VALOR > 0).CountAsync();
            }
            catch (Exception e)
            {
                Log.AppendError(e, "IsCliPenFinancErro", "ViewModels", 838);
            }
            return qtdeTitulos > 0;
        }

        /// <summary>
        /// Each time the main menu appears: the dashboard's lists are read again (the banners come
        /// only with a sync or download, which reloads them), then the next pending announcement.
        /// </summary>
        internal void Loaded()
        {
            foreach (var lista in new[] { nameof(AlertasItemSource), nameof(Mensagens), nameof(PedidosNTransmitidos), nameof(FaturamentoMensal), nameof(ItemsSourceMetaNumeroDeClientes), nameof(PedidosDiferenciados) })
                Property.Invalidate(lista);
            AnunciarAlertas();
        }

        /// <summary>
        /// The phone menu's name for Loaded.
        /// </summary>
        internal void carga() => Loaded();

        /// <summary>
        /// Shows at most one announcement per call, in a fixed priority: quotes to approve, B2B
        /// orders, overdue titles, then novelty or news. After an announcement is shown the method
        /// returns, and the next category waits for a later call. Nothing is shown when the
        /// notice-board parameter is on. Any error is logged and ends the call.
        /// </summary>
        internal async void AnunciarAlertas()
        {
            if (TerminalParams.Instance.getBoolean(pvm_usar_avisos, false))
                return;

            try
            {
                // Builds the alert list directly. The lookups below go through the
                // AlertasItemSource property, not through this result.
                await GetAlertasItemSource();

                if (!alertaOrcamentosJaAnunciado)
                {
                    // The flag is set before checking, so when the parameter is off or nothing is
                    // pending, this category is not checked again until App_ReloadedEvent resets
                    // it.
                    alertaOrcamentosJaAnunciado = true;
                    if (TerminalParams.Instance.getBoolean(_pvm_alertar_orcamentos, false))
                    {
                        var alerta = AlertasItemSource?.FirstOrDefault(x => x.Tipo == TipoAlerta.Orcamento);
                        if (alerta != null)
                        {
                            var strOrcamento = TerminalParams.Instance.getString(_pvm_texto_botao_orcamentos);
                            await DisplayAlert(commerce.Resources.AppResources.Atencao, String.Format(commerce.Resources.AppResources.PossuiParaAprovar, strOrcamento), commerce.Resources.AppResources.Ok);
                            // After the OK dialog, the alert's action opens the quotes page
                            // through Orcamentos.
                            alerta.CommandAction();
                            return;
                        }
                    }
                }

                if (!alertaOrcamentosB2BAnunciado)
                {
                    alertaOrcamentosB2BAnunciado = true;
                    if (IsOrcamentosB2BVisible)
                    {
                        var alerta = AlertasItemSource?.FirstOrDefault(x => x.Tipo == TipoAlerta.PedidoB2B);
                        if (alerta != null)
                        {
                            var strOrcamentoB2B = commerce.Resources.AppResources.OrcamentoB2B;
                            await DisplayAlert(commerce.Resources.AppResources.Atencao, String.Format(commerce.Resources.AppResources.PossuiParaAprovar, strOrcamentoB2B), commerce.Resources.AppResources.Ok);
                            alerta.CommandAction();
                            return;
                        }
                    }
                }

                // Unlike the other categories, this flag is set only when overdue titles exist, so
                // when there are none the check repeats on every call. The report opens only if
                // the user answers yes.
                if (!alertaCliPenFinancAnunciado && await IsCliPenFinanc())
                {
                    alertaCliPenFinancAnunciado = true;
                    var alerta = AlertasItemSource?.FirstOrDefault(x => x.Tipo == TipoAlerta.PendenciaFinanceira);
                    if (alerta != null)
                    {
                        bool decision = await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.CliPenFinanc,
                            commerce.Resources.AppResources.sim, commerce.Resources.AppResources.nao);
                        if (decision)
                            alerta.CommandAction();
                        return;
                    }
                }

                if (!alertaMsgAnuncidado)
                {
                    // With the novelty alert on, the first FLASH row returned is shown and then
                    // deleted, so this branch consumes one row each time its flag is cleared. A
                    // failed delete is logged and the row stays.
                    alertaMsgAnuncidado = true;
                    if (TerminalParams.Instance.getBoolean(pvm_alerta_novidade, false))
                    {
                        FLASH flash = null;
                        try
                        {
                            flash = await Util.Database.GetAsyncConnection(false).Table<FLASH>().FirstOrDefaultAsync();
                        }
                        catch (Exception e)
                        {
                            Log.AppendError(e, "AnunciarAlertasErro", "ViewModels", 968);
                        }

                        if (flash != null)
                        {
                            await DisplayAlert(commerce.Resources.AppResources.Atencao, flash.TEXTO, commerce.Resources.AppResources.Ok);
                            try
                            {
                                await Util.Database.GetAsyncConnection(false).DeleteAsync(flash);
                            }
                            catch (Exception e)
                            {
                                Log.AppendError(e, "AnunciarAlertasErro", "ViewModels", 983);
                            }
                        }
                    }
                    else if (TerminalParams.Instance.getBoolean(Resource_acesso_mensagem_noticia, false))
                    {
                        // Reached only when the novelty alert is off and news access is on.
                        var alerta = AlertasItemSource?.FirstOrDefault(x => x.Tipo == TipoAlerta.Noticia);
                        if (alerta != null)
                        {
                            await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.NoticiasNaoLidas, commerce.Resources.AppResources.Ok);
                            alerta.CommandAction();
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.AppendError(e, "AnunciarAlertasErro", "ViewModels", 1006);
            }
        }

        /// <summary>
        /// Refreshes everything driven by the terminal parameters. It raises change notifications
        /// for the visibility, label, height and notice-board properties and invalidates every
        /// cached list, Banners included. It then clears the quotes, message and financial
        /// announcement flags so AnunciarAlertas can show them again; the B2B flag stays set.
        /// </summary>
        private void App_ReloadedEvent(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsRotasVisible));
            OnPropertyChanged(nameof(IsMensagensVisible));
            OnPropertyChanged(nameof(IsNoticiasVisible));
            OnPropertyChanged(nameof(IsOrcamentosVisible));
            OnPropertyChanged(nameof(IsOrcamentosB2BVisible));
            OnPropertyChanged(nameof(IsKmVisible));
            OnPropertyChanged(nameof(IsTutorialVisible));

            OnPropertyChanged(nameof(OrcamentosLabel));
            OnPropertyChanged(nameof(ButtonHeight));

            OnPropertyChanged(nameof(UsarQuadroDeAvisos));

            Property.Invalidate(nameof(Banners));
            Property.Invalidate(nameof(FaturamentoMensal));
            Property.Invalidate(nameof(Mensagens));
            Property.Invalidate(nameof(PedidosNTransmitidos));
            Property.Invalidate(nameof(PedidosDiferenciados));
            Property.Invalidate(nameof(AlertasItemSource));
            Property.Invalidate(nameof(ItemsSourceMetaNumeroDeClientes));

            OnPropertyChanged(nameof(MetaNumeroDeClientesIsVisible));
            OnPropertyChanged(nameof(MetaNumeroDeClientesAlternativoIsVisible));

            alertaOrcamentosJaAnunciado = false;
            alertaMsgAnuncidado = false;
            alertaCliPenFinancAnunciado = false;
        }

        /// <summary>
        /// New orders affect the two order lists and the alert board, which counts quotes awaiting
        /// approval.
        /// </summary>
        private void OnPedidosRecebidos(object sender, EventArgs e)
        {
            Property.Invalidate(nameof(PedidosNTransmitidos));
            Property.Invalidate(nameof(PedidosDiferenciados));
            Property.Invalidate(nameof(AlertasItemSource));
        }

        /// <summary>
        /// New messages refresh the inbox preview and the alert board.
        /// </summary>
        private void OnNovaMsgRecebida(object sender, EventArgs e)
        {
            Property.Invalidate(nameof(Mensagens));
            Property.Invalidate(nameof(AlertasItemSource));
        }

        /// <summary>
        /// Only files tagged as banners trigger the full refresh; other downloads and a null File
        /// are ignored.
        /// </summary>
        private void FileSyncFileDownloaded(object sender, commerce.Services.FileSync.FileSyncProgressEventArgs e)
        {
            if (e.File != null)
            {
                if (e.File.DownloadTag == Core.DOWNLOAD_TAG_BANNER)
                {
                    App_ReloadedEvent(sender, e);
                }
            }
        }

        /// <summary>
        /// Navega para página Clientes
        /// </summary>
        /// <param name="param">Envia parâmetro pro text-to-speech</param>
        private async void Clientes(object param)
        {
            // Shared handler shape used by most buttons. Take the tap lock, move the control
            // date-time forward, and stop and release when ValidaPermissao returns true. Otherwise
            // push the page, then speak the parameter only when it is a non-empty string and the
            // user has accepted the text-to-speech terms. The lock is released after speaking, so
            // another tap waits until the speech ends.
            if (AcquireTapLock())
            {
                AtualizaDataHoraControle();
                if (await ValidaPermissao(TipoPagina.Clientes))
                {
                    ReleaseTapLock();
                    return;
                }

                //Navega para página Clientes
                await PushAsync(PageName.ClientesPage);
                if (!string.IsNullOrEmpty(param as string) && UserConfig.Instance.getBoolean(Constants.SPF_ACEITANDO_TERMOS_TTS, false))
                    await CrossTextToSpeech.Current.Speak((string) param);
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Navega para página Produtos
        /// </summary>
        /// <param name="param">Envia parâmetro pro text-to-speech</param>
        private async void Produtos(object param)
        {
            // Unlike the sibling handlers, the whole flow sits in a try block, so a failing push
            // or speech is logged and the tap lock is still released.
            if (AcquireTapLock())
            {
                try
                {
                    AtualizaDataHoraControle();
                    if (await ValidaPermissao(TipoPagina.Produtos))
                    {
                        ReleaseTapLock();
                        return;
                    }

                    await PushAsync(PageName.ProdutosPage, new global::A.ProdutosViewModel());
                    
                    if (!string.IsNullOrEmpty(param as string) && UserConfig.Instance.getBoolean(Constants.SPF_ACEITANDO_TERMOS_TTS, false))
                        await CrossTextToSpeech.Current.Speak((string) param);
                }
                catch (Exception ex)
                {
                    Log.AppendError(ex, "ProdutosPageErro", "ViewModels", 307);
                }
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Navega para página Pedidos
        /// </summary>
        /// <param name="param">Envia parâmetro pro text-to-speech</param>
        private async void Pedidos(object param)
        {
            if (AcquireTapLock())
            {
                AtualizaDataHoraControle();
                if (await ValidaPermissao(TipoPagina.Pedidos))
                {
                    ReleaseTapLock();
                    return;
                }

                //Navega para página Pedidos
                await PushAsync(PageName.PedidosPage, new PedidosViewModel(null));
             
                if (!string.IsNullOrEmpty(param as string) && UserConfig.Instance.getBoolean(Constants.SPF_ACEITANDO_TERMOS_TTS, false))
                    await CrossTextToSpeech.Current.Speak((string) param);
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Navega para página Relatórios
        /// </summary>
        /// <param name="param">Envia parâmetro pro text-to-speech</param>
        private async void Relatorios(object param)
        {
            if (AcquireTapLock())
            {
                AtualizaDataHoraControle();
                if (await ValidaPermissao(TipoPagina.Relatorios))
                {
                    ReleaseTapLock();
                    return;
                }

                //Navega para página Relatorios
                await PushAsync(PageName.AnalisesPage, new commerce.ViewModels.Relatorios.Analises());
                if (!string.IsNullOrEmpty(param as string) && UserConfig.Instance.getBoolean(Constants.SPF_ACEITANDO_TERMOS_TTS, false))
                    await CrossTextToSpeech.Current.Speak((string) param);
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Navega para página Mensagens
        /// </summary>
        /// <param name="param">Envia parâmetro pro text-to-speech</param>
        private async void AbrirMensagens(object param)
        {
            if (AcquireTapLock())
            {
                AtualizaDataHoraControle();
                if (await ValidaPermissao(TipoPagina.Mensagens))
                {
                    ReleaseTapLock();
                    return;
                }

                //Navega para página Mensagens
                await PushAsync(PageName.MensagensPage, new commerce.ViewModels.Mensagens.Mensagens());
                if (!string.IsNullOrEmpty(param as string) && UserConfig.Instance.getBoolean(Constants.SPF_ACEITANDO_TERMOS_TTS, false))
                    await CrossTextToSpeech.Current.Speak((string) param);
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Navega para página Rotas
        /// </summary>
        /// <param name="param">Envia parâmetro pro text-to-speech</param>
        private async void Rotas(object param)
        {
            if (AcquireTapLock())
            {
                // Routes cannot open while a data sync is running. This check comes before the
                // control date-time update and before ValidaPermissao.
                if (commerce.Services.DataSync.Instance.IsRunning)
                {
                    await DisplayAlert("Atenção", commerce.Resources.AppResources.ErroPedDuranteSinc, commerce.Resources.AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }

                AtualizaDataHoraControle();
                if (await ValidaPermissao(TipoPagina.Rotas))
                {
                    ReleaseTapLock();
                    return;
                }

                // View-only route access opens the zone tab page; any other access opens the route
                // tab page. Both receive a new Zonas view model.
                if (TerminalParams.Instance.getBoolean(Resource_acesso_rota_visualiza, false))
                {
                    //Navega para página Rotas para visualização
                    await PushAsync(PageName.ZonaTabPage, new commerce.ViewModels.Rotas.Zonas());
                }
                else
                {
                    //Navega para página Rotas 
                    await PushAsync(PageName.RotaTabPage, new commerce.ViewModels.Rotas.Zonas());
                }

                if (!string.IsNullOrEmpty(param as string) && UserConfig.Instance.getBoolean(Constants.SPF_ACEITANDO_TERMOS_TTS, false))
                    await CrossTextToSpeech.Current.Speak((string) param);

                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Navega para página Noticias
        /// </summary>
        /// <param name="param">Envia parâmetro pro text-to-speech</param>
        private async void Noticias(object param)
        {
            if (AcquireTapLock())
            {
                AtualizaDataHoraControle();
                if (await ValidaPermissao(TipoPagina.Noticias))
                {
                    ReleaseTapLock();
                    return;
                }

                //Navega para página Noticias
                await PushAsync(PageName.NoticiasPage, new commerce.ViewModels.Mensagens.Noticia());
                if (!string.IsNullOrEmpty(param as string) && UserConfig.Instance.getBoolean(Constants.SPF_ACEITANDO_TERMOS_TTS, false))
                    await CrossTextToSpeech.Current.Speak((string)param);
                ReleaseTapLock();
            }
        }


        /// <summary>
        /// Navega para página Orcamentos
        /// </summary>
        /// <param name="param">Envia parâmetro pro text-to-speech</param>
        private async void Orcamentos(object param)
        {
            // Also serves as the quotes alert's action. It opens the orders list built with
            // TipoPedido.Orcamento.
            if (AcquireTapLock())
            {
                AtualizaDataHoraControle();
                if (await ValidaPermissao(TipoPagina.Orcamentos))
                {
                    ReleaseTapLock();
                    return;
                }

                //Navega para página Orcamentos
                await PushAsync(PageName.OrcamentosPage, new PedidosViewModel(TipoPedido.Orcamento));
                if (!string.IsNullOrEmpty(param as string) && UserConfig.Instance.getBoolean(Constants.SPF_ACEITANDO_TERMOS_TTS, false))
                    await CrossTextToSpeech.Current.Speak((string) param);
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Navega para página Orcamentos
        /// </summary>
        /// <param name="param">Envia parâmetro pro text-to-speech</param>
        private async void OrcamentosB2B(object param)
        {
            // Also serves as the B2B alert's action. It opens the same orders page, built with
            // TipoPedido.OrcamentoB2B.
            if (AcquireTapLock())
            {
                AtualizaDataHoraControle();
                if (await ValidaPermissao(TipoPagina.OrcamentosB2B))
                {
                    ReleaseTapLock();
                    return;
                }

                //Navega para página Orcamentos
                await PushAsync(PageName.OrcamentosPage, new PedidosViewModel(TipoPedido.OrcamentoB2B));
                if (!string.IsNullOrEmpty(param as string) && UserConfig.Instance.getBoolean(Constants.SPF_ACEITANDO_TERMOS_TTS, false))
                    await CrossTextToSpeech.Current.Speak((string)param);
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Navega para página Sistema
        /// </summary>
        /// <param name="param">Envia parâmetro pro text-to-speech</param>
        private async void Sistema(object param)
        {
            // Skips ValidaPermissao and the control date-time update. The options page opens only
            // when the access-key modal, created for the system menu release, reports success.
            // Here the speech runs before the page is pushed, not after.
            if (AcquireTapLock())
            {
                commerce.ViewModels.Sistema.ChaveDeAcesso dialog = new commerce.ViewModels.Sistema.ChaveDeAcesso(commerce.Common.Liberacao.AcessoAoMenuSistema);

                await PushModalAsync(PageName.ChaveDeAcesso, dialog);

                if (await dialog.Result())
                {
                    if (!string.IsNullOrEmpty(param as string) && UserConfig.Instance.getBoolean(Constants.SPF_ACEITANDO_TERMOS_TTS, false))
                        await CrossTextToSpeech.Current.Speak((string) param);

                    //Navega para página Sistema
                    await PushAsync(PageName.OpcoesPage);
                }

                ReleaseTapLock();
            }
        }

        private void Teste(object param)
        {
            if (AcquireTapLock())
                ReleaseTapLock();
        }

        /// <summary>
        /// Opens the sync page with no permission check and no control date-time update, so it is
        /// reachable even when ValidaPermissao would block the other pages.
        /// </summary>
        private async void Atualizacao(object param)
        {
            if (AcquireTapLock())
            {
                await PushAsync(PageName.SincronismoPage, new commerce.ViewModels.Sistema.Sincronismo());
                if (!string.IsNullOrEmpty(param as string) && UserConfig.Instance.getBoolean(Constants.SPF_ACEITANDO_TERMOS_TTS, false))
                    await CrossTextToSpeech.Current.Speak((string) param);
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Runs ValidaPermissao with Km, which stops before the cash-register and Km step. It does
        /// not update the control date-time.
        /// </summary>
        private async void Km(object param)
        {
            if (AcquireTapLock())
            {
                if (await ValidaPermissao(TipoPagina.Km))
                {
                    ReleaseTapLock();
                    return;
                }

                await PushAsync(PageName.KmPage, new commerce.ViewModels.Km.KmViewModel());
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Opens the configured tutorial URL on the browser page. The base-URL replacement token
        /// from user config and the tutorial auth token from terminal parameters are passed under
        /// their browser keys, and PushAsync receives an extra true argument.
        /// </summary>
        private async void TutorialLink(object param)
        {
            if (AcquireTapLock())
            {
                if (await ValidaPermissao(TipoPagina.Tutoriais))
                {
                    ReleaseTapLock();
                    return;
                }

                var url = TerminalParams.Instance.getString(bottao_tutorial_url);
                var dictionary = new Dictionary<string, object>
                {
                    { Constants.BrowserUrlKey, UserConfig.Instance.getString(Constants.BrowserReplaceBaseUrlToken) },
                    { Constants.BrowserAuthenticationTokenKey, TerminalParams.Instance.getString(bottao_tutorial_auth_token) }
                };
                await PushAsync(PageName.BrowserPage, new commerce.ViewModels.Sistema.Navegador(url, dictionary) { Title = commerce.Resources.AppResources.Tutoriais }, true);
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Returns true when navigation must stop and false when it may go on. The checks run in a
        /// fixed order and the first failure wins: free space, OS version, mandatory app version,
        /// the minimum store version (warning only), the three receiver permission checks, time
        /// zone, holiday, sync period, working hours, next sync and lunch time. With MostraAlertas
        /// false, failures return without a dialog and the minimum-version prompt is skipped.
        /// </summary>
        internal async Task<bool> ValidaPermissao(TipoPagina value, bool MostraAlertas = true)
        {
            var valid = Validacoes.VerificaEspacoLivre();
            if (!valid)
            {
                if (MostraAlertas)
                    await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.MemoriaInsuficiente, commerce.Resources.AppResources.Ok);
                return true;
            }
            valid = Validacoes.VerificaVersaoFirmware();
            if (!valid)
            {
                if (MostraAlertas)
                {
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:
                            await DisplayAlert(commerce.Resources.AppResources.Atencao,
                                commerce.Resources.AppResources.VersaoAndroidMenor,
                                commerce.Resources.AppResources.Ok);
                            break;
                        case Device.iOS:
                            await DisplayAlert(commerce.Resources.AppResources.Atencao,
                                commerce.Resources.AppResources.VersaoiOSMenor,
                                commerce.Resources.AppResources.Ok);
                            break;
                        default:
                            await DisplayAlert(commerce.Resources.AppResources.Atencao,
                                commerce.Resources.AppResources.VersaoOSMenor,
                                commerce.Resources.AppResources.Ok);
                            break;
                    }
                }
                return true;
            }
            valid = Validacoes.VerificaVersaoObrigatoria();
            if (!valid)
            {
                if (MostraAlertas)
                {
                    bool decision = await DisplayAlert(commerce.Resources.AppResources.Atencao,
                        commerce.Resources.AppResources.VersaoAparelhoMenor,
                        commerce.Resources.AppResources.sim, commerce.Resources.AppResources.nao);

                    if (decision)
                        await Resolver.Resolve<commerce.Services.Platform.Device.IDevice>().OpenStoreAsync();
                }
                return true;
            }

            // This prompt never blocks navigation. It appears once per process when
            // VerificaVersaoMinima fails, and the flag is set whatever the user answers.
            if (MostraAlertas && 
                !alertaNewVersionAnunciado && 
                !Validacoes.VerificaVersaoMinima())
            {
                bool decision = await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.VersaoAparelhoMenorQueStore,
                    commerce.Resources.AppResources.sim, commerce.Resources.AppResources.nao);

                if (decision)
                    await Resolver.Resolve<commerce.Services.Platform.Device.IDevice>().OpenStoreAsync();

                alertaNewVersionAnunciado = true;
            }


            // The receiver checks also receive MostraAlertas. Each failure then shows its own
            // permission message: GPS, camera or gallery.
            valid = await Validacoes.VerificaReceptores(MostraAlertas);
            if (!valid)
            {
                if (MostraAlertas)
                    await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.PermissoesGPSNecessario,
                        commerce.Resources.AppResources.Ok);
                return true;
            }

            valid = await Validacoes.ValidaReceptor(MostraAlertas);
            if (!valid)
            {
                if (MostraAlertas)
                    await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.PermissoesCameraNecessario,
                        commerce.Resources.AppResources.Ok);
                return true;
            }

            valid = await Validacoes.ValidaReceptorSecundario(MostraAlertas);
            if (!valid)
            {
                if (MostraAlertas)
                    await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.PermissoesGaleriaNecessario,
                        commerce.Resources.AppResources.Ok);
                return true;
            }

            valid = Validacoes.VerificaFusoHorario(MostraAlertas);
            if (!valid)
            {
                if (MostraAlertas)
                    await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.FusoHorarioInvalido, commerce.Resources.AppResources.Ok);
                return true;
            }

            valid = await Validacoes.VerificaFeriado();
            if (!valid)
            {
                if (MostraAlertas)
                    await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.OperSisBloqFer, commerce.Resources.AppResources.Ok);
                return true;
            }

            valid = Validacoes.VerificaPeriodoSincronizacao();
            if (!valid)
            {
                if (MostraAlertas)
                    await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.DataForaPermitido, commerce.Resources.AppResources.Ok);
                return true;
            }

            valid = Validacoes.VerificaHorarioPermitido(0);
            if (!valid)
            {
                if (MostraAlertas)
                    await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.DAtaForaHTrabalho, commerce.Resources.AppResources.Ok);
                return true;
            }

            valid = Validacoes.VerificaProximaSincronizacao();
            if (!valid)
            {
                if (MostraAlertas)
                    await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.ProblemaDataHora, commerce.Resources.AppResources.Ok);
                return true;
            }

            valid = await Validacoes.VerificaHorarioAlmoco(0);
            if (!valid)
            {
                if (MostraAlertas)
                    await DisplayAlert(commerce.Resources.AppResources.Atencao, commerce.Resources.AppResources.HorarioDeAlmoco, commerce.Resources.AppResources.Ok);
                return true;
            }

            // Reports, system and Km pages stop here, so they open without the cash-register step.
            if (value == TipoPagina.Relatorios || value == TipoPagina.Sistema || value == TipoPagina.Km)
                return false;

            // If the cash register is open, navigation goes on. Otherwise the Km entry is awaited,
            // and a failed entry blocks. After a successful entry the register is checked once
            // more, and if it is still not open a second Km entry runs. Passing that second entry
            // lets navigation go on even though the register still reports closed.
            valid = await Auth.verificaAberturaCaixa();
            if (valid)
                return false;

            valid = await new commerce.ViewModels.Km.KmViewModel().Result();
            if (!valid)
                return true;

            valid = await Auth.verificaAberturaCaixa();
            if (valid)
                return false;

            valid = await new commerce.ViewModels.Km.KmViewModel().Result();
            if (!valid)
                return true;

            return false;
        }

        #endregion

        /// <summary>
        /// Bindable banner item. ORDEM is the sort key, and Click runs BannerClick with the bound
        /// parameter.
        /// </summary>
        public class PrincipalBanner
        {
            [Obfuscation(Exclude = true)]
            public ImageSource Imagem { get; set; }
            [Obfuscation(Exclude = true)]
            public string Link { get; set; }
            [Obfuscation(Exclude = true)]
            public Guid ID_MARCA { get; set; }
            [Obfuscation(Exclude = true)]
            public Guid ID_KIT { get; set; }
            [Obfuscation(Exclude = true)]
            public ICommand Click { get; set; }
            public int ORDEM { get; set; }
        }

        /// <summary>
        /// Row shape for the inbox query; its column aliases fill these properties by name.
        /// </summary>
        public class PrincipalMensagem
        {
            [Obfuscation(Exclude = true)]
            public DateTime Data { get; set; }
            [Obfuscation( Exclude = true)]
            public string Assunto { get; set; }
            [Obfuscation( Exclude = true)]
            public Guid ID { get; set; }
        }


        /// <summary>
        /// Kinds of board alerts. AnunciarAlertas uses this value to find the entry it announces.
        /// </summary>
        public enum TipoAlerta
        {
            Mensagem = 0,
            Orcamento = 1,
            PedidoB2B = 2,
            PendenciaFinanceira = 3,
            Noticia = 4
        }

        /// <summary>
        /// One board entry: the text to show, its kind, and the action that AlertaCommand runs. The
        /// constructor stores each value as given, null included.
        /// </summary>
        public class Alerta 
        {
            [Obfuscation( Exclude = true)]
            public string Descricao { get; set; }
            [Obfuscation( Exclude = true)]
            public TipoAlerta Tipo { get; set; }
            [Obfuscation( Exclude = true)]
            public Action CommandAction { get; set; }

            public Alerta(string descricao, TipoAlerta tipo, Action commandAction)
            {
                Descricao = descricao;
                Tipo = tipo;
                CommandAction = commandAction;
            }
        }
    }
}
