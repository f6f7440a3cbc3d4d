using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace commerce.Tests
{
    public class PlatformStubTests
    {
        class Cliente
        {
            public string Nome { get; set; }
        }

        [Fact]
        public void After_init_an_application_binds_a_page_and_runs_main_thread_work()
        {
            Forms.Init();
            Forms.Init();
            Assert.Equal(Device.Android, Device.RuntimePlatform);
            Assert.Equal(TargetIdiom.Phone, Device.Idiom);

            var app = new Application();
            var label = new Label();
            label.SetBinding(Label.TextProperty, nameof(Cliente.Nome));
            app.MainPage = new ContentPage { Content = label, BindingContext = new Cliente { Nome = "Ana" } };
            Assert.Equal("Ana", label.Text);

            var main = Environment.CurrentManagedThreadId;
            var ranOn = 0;
            Assert.True(Forms.Run(async () =>
            {
                await Task.Run(() => Device.BeginInvokeOnMainThread(() => ranOn = Environment.CurrentManagedThreadId));
            }, TimeSpan.FromSeconds(10)));
            Assert.Equal(main, ranOn);
        }
    }
}
