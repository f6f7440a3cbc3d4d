/*
 * Keeps one shared App object that runs the mobile app's startup and tracks the device position.
 * The constructor sets the UI culture and creates the startup page. StartupAsync runs on a worker
 * thread: it brings up the database, user settings, AppCenter and data sync, and writes their
 * progress to that page. It then creates the data folders, applies the theme and chooses the first
 * page to show. Location listening depends on terminal flags and on the location permission, and
 * every reported position lands in Coords. Resume adjusts location only after StartupAsync has set
 * IsStarted.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Push;
using Nextdata.Extensions.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using commerce.Infrastructure.IoC;
using commerce.Resources;
using commerce.Services;
using commerce.Services.Platform.Device;
using commerce.Services.Platform.Localization;
using commerce.Util;
using commerce.Terminal;
using commerce.ViewModels.Services;
using commerce.ViewModels.Sistema;
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using commerce.Common;

namespace commerce.Models.Sistema
{
    ///
    /// Classe de aplicativo.
    ///
    public class App
    {
        ///
        /// Instância única.
        ///
        private static App _Instance = null;

        /// 
        /// Página de inicialização.
        /// 
        private ViewModels.Sistema.StartupPage _Page = null;

        /// 
        /// Página de inicialização.
        /// 
        public ViewModels.Sistema.StartupPage page
        {
            get => _Page;
            private set => _Page = value;
        }

        /// 
        /// Instância única.
        /// 
        public static App Current
        {
            // Creates the instance on first access and returns that same object on every later
            // call.
            get
            {
                if (_Instance == null)
                    _Instance = new App();
                return _Instance;
            }
        }

        /// 
        /// Posição atual.
        /// 
        private Position _Coords = null;

        /// 
        /// Posição atual.
        /// 
        public Position Coords
        {
            get => _Coords;
            private set => _Coords = value;
        }

        /// 
        /// Está inicializado.
        /// 
        private bool _IsStarted = false;

        /// 
        /// Está inicializado.
        /// 
        public bool IsStarted
        {
            get => _IsStarted;
            private set => _IsStarted = value;
        }

        /// 
        /// Constructor privado para singleton.
        /// 
        internal App()
        {
            // Only Android and iOS get the device culture for resources and thread locale; other
            // platforms keep the default culture.
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                ICultureInfo _CultureInfoService = Resolver.Resolve<ICultureInfo>();
                CultureInfo _CurrentCultureInfo = _CultureInfoService.GetCurrentCultureInfo();

                AppResources.Culture = _CurrentCultureInfo; // set the RESX for resource localization
                _CultureInfoService.SetLocale(_CurrentCultureInfo); // set the Thread for locale-aware methods
            }
            // The page is created before any startup work, so the progress handlers always have a
            // page to write to.
            _Page = new ViewModels.Sistema.StartupPage();
        }

        /// 
        /// Mostra a página de inicialização.
        /// 
        internal static void ShowStartupPage()
        {
            if (Current == null) throw new Exception("Nenhuma instância de App encontrada.");

            var navigation = DependencyService.Get<INavigationService>();
            navigation.SetMainPageAsync(PageName.StartupPage, Current.page, false);
        }

        /// 
        /// Inicia o app em segundo plano.
        /// 
        internal void Start()
        {
            // The task is not awaited, so Start returns at once while StartupAsync runs on the
            // thread pool.
            Task.Run(StartupAsync);
        }

        /// <summary>
        /// Shows the startup page; OnStart then runs the startup work behind it.
        /// </summary>
        internal static void Initialize() => ShowStartupPage();

        /// <summary>
        /// The app goes to the background: location updates stop.
        /// </summary>
        internal void Sleep() => StopLocation();

        /// <summary>
        /// Back from the background: location updates follow the settings again, once the
        /// database is up.
        /// </summary>
        internal void Resume()
        {
            // Before startup finishes, nothing happens here; StartupAsync calls
            // UpdateLocationService itself just before setting IsStarted.
            if (IsStarted)
                UpdateLocationService();
        }

        /// 
        /// Seta o tema.
        /// 
        /// Novo tema.
        internal void SetTheme(string tema)
        {
            // A null theme is treated as BLACK. The value is lower-cased and trimmed before
            // matching, and anything other than LIGHT_BLUE or GREEN falls to the red dictionary
            // with NORMAL.
            switch ((tema ?? Constants.BLACK).ToLower().Trim())
            {
                case Constants.LIGHT_BLUE:
                    // Every call adds another merged dictionary; dictionaries added by earlier
                    // calls stay in the collection.
                    Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Add(new Resources.ThemeBlue());
                    Resolver.Resolve<ITheme>().SetTheme(Constants.LIGHT_BLUE);
                    break;
                case Constants.GREEN:
                    Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Add(new Resources.ThemeGreen());
                    Resolver.Resolve<ITheme>().SetTheme(Constants.GREEN);
                    break;
                default:
                    Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Add(new Resources.ThemeRed());
                    Resolver.Resolve<ITheme>().SetTheme(Constants.NORMAL);
                    break;
            }
        }

        /// 
        /// Desabilita a posição.
        /// 
        internal void StopLocation()
        {
            // This stops listening and detaches the handler, but Coords keeps the last position it
            // received.
            var locator = CrossGeolocator.Current;
            locator.StopListeningAsync();
            locator.PositionChanged -= Locator_PositionChanged;
        }

        /// 
        /// Habilita a posição.
        /// 
        internal Task EnableLocation()
        {
            // The returned task finishes once StartLocation has been posted to the main thread,
            // not when listening has begun.
            return Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() => StartLocation());
            });
        }

        /// 
        /// Pede a localização na thread principal.
        /// 
        private void RequestLocationOnMainThread()
        {
            Device.BeginInvokeOnMainThread(RequestLocation);
        }

        /// 
        /// Habilita a posição.
        /// 
        private async void StartLocation()
        {
            // Unlike RequestLocation, this never asks for permission; it does nothing unless
            // LocationWhenInUse is already granted.
            PermissionStatus l_PermissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse);
            if (l_PermissionStatus == PermissionStatus.Granted)
            {
                var locator = CrossGeolocator.Current;
                // Removing the handler before adding it keeps a single subscription however many
                // times this runs.
                locator.PositionChanged -= Locator_PositionChanged;
                locator.PositionChanged += Locator_PositionChanged;
                if (!locator.IsListening)
                {
                    // Listens with a 10 second minimum interval, a 50 meter minimum distance and
                    // no heading.
                    await locator.StartListeningAsync(TimeSpan.FromSeconds(10), 50, false);
                }
            }
        }

        /// 
        /// Posição.
        /// 
        private void Locator_PositionChanged(object sender, PositionEventArgs e)
        {
            // Each update overwrites Coords, so readers always see the most recent position.
            Coords = e.Position;
        }

        /// 
        /// Inicia a atualização de GPS.
        ///
        internal void UpdateLocationService()
        {
            // Any one of the four terminal flags is enough to turn GPS on; they all default to
            // false.
            bool l = TerminalParams.Instance.getBoolean(Constants.LOG_SERVICO, false)
                    || TerminalParams.Instance.getBoolean(Constants.LOG_SERVICO_BAIXA, false)
                    || TerminalParams.Instance.getBoolean(Constants.SER_SERVICO, false)
                    || TerminalParams.Instance.getBoolean(Constants.SER_SERVICO_BAIXA, false);

            var l1 = CrossGeolocator.Current.IsListening;
            // Flags on and not listening asks for permission and starts listening; flags off while
            // listening stops it; in either other case nothing changes.
            if (l && !l1)
            {
                // habilita GPS
                RequestLocationOnMainThread();
            } else if (!l && l1)
            {
                // desabilita GPS
                CrossGeolocator.Current.StopListeningAsync();
            }
        }

        ///
        /// Inicia o app.
        ///
        ///
        private async Task StartupAsync()
        {
            // Waits one second before any startup work begins.
            await Task.Delay(1000);

            // Subscribing before Database.Startup lets its progress reach the startup page.
            Database.ProgressStartup += Database_ProgressStartup;
            // A failure anywhere in database startup, settings, AppCenter or Load is tracked and
            // logged, and startup carries on with the next steps.
            try
            {
                await Database.Startup(false);
                page.Descricao = AppResources.AguardeElipsis;

                //Carrega as preferências do usuário
                UserConfig.Instance.Reload();

                //Preenche órgão externo
                if (!string.IsNullOrEmpty(UserConfig.Instance.getString(Constants.ORGANIZATION_ID)))
                {
                    AppCenter.SetUserId(UserConfig.Instance.getString(Constants.ORGANIZATION_ID));
                }

                //Incializa os serviços
                AppCenter.Start(typeof(Push));
                await Load.Run();
            }
            catch (Exception l_Exception)
            {
                // logar
                Analytics.TrackEvent("Error on init app");
                Log.AppendError(l_Exception, this.GetType().Name, MethodBase.GetCurrentMethod().Name, 103);
            }

            try
            {
                // The progress handler is attached before Initialize, so the page shows the sync
                // steps.
                DataSync.Instance.ProgressDataProcessed += DataSync_ProgressDataProcessed;
                await DataSync.Instance.Initialize();
            }
            catch (Exception l_Exception)
            {
                Log.AppendError(l_Exception, this.GetType().Name, MethodBase.GetCurrentMethod().Name, 120);
            }
            page.Descricao = AppResources.AguardeElipsis;

            // Cria diretórios
            try
            {
                // The attachments and data folders sit under MyDocuments and are created only if
                // missing. Their paths are stored in AppConfig; if anything throws, the error is
                // swallowed and those keys are left unset.
                string l_Anexo = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Constants.ANEXO);
                if (!System.IO.Directory.Exists(l_Anexo))
                {
                    System.IO.Directory.CreateDirectory(l_Anexo);
                }
                string l_Data = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Constants.Data);
                if (!System.IO.Directory.Exists(l_Data))
                {
                    System.IO.Directory.CreateDirectory(l_Data);
                }
                AppConfig.Instance[Constants.ANEXOS] = l_Anexo;
                AppConfig.Instance[Constants.Diretorio_de_Dados] = l_Data;
            }
            catch
            {
                // ignored
            }

            // Define a inicialização
            UpdateLocationService();
            // Set only after the location state has been applied, which is what Resume relies on.
            IsStarted = true;

            // Seta o tema
            await Device.InvokeOnMainThreadAsync(() => SetTheme(UserConfig.Instance.getString(Constants.THEME)));

            // Without an operator id the login page becomes the main page and the rest of the flow
            // is skipped.
            if(string.IsNullOrEmpty(UserConfig.Instance.getString(Constants.OPERADOR_ID)))
            {
                // Não loga
                await DependencyService.Get<INavigationService>().SetMainPageAsync(PageName.LoginPage, new ViewModels.Sistema.Login(), false);
                return;
            }

            // Pedidos inacabados
            if (Models.Pedidos.PedidoBck.HasBackup())
            {
                // An unfinished order backup takes priority; the resume is started without waiting
                // for it.
                PedidoNavigation.Resume(Guid.Empty, false).Forget();
                return;
            }
            else // Continuação de pedidos
            if (TerminalParams.Instance.getBoolean(Constants.LOG_CONTINUAR_PEDIDO, false) && AppConfig.Instance[Constants.TIPO_VENDEDOR] == Constants.VENDEDOR)
            {
                // Dispara uma sincronização em background
                DataSync.Instance.Sync();

                // mostra a página principal
                var navigation = DependencyService.Get<INavigationService>();
                // Sellers with the continue-order flag get the main page, and a background sync is
                // started. The sync page is then pushed on the main thread after a 50 ms pause.
                await navigation.SetMainPageAsync(PageName.PrincipalPage, null, true);

                await Task.Delay(50);
                // Abre a página de sincronismo
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await navigation.PushAsync(PageName.SincronismoPage, new Sincronismo(), true);
                });
                return;
            } 
            // In every other case the main page is shown.
            await DependencyService.Get<INavigationService>().SetMainPageAsync(PageName.PrincipalPage, null, true);
        }

        private void DataSync_ProgressDataProcessed(object sender, DataSync.DataSyncProgressEventArgs e)
        {
            // The sync step and progress are copied to the page unchanged.
            page.Descricao = e.Step;
            page.Progresso = e.Progress;
        }

        private void Database_ProgressStartup(object sender, DatabaseProgressEventArgs e)
        {
            page.Descricao = e.Table;
            // Database progress fills only 95% of the bar; for example, table 10 of 40 gives 0.95
            // * 10 / 40 = 0.2375. Because the multiplication makes this floating-point division, a
            // zero Total gives a non-finite value rather than an exception.
            page.Progresso = 0.95 * e.Progress / e.Total;
        }

        ///
        /// Pede localização
        ///
        private async void RequestLocation()
        {
            var l_Message = DependencyService.Get<IMessageServices>();
            try
            {
                PermissionStatus l_PermissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse);
                if (l_PermissionStatus != PermissionStatus.Granted)
                {
                    // The rationale alert is shown before the system prompt, and only when the
                    // platform asks for it.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationWhenInUse))
                    {
                        await l_Message.DisplayAlert(AppResources.A_EMPRESA_PEDIU_ACESSO_AO_SEU_GPS, AppResources.A_EMPRESA_PRECISA_DE_ACESSO_AO_SEU_GPS_PARA_OTIMIZAR_ALGUNS_PROCESSOS_DO_APP_ACENDE, AppResources.Ok);
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.LocationWhenInUse });
                    // The request result replaces the earlier status, so the checks below use the
                    // user's answer.
                    l_PermissionStatus = results[Permission.LocationWhenInUse];
                }

                if (l_PermissionStatus == PermissionStatus.Granted)
                {
                    var locator = CrossGeolocator.Current;

                    if (!locator.IsListening)
                    {
                        // Listening here is tighter than in StartLocation: a 5 second interval and
                        // a 5 meter distance.
                        await locator.StartListeningAsync(TimeSpan.FromSeconds(5), 5, false);
                    }
                    locator.PositionChanged -= Locator_PositionChanged;
                    locator.PositionChanged += Locator_PositionChanged;
                }
                else if (l_PermissionStatus != PermissionStatus.Unknown)
                {
                    await l_Message.DisplayAlert(AppResources.Acesso_a_localizacao_negado, AppResources.Desta_forma_o_app_nao_podera_utilizar_algumas_funcionalidades, AppResources.Ok);
                }
            }
            catch (Exception l_Exception)
            {
                // Only the exception message is logged, so callers on the main thread never see a
                // failure.
                Log.AppendLog(l_Exception.Message, this.GetType().Name, MethodBase.GetCurrentMethod().Name, 294);
            }
        }
    }
}
