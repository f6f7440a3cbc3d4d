/*
 * Hosts the XAML web view, exposed as Webview for callers to drive, and completes Result() with
 * true once the page disappears, so a caller can await its closing.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Sistema.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagSeguroWebViewPage : ContentPage
    {
        public WebView Webview { get; set; }
        public PagSeguroWebViewPage()
        {
            InitializeComponent();

            Webview = wv;
        }

        private readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // TrySetResult lets later disappearances pass without throwing.
            _tcs.TrySetResult(true);
        }


        public Task<bool> Result() => 
            _tcs.Task;
    }
}
