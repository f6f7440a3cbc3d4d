/*
 * Checks a host within a timeout, by any network or Wi-Fi only, reads the current NetworkStatus
 * and raises ReachabilityChanged with the new one. NotReachable is NetworkStatus's default value
 * 0.
 */
using System;
using System.Threading.Tasks;

namespace commerce.Services.Platform.Device
{
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork,
		ReachableViaUnknownNetwork

	}
	public interface INetwork
	{
		Task<bool> IsReachable(string host, TimeSpan timeout);

		Task<bool> IsReachableByWifi(string host, TimeSpan timeout);

        NetworkStatus InternetConnectionStatus();

        event Action<NetworkStatus> ReachabilityChanged;
	}
}
