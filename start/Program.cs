// The start: does the phone platform's part (Forms.Init, the app's platform services and resolver, the database
// and log files) and starts commerce.App, then prints where the app got to and what stopped it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using commerce.Infrastructure.IoC;
using commerce.Services.LatestVersion;
using commerce.Services.Platform.Backup;
using commerce.Services.Platform.Compression;
using commerce.Services.Platform.Device;
using commerce.Services.Platform.Localization;
using commerce.Services.Platform.Log;
using Xamarin.Forms;

namespace start
{
	static class Program
	{
		static int Main()
		{
			var folder = Path.Combine(Path.GetTempPath(), "commerce-start");
			Directory.CreateDirectory(folder);
			// The app keeps its files under the documents folder, which is this folder's here.
			Environment.SetEnvironmentVariable("HOME", folder);
			var app = typeof(commerce.Util.Database).Assembly;

			Step("platform", "Forms.Init, storage " + folder);
			Forms.Init(Path.Combine(folder, "storage"), app);

			Step("services", "resolver and platform services");
			Resolver.SetResolver(new SimpleResolver()
				.Register<ICultureInfo>(new Culture())
				.Register<ITheme>(new Theme())
				.Register<IGZipStream>(new GZip())
				.Register<INativeLog>(new NativeLog())
				.Register<IStorageInfo>(new Storage(folder))
				.Register<IDevice>(new ThisDevice(folder))
				.Register<ImageResizer>(new Resizer())
				.Register<IBackupData>(new Backup(folder))
				.Register<ILatestVersion>(new Version()));
			DependencyService.Register<commerce.Helpers.TextMeter, TextMeter>();

			Step("database", "Database.Init, Log.Init");
			commerce.Util.Database.Init(Path.Combine(folder, "commerce.db3"));
			commerce.Util.Log.Init(Path.Combine(folder, "log.db3"));

			try
			{
				Forms.Run(async () =>
				{
					Step("app", "new commerce.App()");
					var application = new commerce.App();
					Step("app", "start (OnStart)");
					application.SendStart();
					await WaitStartup();
					Step("app", "main page: " + Describe(application.MainPage));
				}, TimeSpan.FromMinutes(2));
			}
			catch (Exception e)
			{
				Stopped(e);
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// The startup work runs in the background; it is over when Models.Sistema.App says so.
		/// </summary>
		static async Task WaitStartup()
		{
			for (var i = 0; i < 600 && !commerce.Models.Sistema.App.Current.IsStarted; i++)
				await Task.Delay(100);
			foreach (var log in commerce.Util.Log.GetLogs().Take(5))
				Step("log", log.TEXTO);
		}

		static string Describe(Page page)
		{
			var shown = page is NavigationPage n ? n.CurrentPage : page;
			return shown == null ? "none" : shown.GetType().FullName + (shown.BindingContext == null ? "" : " (" + shown.BindingContext.GetType().FullName + ")");
		}

		static void Stopped(Exception e)
		{
			while ((e is TargetInvocationException || e is TypeInitializationException || e is AggregateException) && e.InnerException != null)
				e = e.InnerException;
			Step("stopped", e.GetType().FullName + ": " + e.Message);
			foreach (var frame in (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Take(6))
				Console.WriteLine("    " + frame);
		}

		static void Step(string what, string detail) => Console.WriteLine(what + ": " + detail);
	}
}
