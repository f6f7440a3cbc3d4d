using Xamarin.Forms;

namespace commerce.Pages
{
    public partial class PrincipalPageT : ContentPage
    {
        /// <summary>
        /// Builds the row template for the banner list; each item is bound by the property names
        /// Imagem, Comando and Parametro, so renaming them on the item type silently breaks the
        /// bindings.
        /// </summary>
        private static DataTemplate CreateBannerItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var bannerButton = new Controls.ImageButton();
                // Source and Aspect are set through Image properties, so the control must expose
                // them for the banner image to appear.
                bannerButton.SetBinding(Image.SourceProperty, "Imagem");
                bannerButton.SetValue(Image.AspectProperty, Aspect.AspectFit);
                bannerButton.SetBinding(Controls.ImageButton.CommandProperty, "Comando");
                bannerButton.SetBinding(Controls.ImageButton.CommandParameterProperty, "Parametro");
                bannerButton.HorizontalOptions = LayoutOptions.FillAndExpand;

                // Wrapping the button keeps a small padding around each banner.
                var layout = new StackLayout
                {
                    Padding = new Thickness(3, 3, 3, 3),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                layout.Children.Add(bannerButton);

                return new ViewCell { View = layout };
            });
        }
    }
}
