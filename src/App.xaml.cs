/*
 * Sets up the Xamarin.Forms application: it registers the component license and App Center
 * services, binds the navigation and message interfaces to their page implementations, and hands
 * the start, sleep and resume events to commerce.Models.Sistema.App. trocaMainPage puts a new
 * NavigationPage at the root and returns a task that completes when that page first appears.
 * PushAsync and PushModalAsync push onto the current navigation stack when there is one; otherwise
 * they make the page the new root. Received push notifications are turned into text and logged.
 * ClearResources trims the merged resource dictionaries down to the last one.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Push;
using Xamarin.Forms;
using AndroidSpecific = Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace commerce
{
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Completed by OnPageAppearing; it holds the task of the most recent trocaMainPage call
        /// only.
        /// </summary>
        private TaskCompletionSource<bool> pageAppearedSource;
        /// <summary>
        /// Weak reference to the page waiting to appear, used only so the Appearing handler can be
        /// removed from it.
        /// </summary>
        private WeakReference<Page> pendingPage;

        public App()
        {
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            // The push event is static, so subscribing only while App Center is not yet configured
            // keeps a second App construction from adding the handler twice.
            if(!AppCenter.Configured)
            {
                Push.PushNotificationReceived += OnPushNotificationReceived;
            }
            AppCenter.Start("YOUR_APP_CENTER_SECRET", typeof(Analytics), typeof(Crashes));
            InitializeComponent();
            DependencyService.Register<commerce.ViewModels.Services.INavigationService, commerce.Pages.NavigationServices>();
            DependencyService.Register<commerce.ViewModels.Services.IMessageServices, commerce.Pages.MessageServices>();
            // The model application must exist before OnStart, OnSleep and OnResume use its
            // Current instance.
            commerce.Models.Sistema.App.Initialize();
        }

        protected override void OnStart()
        {
            commerce.Models.Sistema.App.Current.Start();
        }

        protected override void OnSleep()
        {
            commerce.Models.Sistema.App.Current.Sleep();
        }

        protected override void OnResume()
        {
            commerce.Models.Sistema.App.Current.Resume();
        }

        /// <summary>
        /// The handler is attached before MainPage is set, so the Appearing event raised by the new
        /// root is not missed.
        /// </summary>
        public Task trocaMainPage(Page p)
        {
            pendingPage = new WeakReference<Page>(p);
            pageAppearedSource = new TaskCompletionSource<bool>();
            p.Appearing += OnPageAppearing;
            MainPage = new NavigationPage(p);
            return pageAppearedSource.Task;
        }

        private void OnPageAppearing(object sender, EventArgs e)
        {
            Page page;
            if(pendingPage.TryGetTarget(out page))
            {
                // Detaching makes later appearances of the same page (for example after a pushed
                // page is popped) skip SetResult, which would throw on an already completed
                // source.
                page.Appearing -= OnPageAppearing;
            }
            AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), AndroidSpecific.WindowSoftInputModeAdjust.Resize);
            pageAppearedSource.SetResult(true);
        }

        public Task PushAsync(Page page)
        {
            if(MainPage is NavigationPage)
            {
                return MainPage.Navigation.PushAsync(page);
            }
            // Without a navigation stack the page becomes the root, nothing is animated and the
            // returned task is already complete.
            MainPage = new NavigationPage(page);
            return Task.CompletedTask;
        }

        public Task PopModalAsync(bool animated = false)
        {
            return MainPage.Navigation.PopModalAsync(animated);
        }

        public Task PushModalAsync(Page page)
        {
            if(MainPage is NavigationPage)
            {
                return MainPage.Navigation.PushModalAsync(page);
            }
            // Here too the page becomes the root rather than being shown modally.
            MainPage = new NavigationPage(page);
            return Task.CompletedTask;
        }

        private static void OnPushNotificationReceived(object sender, PushNotificationReceivedEventArgs e)
        {
            // With Title "Hi" and Message "Sale" this gives "Push notification\nTitle:
            // Hi\nMessage: Sale".
            string text = "Push notification" + string.Format("\nTitle: {0}", e.Title) + string.Format("\nMessage: {0}", e.Message);
            if(e.CustomData != null)
            {
                text += "\nCustom data:";
                // Each custom data pair is added as its own tab-indented line.
                foreach(string key in e.CustomData.Keys)
                {
                    text += string.Format("\n\t{0}: {1}", key, e.CustomData[key]);
                }
            }
            commerce.Util.Log.AppendLog(text, "App.xaml.cs", "OnPushNotificationReceived", 43);
        }
    }

    static class ApplicationExtensions
    {
        /// <summary>
        /// Every theme change adds a merged dictionary; only the last one is in use, the older
        /// ones are dropped (on the main thread, where resources change).
        /// </summary>
        internal static void ClearResources(this Xamarin.Forms.Application app)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var dictionaries = app?.Resources?.MergedDictionaries;
                // With three merged dictionaries the first is removed twice, leaving only the
                // last; a missing app or Resources leaves the loop untouched.
                while (dictionaries != null && dictionaries.Count > 1)
                    dictionaries.Remove(System.Linq.Enumerable.First(dictionaries));
            });
        }
    }
}
