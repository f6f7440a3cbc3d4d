/*
 * Turns the event args of a list selection into the selected item, one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace commerce.Converters
{
    public class SelectedItemEventArgsToSelectedItemConverter : IValueConverter
    {
        /// <summary>
        /// Any value that is not SelectedItemChangedEventArgs, null included, ends in a
        /// NullReferenceException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as SelectedItemChangedEventArgs).SelectedItem;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

    }
}
