using System;
using System.Globalization;
using Xamarin.Forms;

namespace commerce.Converters
{
    /// <summary>
    /// The tapped item of a ListView's ItemTapped (for EventToCommandBehavior.Converter); null for
    /// other values.
    /// </summary>
    public class ItemTappedEventArgsToItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as ItemTappedEventArgs)?.Item;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
