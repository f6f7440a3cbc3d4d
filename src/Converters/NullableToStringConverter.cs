/*
 * One-way converter that shows a value's ToString text and uses the converter parameter's text for
 * a null value. For example, null with parameter "-" gives "-", and null with no parameter stays
 * null. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace commerce.Converters
{
    class NullableToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null && parameter == null)
            {
                return null;
            }
            else if (value == null && parameter != null)
            {
                return parameter.ToString();
            }

            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
