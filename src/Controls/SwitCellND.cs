/*
 * A SwitchCell with an extra two-way bindable IsVisible flag that defaults to true. The class only
 * stores the flag.
 */
using Xamarin.Forms;

namespace commerce.Controls
{
    public class SwitCellND : SwitchCell
    {
        public static BindableProperty IsVisibleProperty = BindableProperty.Create(
            nameof(IsVisible), typeof(bool), typeof(SwitCellND),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay);

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }
    }
}
