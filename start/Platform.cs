// The app's platform services for this machine, in place of the phone project's: the resolver, and minimal
// .NET implementations of the services the app resolves (culture, theme, gzip, native log, storage, device,
// image resize, database backup, store version, text measuring).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using commerce.Infrastructure;
using commerce.Infrastructure.IoC;
using commerce.Services.LatestVersion;
using commerce.Services.Platform.Backup;
using commerce.Services.Platform.Compression;
using commerce.Services.Platform.Device;
using commerce.Services.Platform.Localization;
using commerce.Services.Platform.Log;
using SkiaSharp;
using Xamarin.Forms;

namespace start
{
	/// <summary>
	/// One instance per registered service type.
	/// </summary>
	sealed class SimpleResolver : IResolver
	{
		readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public SimpleResolver Register<T>(T service) where T : class { services[typeof(T)] = service; return this; }
		public T Resolve<T>() where T : class => (T)Resolve(typeof(T));
		public object Resolve(Type type) => services.TryGetValue(type, out var s) ? s : null;
		public IEnumerable<T> ResolveAll<T>() where T : class => ResolveAll(typeof(T)).Cast<T>();
		public IEnumerable<object> ResolveAll(Type type) => services.Values.Where(type.IsInstanceOfType);
		public bool IsRegistered(Type type) => services.ContainsKey(type);
		public bool IsRegistered<T>() where T : class => IsRegistered(typeof(T));
	}

	sealed class Culture : ICultureInfo
	{
		public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;
		public void SetLocale(CultureInfo ci) => CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = ci;
	}

	/// <summary>
	/// A phone colours its status bar; here the theme is only kept.
	/// </summary>
	sealed class Theme : ITheme
	{
		public string Current { get; private set; }
		public void SetTheme(string theme) => Current = theme;
	}

	sealed class GZip : IGZipStream
	{
		public Stream create(Stream compressedStream, bool compress) => new GZipStream(compressedStream, compress ? CompressionMode.Compress : CompressionMode.Decompress, true);
		public Stream create(ref MemoryStream compressedStream, bool compress) => create((Stream)compressedStream, compress);
	}

	sealed class NativeLog : INativeLog
	{
		public void Log(string message) => Console.Error.WriteLine("log: " + message);
	}

	sealed class Storage : IStorageInfo
	{
		readonly DriveInfo drive;
		public Storage(string folder) => drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder)));
		public long TotalSpace => drive.TotalSize;
		public long AvailableSpace => drive.AvailableFreeSpace;
		public long FreeSpace => drive.TotalFreeSpace;
	}

	/// <summary>
	/// This machine as the device: its id is kept in the start's folder, the platform is the one
	/// the platform stand-in reports.
	/// </summary>
	sealed class ThisDevice : IDevice, IDisplay, IBattery
	{
		public ThisDevice(string folder)
		{
			var file = Path.Combine(folder, "device-id");
			if (!File.Exists(file))
				File.WriteAllText(file, Guid.NewGuid().ToString());
			Id = File.ReadAllText(file).Trim();
		}

		public string Id { get; }
		public string Name => Environment.MachineName;
		public string DeviceName => Environment.MachineName;
		public string Platform => Device.RuntimePlatform;
		public int Sdk => Environment.OSVersion.Version.Major;
		public string Manufacturer => Environment.OSVersion.Platform.ToString();
		public string FirmwareVersion => Environment.OSVersion.VersionString;
		public string HardwareVersion => System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString();
		public string LanguageCode => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		public string TimeZone => TimeZoneInfo.Local.Id;
		public double TimeZoneOffset => TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
		public long TotalMemory => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
		public IDisplay Display => this;
		public IBattery Battery => this;
		public IPhoneService PhoneService => null;
		public Task OpenStoreAsync() { Console.Error.WriteLine("store: none on this machine"); return Task.CompletedTask; }

		public int Height => (int)Device.Info.PixelScreenSize.Height;
		public int Width => (int)Device.Info.PixelScreenSize.Width;
		public double Xdpi => 160 * Device.Info.ScalingFactor;
		public double Ydpi => 160 * Device.Info.ScalingFactor;
		public void DisableScreenIdleTimer() { }
		public void EnableScreenIdleTimer() { }

		public int Level => 100;
		public bool Charging => true;
		public event EventHandler<EventArgs<int>> OnLevelChange { add { } remove { } }
		public event EventHandler<EventArgs<bool>> OnChargerStatusChanged { add { } remove { } }
	}

	/// <summary>
	/// Fits the image in width x height, keeping its proportions; null when it cannot be read.
	/// </summary>
	sealed class Resizer : ImageResizer
	{
		public byte[] ResizeImage(byte[] imageData, float width, float height)
		{
			using (var image = SKBitmap.Decode(imageData))
			{
				if (image == null)
					return null;
				var scale = Math.Min(1f, Math.Min(width / image.Width, height / image.Height));
				using (var resized = image.Resize(new SKImageInfo(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))), SKFilterQuality.Medium))
				using (var data = SKImage.FromBitmap(resized).Encode(SKEncodedImageFormat.Jpeg, 85))
					return data.ToArray();
			}
		}
	}

	/// <summary>
	/// Copies a database of the start's folder into its backup folder and gives the copy's path.
	/// </summary>
	sealed class Backup : IBackupData
	{
		readonly string folder;
		public Backup(string folder) => this.folder = folder;
		public string BackupDatabase(string dbName)
		{
			var target = Path.Combine(folder, "backup", Path.GetFileName(dbName) + "-" + DateTime.Now.ToString("yyyyMMddHHmmss"));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(Path.Combine(folder, dbName), target);
			return target;
		}
	}

	/// <summary>
	/// No app store on this machine: the installed version is the only one.
	/// </summary>
	sealed class Version : ILatestVersion
	{
		public string InstalledVersionNumber => typeof(commerce.Util.Database).Assembly.GetName().Version.ToString();
		public Task<bool> IsUsingLatestVersion() => Task.FromResult(true);
		public Task<string> GetLatestVersionNumber() => Task.FromResult(InstalledVersionNumber);
		public Task<string> GetLatestVersionNumber(string appName) => GetLatestVersionNumber();
		public Task OpenAppInStore() => OpenAppInStore(null);
		public Task OpenAppInStore(string appName) { Console.Error.WriteLine("store: none on this machine"); return Task.CompletedTask; }
	}

	/// <summary>
	/// Text size from the font size: a character is half as wide as the font is tall, lines wrap
	/// at the width.
	/// </summary>
	sealed class TextMeter : commerce.Helpers.TextMeter
	{
		public Size MeasureTextSize(string text, double width, double fontSize, string fontName = null)
		{
			var linha = Math.Max(1, (int)(width / (fontSize / 2)));
			var linhas = (text ?? "").Split('\n').Sum(l => Math.Max(1, (l.Length + linha - 1) / linha));
			return new Size(Math.Min(width, (text ?? "").Split('\n').Max(l => l.Length) * fontSize / 2), linhas * fontSize * 1.2);
		}
		public Size MeasureEntrySize(string text, double width, double fontSize, string fontName = null) => MeasureTextSize(text, width, fontSize, fontName);
	}
}
