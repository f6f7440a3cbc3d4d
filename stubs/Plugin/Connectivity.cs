// Stands in for Plugin.Connectivity: reports this machine's network interfaces and really tries the hosts asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType
    {
        Cellular,
        WiFi,
        Desktop,
        Wimax,
        Other,
        Bluetooth
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        IEnumerable<ConnectionType> ConnectionTypes { get; }
        Task<bool> IsReachable(string host, int msTimeout = 5000);
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly Lazy<IConnectivity> current = new Lazy<IConnectivity>(() => new MachineConnectivity());
        public static IConnectivity Current => current.Value;
    }

    internal class MachineConnectivity : IConnectivity
    {
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public MachineConnectivity()
        {
            try
            {
                // Where the platform does not offer these events, ConnectivityChanged is never
                // raised here, while the plugin reports each change of the connection.
                NetworkChange.NetworkAddressChanged += (s, e) => Changed();
                NetworkChange.NetworkAvailabilityChanged += (s, e) => Changed();
            }
            catch (PlatformNotSupportedException)
            {
            }
        }

        void Changed()
        {
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });
        }

        static IEnumerable<NetworkInterface> Up()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up
                    && n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel).ToList();
            }
            catch (NetworkInformationException)
            {
                return Enumerable.Empty<NetworkInterface>();
            }
        }

        public bool IsConnected => Up().Any();

        public IEnumerable<ConnectionType> ConnectionTypes => Up().Select(n =>
        {
            switch (n.NetworkInterfaceType)
            {
                case NetworkInterfaceType.Wireless80211: return ConnectionType.WiFi;
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2: return ConnectionType.Cellular;
                case NetworkInterfaceType.Wman: return ConnectionType.Wimax;
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.Ethernet3Megabit:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.GigabitEthernet: return ConnectionType.Desktop;
                default: return ConnectionType.Other;
            }
        }).ToList();

        public Task<bool> IsReachable(string host, int msTimeout = 5000)
        {
            // This opens a TCP connection to port 80, or to a URL's own port, where the plugin
            // pings the host. A host that answers pings but has nothing listening on that port
            // counts as unreachable here.
            return Connect(host, null, msTimeout);
        }

        public Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            return Connect(host, port, msTimeout);
        }

        // Name look-up and a TCP connection, both within the timeout. A URL gives its host (and port when none is given).
        static async Task<bool> Connect(string host, int? port, int msTimeout)
        {
            if (string.IsNullOrWhiteSpace(host))
                return false;
            int p = port ?? 80;
            if (Uri.TryCreate(host, UriKind.Absolute, out var uri) && !string.IsNullOrEmpty(uri.Host))
            {
                host = uri.Host;
                p = port ?? uri.Port;
            }
            try
            {
                using (var cts = new CancellationTokenSource(msTimeout))
                using (var client = new TcpClient())
                {
                    await client.ConnectAsync(host, p, cts.Token);
                    return true;
                }
            }
            catch (Exception e) when (e is SocketException || e is OperationCanceledException || e is ArgumentException)
            {
                return false;
            }
        }
    }
}
