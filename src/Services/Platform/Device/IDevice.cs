using System.Threading.Tasks;

namespace commerce.Services.Platform.Device
{
	/// <summary>
	/// The phone the app runs on. Platform holds Xamarin.Forms' Device.RuntimePlatform names;
	/// TimeZoneOffset is in hours; TotalMemory in bytes; PhoneService is null without a phone.
	/// </summary>
	public interface IDevice
	{
		string Id { get; }
		string Name { get; }
		string DeviceName { get; }
		string Platform { get; }
		int Sdk { get; }
		string Manufacturer { get; }
		string FirmwareVersion { get; }
		string HardwareVersion { get; }
		string LanguageCode { get; }
		string TimeZone { get; }
		double TimeZoneOffset { get; }
		long TotalMemory { get; }
		IDisplay Display { get; }
		IBattery Battery { get; }
		IPhoneService PhoneService { get; }
		Task OpenStoreAsync();
	}

	public interface IDisplay
	{
		int Height { get; }
		int Width { get; }
		double Xdpi { get; }
		double Ydpi { get; }
		void DisableScreenIdleTimer();
		void EnableScreenIdleTimer();
	}

	public static class DisplayExtensions
	{
		public static double ScreenHeightInches(this IDisplay d) => d.Height / d.Ydpi;
		public static double ScreenWidthInches(this IDisplay d) => d.Width / d.Xdpi;
		/// <summary>
		/// The diagonal.
		/// </summary>
		public static double ScreenSizeInches(this IDisplay d) => System.Math.Sqrt(System.Math.Pow(d.ScreenHeightInches(), 2) + System.Math.Pow(d.ScreenWidthInches(), 2));
	}

	/// <summary>
	/// A null reading means the platform could not tell.
	/// </summary>
	public interface IPhoneService
	{
		string CellularProvider { get; }
		bool? IsNetworkAvailable { get; }
		bool? IsCellularDataEnabled { get; }
		bool? IsCellularDataRoamingEnabled { get; }
		bool CanSendSMS { get; }
	}
}
