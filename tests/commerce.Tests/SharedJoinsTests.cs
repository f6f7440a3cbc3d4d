using System;
using System.Linq;
using System.Threading.Tasks;
using commerce.Pages;
using commerce.Services.Platform.Device;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// Xamarin.Forms keeps one current application and one main loop, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace commerce.Tests
{
    public class SharedJoinsTests
    {
        class Display : IDisplay
        {
            public int Height => 1600;
            public int Width => 1200;
            public double Xdpi => 400;
            public double Ydpi => 400;
            public void DisableScreenIdleTimer() { }
            public void EnableScreenIdleTimer() { }
        }

        [Fact]
        public void Screen_inches_come_from_pixels_and_dots_per_inch()
        {
            var d = new Display();
            Assert.Equal(4, d.ScreenHeightInches());
            Assert.Equal(3, d.ScreenWidthInches());
            Assert.Equal(5, d.ScreenSizeInches(), 9);
        }

        [Fact]
        public void Dialogs_go_to_the_page_on_top_and_return_the_answer()
        {
            Forms.Init();
            var main = new ContentPage();
            var modal = new ContentPage();
            var app = new Application { MainPage = new NavigationPage(main) };
            // On a phone the renderer enables each shown page; a page not enabled keeps its dialogs.
            app.MainPage.IsPlatformEnabled = modal.IsPlatformEnabled = true;
            var services = new MessageServices();
            Page shownOn = null;
            string chosen = null;
            var subscriber = new object();
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (p, a) => { shownOn = p; a.SetResult(false); });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (p, a) => { shownOn = p; a.SetResult(a.Buttons.Last()); });
            try
            {
                Assert.True(Forms.Run(async () =>
                {
                    Assert.False(await services.DisplayAlert("t", "m", "Sim", "Não"));
                    Assert.Same(app.MainPage, shownOn);

                    await app.MainPage.Navigation.PushModalAsync(modal);
                    chosen = await services.DisplayActionSheet("t", "Cancelar", null, "A", "B");
                }, TimeSpan.FromSeconds(10)));
                Assert.Same(modal, shownOn);
                Assert.Equal("B", chosen);
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            }
        }
    }
}
