/*
 * Adds two bindable properties to a standard Button: a secondary background color that defaults to
 * transparent, and a left/right position that defaults to Left. Both bind one-way by default. The
 * class only stores these values and draws nothing itself.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace commerce.Controls
{
    public class ColorButton : Button
    {
        public static readonly BindableProperty SecondaryBackgroundColorProperty =
            BindableProperty.Create(
                propertyName: "SecondaryBackgroundColor",
                returnType: typeof(Color),
                declaringType: typeof(ColorButton),
                defaultValue: Color.Transparent,
                defaultBindingMode: BindingMode.OneWay);

        public Color SecondaryBackgroundColor
        {
            get { return (Color)GetValue(SecondaryBackgroundColorProperty); }
            set { SetValue(SecondaryBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Registered under the name "Position", although its accessor is PosicaoImagem, so code
        /// that looks the property up by name string sees "Position".
        /// </summary>
        public static readonly BindableProperty PositionProperty =
          BindableProperty.Create(
              propertyName: "Position",
              returnType: typeof(PostionText),
              declaringType: typeof(ColorButton),
              defaultValue: PostionText.Left,
              defaultBindingMode: BindingMode.OneWay);

        public PostionText PosicaoImagem
        {
            get { return (PostionText)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }


        /// <summary>
        /// Values for PosicaoImagem. Left is the registered default.
        /// </summary>
        public enum PostionText
        {
            Left,
            Right
        }

        public ColorButton()
        {

        }
    }
}
