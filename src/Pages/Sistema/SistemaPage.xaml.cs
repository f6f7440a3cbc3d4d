/*
 * Builds a diagnostics page about the device, app and network. The constructor fills table
 * sections with device facts taken from resolved services, and starts background work that later
 * writes the photo count, location, store version and reachability into cells. Every late result
 * is posted to the UI thread through Device.BeginInvokeOnMainThread before it touches a cell.
 * Network and server status are probed once at construction, then refreshed by a
 * connectivity-changed handler. The page subscribes that handler in the constructor and
 * re-subscribes or removes it as the page appears and disappears.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using commerce.Infrastructure.IoC;
using commerce.Services.Platform.Device;
using System.Threading.Tasks;
using System.IO;
using commerce.DB;
using commerce.Infrastructure.SQLite;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using System.Threading;
using System.Reflection;
using commerce.Controls;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace commerce.Pages.Sistema
{
    public partial class SistemaPage : ContentPage
    {
        /// <summary>
        /// Kept as fields because their Detail is filled in by version-check continuations that
        /// finish after the constructor has already added the cells to the table.
        /// </summary>
        TextDetailViewCell BundleStoreVersion;
		TextDetailViewCell BundleIsLatest;

        public SistemaPage()
        {
            var device = Resolver.Resolve<IDevice>();         

            InitializeComponent();

            var n = device.DeviceName;

            // The photo cell shows the loading text until the background count replaces it; if
            // reading the photo table throws, lst stays null and this text stays in place.
            NUMFOTOSCell.Detail = commerce.Resources.AppResources.Carregando;

			// Runs the photo count and the location lookup off the UI thread; each part has its
			// own try, so a failure in the first does not stop the second.
			Task.Run(async () => {
				// -1 means counting never started; if the table read succeeds but the folder step
				// throws, the cell shows, for example, "-1 / 12".
				long fotos = -1;
                List<PRODUTO_FOTO> lst = null;
				
				try {
					SQLiteConnectionWithLock db = Util.Database.GetConnection(false);

                    // Reads all photo rows while holding the connection lock and releases it
                    // before any file checks run.
                    using (db.Lock())
						lst = db.Table<PRODUTO_FOTO>().ToList();
				
					string picDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "images");

					if (!Directory.Exists(picDir))
						Directory.CreateDirectory(picDir);

					fotos = 0;

					// Counts rows whose file exists in the images folder, so 12 rows with 9 files
					// on disk give "9 / 12".
					for (int i = 0; i < lst.Count; i++)
						if (File.Exists(Path.Combine(picDir, lst[i].ARQUIVO)))
							fotos++;
				}
				catch { }

                // The cell is updated only when the table was read; the total shown is the row
                // count, not the number of files in the folder.
                if (lst != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        NUMFOTOSCell.Detail = string.Format("{0} / {1}", fotos, lst.Count);
                    });
                }

                try
                {
	            	var locator = CrossGeolocator.Current;

	            	// Copies every later position update into the four location cells on the UI
	            	// thread, so the values keep changing after the first fix.
	            	EventHandler<Plugin.Geolocator.Abstractions.PositionEventArgs> evH = (object sender, Plugin.Geolocator.Abstractions.PositionEventArgs e) =>
	            	{
	            	    Device.BeginInvokeOnMainThread(() =>
	            	    {
	            	    	LATLOCATIONCell.Detail = e.Position.Latitude.ToString();
	            	    	LONGLOCATIONCell.Detail = e.Position.Longitude.ToString();
	            	    	ALTLOCATIONCell.Detail = e.Position.Altitude.ToString();
	            	    	ACCLOCATIONCell.Detail = e.Position.Accuracy.ToString();
	            	    });
	            	};

	            	locator.PositionChanged += evH;

	            	// A one-off fix with a three-second timeout fills the cells at once; any
	            	// exception raised while getting the locator or the position is logged, and
	            	// the cells keep their previous text.
	            	var p = await locator.GetPositionAsync(TimeSpan.FromSeconds(3), null, false);

	            	Device.BeginInvokeOnMainThread(() =>
	            	{
	            	    LATLOCATIONCell.Detail = p.Latitude.ToString();
	            	    LONGLOCATIONCell.Detail = p.Longitude.ToString();
	            	    ALTLOCATIONCell.Detail = p.Altitude.ToString();
	            	    ACCLOCATIONCell.Detail = p.Accuracy.ToString();
	            	});
				}
				catch (Exception ex1)
				{
					Util.Log.AppendError(ex1);
				}
			});

            // Height comes before width in the text, followed by the horizontal and vertical dpi.
            tsAparencia.Add(new TextDetailViewCell { Text= commerce.Resources.AppResources.Resolucao, Detail = $"{device.Display.Height}x{device.Display.Width} Xdpi:{device.Display.Xdpi} Ydpi:{device.Display.Ydpi}" });
            // Inch sizes are shown with two decimals, with the diagonal size in brackets.
            tsAparencia.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.Diagonal, Detail = $"{device.Display.ScreenHeightInches():F2}x{device.Display.ScreenWidthInches():F2} [{device.Display.ScreenSizeInches():F2}]"} );
            
            // The version is read from the assembly that contains this page.
            var apName = new AssemblyName(typeof(SistemaPage).GetTypeInfo().Assembly.FullName);
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.Versao, Detail = apName.Version.ToString() });

            // Store-version rows are added only when the latest-version service reports support on
            // the current platform.
            if (Services.LatestVersion.CrossLatestVersion.IsSupported)
            {
                tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.VersaoAtual, Detail = Services.LatestVersion.CrossLatestVersion.Current.InstalledVersionNumber });
                tsGeral.Add(BundleStoreVersion = new TextDetailViewCell { Text = commerce.Resources.AppResources.VersaoBundle });
                // Only a task that ran to completion writes the store version; a faulted or
                // cancelled lookup leaves the cell without detail.
                Services.LatestVersion.CrossLatestVersion.Current.GetLatestVersionNumber().ContinueWith((t)=>{
                    if (t.Status == TaskStatus.RanToCompletion)
                        Device.BeginInvokeOnMainThread(() =>
                            {
                                BundleStoreVersion.Detail = t.Result;
                            });
                                    
                });
               tsGeral.Add(BundleIsLatest = new TextDetailViewCell { Text = commerce.Resources.AppResources.EhAutoAtualizavel });
               // Same completion rule as above; the boolean result is shown as the yes or no text.
               Services.LatestVersion.CrossLatestVersion.Current.IsUsingLatestVersion().ContinueWith((t)=>{
                    if (t.Status == TaskStatus.RanToCompletion)
                        Device.BeginInvokeOnMainThread(() =>
                            { BundleIsLatest.Detail = t.Result ? commerce.Resources.AppResources.sim : commerce.Resources.AppResources.nao; });
                });
            }

            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.Bateria, Detail = $"{device.Battery.Level} ({(device.Battery.Charging ? commerce.Resources.AppResources.Carregando : commerce.Resources.AppResources.Descarregando)})" });
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.FirmwareVer, Detail = device.FirmwareVersion});
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.VersaoHardware, Detail = device.HardwareVersion });
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.Id, Detail = device.Id });
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.Nome, Detail = device.DeviceName });
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.Idioma, Detail = device.LanguageCode });
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.ModeloAparelho, Detail = device.Manufacturer });
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.SistemaOperacional, Detail = device.Name });
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.Fuso, Detail = $"{device.TimeZone} ({device.TimeZoneOffset})" });
            // Bytes are divided by 1073741824 as a float and shown with two decimals, so
            // 3221225472 bytes display as "3.00 GB".
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.MemoriaRAM, Detail = $"{device.TotalMemory / 1073741824f:F2} GB" });

            var isi = Resolver.Resolve<IStorageInfo>();

            // Free and total storage come from a separately resolved storage service and use the
            // same division as the memory row.
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.MemoriaDispo, Detail = $"{isi.AvailableSpace / 1073741824f:F2} GB" });
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.MemoriaTotal, Detail = $"{isi.TotalSpace / 1073741824f:F2} GB" });
            // Waits on the crash-reporting flag task so its value can go straight into the cell
            // text.
            tsGeral.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.EnvRelCrash, Detail = Crashes.IsEnabledAsync().Result ? commerce.Resources.AppResources.sim : commerce.Resources.AppResources.nao });

            // Without a phone service the section holds a single row saying the platform has no
            // phone support.
            if (device.PhoneService == null)
            {
                tsTelefone.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.PlaformaSuporteTelefone, Detail = commerce.Resources.AppResources.naodisponivel });
            }
            else
            {
                tsTelefone.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.Operadora, Detail = device.PhoneService.CellularProvider });
                // A null flag counts as false, so both an unknown state and a disabled one show
                // the not-available text.
                tsTelefone.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.StatusRede, Detail = device.PhoneService.IsNetworkAvailable.HasValue && device.PhoneService.IsNetworkAvailable.Value ? commerce.Resources.AppResources.Conectado : commerce.Resources.AppResources.naodisponivel });
                tsTelefone.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.DadosCelularHabilitado, Detail = device.PhoneService.IsCellularDataEnabled.HasValue && device.PhoneService.IsCellularDataEnabled.Value ? commerce.Resources.AppResources.sim : commerce.Resources.AppResources.naodisponivel });
                tsTelefone.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.DadosRoamingHabilitado, Detail = device.PhoneService.IsCellularDataRoamingEnabled.HasValue && device.PhoneService.IsCellularDataRoamingEnabled.Value ? commerce.Resources.AppResources.sim : commerce.Resources.AppResources.naodisponivel  });
                tsTelefone.Add(new TextDetailViewCell { Text = commerce.Resources.AppResources.PodeEnviarSMS, Detail = device.PhoneService.CanSendSMS ? commerce.Resources.AppResources.sim : commerce.Resources.AppResources.naodisponivel });
            }

            // The handler subscribes to a process-wide event; it is removed while the page is not
            // shown and attached again when it reappears.
            CrossConnectivity.Current.ConnectivityChanged += CrossConnectivity_Current_ConnectivityChanged;

            // First probes of network and server; later changes arrive through the connectivity
            // handler.
            AtualizaSituacaoDeRede();
            AtualizaSituacaoServidor();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing before adding keeps a single subscription: the constructor has already
            // attached the handler, so without the removal the first appearance would attach it
            // twice and every update would run twice.
            CrossConnectivity.Current.ConnectivityChanged -= CrossConnectivity_Current_ConnectivityChanged;
            CrossConnectivity.Current.ConnectivityChanged += CrossConnectivity_Current_ConnectivityChanged;
        }

        protected override void OnDisappearing()
        {
            // Detaching stops updates while the page is hidden; OnAppearing attaches the handler
            // again.
            CrossConnectivity.Current.ConnectivityChanged -= CrossConnectivity_Current_ConnectivityChanged;
            base.OnDisappearing();
        }

        private void AtualizaSituacaoDeRede()
        {
            // Checks general internet reachability with a 5000 ms timeout and colours the network
            // status green or red on the UI thread.
            CrossConnectivity.Current.IsReachable("http://google.com", 5000).ContinueWith(
                (b) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                        {
                            if (b.Result)
                            {
                                STATUSREDELabel.DetailColor = Color.Green;
                                STATUSREDELabel.Detail = commerce.Resources.AppResources.Conectado;
                            }
                            else
                            {
                                STATUSREDELabel.DetailColor = Color.Red;
                                STATUSREDELabel.Detail = commerce.Resources.AppResources.naodisponivel;
                            }
                        });
                });
        }

        private void AtualizaSituacaoServidor()
        {
            // Only the first configured server is probed, split at ':' into host and port;
            // "name:8080" probes port 8080, and a bare "name" falls back to port 80.
            var hpart = global::A.SyncClient.AvailableServers[0].Split(new[] { ':' });

            CrossConnectivity.Current.IsRemoteReachable(hpart[0], hpart.Length > 1 ? Convert.ToInt32(hpart[1]) : 80, 5000).ContinueWith(
                (b) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                            {
                                if (b.Result)
                                {
                                    STATUSSERVIDORLabel.DetailColor = Color.Green;
                                    STATUSSERVIDORLabel.Detail = commerce.Resources.AppResources.Conectado;
                                    TIPODEREDELabel.DetailColor = Color.Blue;
                                    // The connection type is shown only when the server answered;
                                    // otherwise it is marked unavailable in red.
                                    TIPODEREDELabel.Detail = ConnectionTypesToString(CrossConnectivity.Current.ConnectionTypes);
                                }
                                else
                                {
                                    STATUSSERVIDORLabel.DetailColor = Color.Red;
                                    STATUSSERVIDORLabel.Detail = commerce.Resources.AppResources.naodisponivel;
                                    TIPODEREDELabel.DetailColor = Color.Red;
                                    TIPODEREDELabel.Detail = commerce.Resources.AppResources.naodisponivel;
                                }

                            });
                    });
        }

        /// <summary>
        /// Returns an empty string for a null list; otherwise it joins one label per distinct
        /// connection type.
        /// </summary>
        private string ConnectionTypesToString(IEnumerable<ConnectionType> lst)
        {
            if (lst == null)
                return string.Empty;

            var result = new List<string>();

            // Distinct drops repeats, so [WiFi, WiFi, Cellular] gives the WiFi and cellular texts
            // joined as "… + …"; enum values without a case fall back to their enum name.
            foreach (var ct in lst.Distinct())
                switch (ct)
                {
                    case ConnectionType.Cellular:
                        result.Add(commerce.Resources.AppResources.ConnectionTypeCellular);
                        break;
                    case ConnectionType.WiFi:
                        result.Add(commerce.Resources.AppResources.ConnectionTypeWiFi);
                        break;
                    case ConnectionType.Desktop:
                        result.Add(commerce.Resources.AppResources.ConnectionTypeDesktop);
                        break;
                    case ConnectionType.Wimax:
                        result.Add(commerce.Resources.AppResources.ConnectionTypeWimax);
                        break;
                    case ConnectionType.Other:
                        result.Add(commerce.Resources.AppResources.ConnectionTypeOther);
                        break;
                    case ConnectionType.Bluetooth:
                        result.Add(commerce.Resources.AppResources.ConnectionTypeBluetooth);
                        break;
                    default:
                        result.Add(ct.ToString());
                        break;
                }

            return string.Join(" + ", result);
        }

        void CrossConnectivity_Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // On connect, the network status and type are updated at once and the server is probed
            // again; on disconnect, all three cells turn red and no probe is made.
            if (e.IsConnected)
            {
                Device.BeginInvokeOnMainThread(() =>
                    {
                        STATUSREDELabel.DetailColor = Color.Green;
                        STATUSREDELabel.Detail = commerce.Resources.AppResources.Conectado;
                        TIPODEREDELabel.DetailColor = Color.Blue;
                        TIPODEREDELabel.Detail = ConnectionTypesToString(CrossConnectivity.Current.ConnectionTypes);
                    });
                // Called outside the UI dispatch because it only starts an asynchronous probe,
                // which posts its own UI update when it finishes.
                AtualizaSituacaoServidor();
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                    {
                        STATUSREDELabel.DetailColor = Color.Red;
                        STATUSREDELabel.Detail = commerce.Resources.AppResources.naodisponivel;
                        STATUSSERVIDORLabel.DetailColor = Color.Red;
                        STATUSSERVIDORLabel.Detail = commerce.Resources.AppResources.naodisponivel;
						TIPODEREDELabel.DetailColor = Color.Red;
						TIPODEREDELabel.Detail = commerce.Resources.AppResources.naodisponivel;
                    });
            }

        }
    }
}
