// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerPage. There is no camera here, so no frame ever
// arrives and OnScanResult is never raised; the page shows its overlay texts and nothing else.
using System;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        readonly Label top = new Label { HorizontalTextAlignment = TextAlignment.Center };
        readonly Label bottom = new Label { HorizontalTextAlignment = TextAlignment.Center };

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null)
        {
            Content = new StackLayout { Children = { top, new BoxView { VerticalOptions = LayoutOptions.FillAndExpand }, bottom } };
        }

#pragma warning disable CS0067 // raised only by a camera frame, and there is no camera
        public event Action<Result> OnScanResult;
#pragma warning restore CS0067

        public bool IsScanning { get; set; }

        public string DefaultOverlayTopText { get => top.Text; set => top.Text = value; }
        public string DefaultOverlayBottomText { get => bottom.Text; set => bottom.Text = value; }
        public bool DefaultOverlayShowFlashButton { get; set; }
    }
}
