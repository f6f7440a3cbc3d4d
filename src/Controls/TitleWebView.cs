/*
 * A WebView with a one-way bindable PageTitle string that defaults to empty; this class only
 * stores the title and does not set it itself.
 */
using Xamarin.Forms;

namespace commerce.Controls
{
    public class TitleWebView : WebView
    {
        public static BindableProperty PageTitleProperty = BindableProperty.Create("PageTitle", typeof(string), typeof(TitleWebView), string.Empty, BindingMode.OneWay);

        public string PageTitle
        {
            get { return (string)GetValue(PageTitleProperty); }
            set { SetValue(PageTitleProperty, value); }
        }
    }
}
