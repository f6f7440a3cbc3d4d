/*
 * Redefines ViewCell under the same name in commerce.Controls, adding a two-way bindable IsVisible
 * flag that defaults to true. The class only stores the flag.
 */
using Xamarin.Forms;

namespace commerce.Controls
{
    public class ViewCell : Xamarin.Forms.ViewCell
    {
        public static BindableProperty IsVisibleProperty = BindableProperty.Create(
            nameof(IsVisible), typeof(bool), typeof(ViewCell),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay);

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }
    }
}
