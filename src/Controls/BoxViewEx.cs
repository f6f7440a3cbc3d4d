/*
 * Adds two bindable properties to BoxView, SecondaryColor defaulting to Transparent and Shape
 * defaulting to Rectangle; nothing in this class uses them beyond storing them.
 */
using Xamarin.Forms;

namespace commerce.Controls
{
    public class BoxViewEx : BoxView
    {
        public static readonly BindableProperty SecondaryColorProperty =
            BindableProperty.Create("SecondaryColor", typeof(Color), typeof(BoxViewEx), Color.Transparent);

        public static readonly BindableProperty ShapeProperty =
            BindableProperty.Create("Shape", typeof(BoxViewExShape), typeof(BoxViewEx), BoxViewExShape.Rectangle);

        public Color SecondaryColor
        {
            get { return (Color)GetValue(SecondaryColorProperty); }
            set { SetValue(SecondaryColorProperty, value); }
        }

        public BoxViewExShape Shape
        {
            get { return (BoxViewExShape)GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }

        public BoxViewEx()
        {
        }
    }
}
