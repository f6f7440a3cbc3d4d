/*
 * Hosts a web view on a page whose back and forward button handlers move through the view's
 * history, each stepping only when the view reports a page in that direction.
 */
using System;
using commerce.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Sistema
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrowserPage : BasePage
    {
        public BrowserPage()
        {
            InitializeComponent();
        }

        private void backButtonClicked(object sender, EventArgs e)
        {
            // With no earlier page, a back click does nothing.
            if (webView.CanGoBack)
            {
                webView.GoBack();
            }
        }

        private void forwardButtonClicked(object sender, EventArgs e)
        {
            // Same guard for the forward direction.
            if (webView.CanGoForward)
            {
                webView.GoForward();
            }
        }
    }
}
