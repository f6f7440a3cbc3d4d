/*
 * Shows network, server and connection-type status as text-and-color pairs, each computed by an
 * asynchronous check that Property caches under its own key. A connectivity change invalidates all
 * three keys, so the next read reruns the checks. While Property.Get yields null, the getters fall
 * back to a gray waiting tuple. The handler is attached in the constructor and removed on pop or
 * finalization.
 */
using System.Collections.Generic;
using System.Linq;

using aka;

using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Resources;

using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

using Xamarin.Forms;

namespace commerce.ViewModels.Sistema {

    public class SincronismoSituacaoRede : Base
    {
        public SincronismoSituacaoRede()
        {
            CrossConnectivity.Current.ConnectivityChanged += OnConnectivityChanged;
        }

        ~SincronismoSituacaoRede()
        {
            CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
        }

        internal override void OnPopped(object sender, System.EventArgs e)
        {
            CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // These keys match the last argument passed to Property.Get in StatusDaRede,
            // StatusServidor and TipoDeRede, so each of those properties is recomputed after a
            // connectivity change.
            Property.Invalidate(bje.adY());
            Property.Invalidate(bje.ady());
            Property.Invalidate(bje.FS());
        }

        public Tuple<string, Color> StatusDaRede
        {
            get => Property.Get<Tuple<string, Color>>(async () => 
            {
                // Reachability of the host from bje.Fd(), with a 5000 ms timeout, selects the
                // green connected or the red unavailable pair.
                if (await CrossConnectivity.Current.IsReachable(bje.Fd(), 5000))
                {
                    return new Tuple<string, Color>(AppResources.Conectado, Color.Green);
                }
                else
                {
                    return new Tuple<string, Color>(AppResources.naodisponivel, Color.Red);
                }
            }, (ITaskListener)null, bje.adY()) ?? new Tuple<string, Color>(AppResources.AguardeElipsis, Color.Gray);
        }

        public Tuple<string, Color> StatusServidor
        {
            get => Property.Get<Tuple<string, Color>>(async () => 
            {
                // Only the first configured server is checked. Its entry is split as host:port,
                // with port 80 when the port part is missing or empty: "srv:8080" gives srv and
                // 8080, while "srv" gives srv and 80.
                var servers = global::A.SyncClient.AvailableServers[0].Split(':');

                if (await CrossConnectivity.Current.IsRemoteReachable(servers[0], servers.Length < 2 || string.IsNullOrEmpty(servers[1]) ? 80 : System.Convert.ToInt16(servers[1]), 5000))
                {
                    return new Tuple<string, Color>(AppResources.Conectado, Color.Green);
                }
                else
                {
                    return new Tuple<string, Color>(AppResources.naodisponivel, Color.Red);
                }
            }, (ITaskListener)null, bje.ady()) ?? new Tuple<string, Color>(AppResources.AguardeElipsis, Color.Gray);
        }

        public Tuple<string, Color> TipoDeRede
        {
            get => Property.Get<Tuple<string, Color>>(async () =>
            {
                var servers = global::A.SyncClient.AvailableServers[0].Split(':');
                // Same server check as StatusServidor, but on success it reports the active
                // connection types instead of a fixed text.
                if (await CrossConnectivity.Current.IsRemoteReachable(servers[0], servers.Length < 2 || string.IsNullOrEmpty(servers[1]) ? 80 : System.Convert.ToInt16(servers[1]), 5000))
                {
                    return new Tuple<string, Color>(GetConnectionTypeString(CrossConnectivity.Current.ConnectionTypes), Color.Green);
                }
                else
                {
                    return new Tuple<string, Color>(AppResources.naodisponivel, Color.Red);
                }
            }, (ITaskListener)null, bje.FS()) ?? new Tuple<string, Color>(AppResources.AguardeElipsis, Color.Gray);
        }

        /// <summary>
        /// Returns an empty string for null. Duplicates are dropped in first-occurrence order,
        /// known types map to localized labels and any other type to its enum name, and the results
        /// are joined with the bje.FE() separator.
        /// </summary>
        string GetConnectionTypeString(IEnumerable<ConnectionType> connectionTypes)
        {
            if (connectionTypes == null) { return string.Empty; }
            var result = new List<string>();
            foreach (var connectionType in connectionTypes.Distinct())
            {
                switch (connectionType)
                {
                    case ConnectionType.Cellular: result.Add(AppResources.ConnectionTypeCellular); break;
                    case ConnectionType.WiFi: result.Add(AppResources.ConnectionTypeWiFi); break;
                    case ConnectionType.Desktop: result.Add(AppResources.ConnectionTypeDesktop); break;
                    case ConnectionType.Wimax: result.Add(AppResources.ConnectionTypeWimax); break;
                    case ConnectionType.Other: result.Add(AppResources.ConnectionTypeOther); break;
                    case ConnectionType.Bluetooth: result.Add(AppResources.ConnectionTypeBluetooth); break;
                    default: result.Add(connectionType.ToString()); break;
                }
            }
            return string.Join(bje.FE(), result);
        }
    }
}
