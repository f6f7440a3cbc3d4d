/*
 * Two-way conversion between a decimal and its text, formatted and parsed in the binding culture.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace commerce.Converters
{
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null shows the text from aka.bje.bR(), which ConvertBack also parses when the input
            // is empty.
            if (value == null)
            {
                return aka.bje.bR();
            }
            return ((decimal) value).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var strval = value as string;
            if (string.IsNullOrEmpty(strval))
            {
                strval = aka.bje.bR();
            }
            // Text that does not parse with NumberStyles.Number in that culture gives 0.
            if (decimal.TryParse(strval, NumberStyles.Number, culture, out var result))
                return result;
            return 0;
        }
    }
}
