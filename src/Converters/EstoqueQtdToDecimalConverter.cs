/*
 * Binding converter that formats a stock quantity as text through Util.EstoqueToString. The bound
 * value must be a boxed decimal.
 */
using System;
using System.Globalization;
using commerce.Util;
using Xamarin.Forms;

namespace commerce.Converters
{
    class EstoqueQtdToDecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Util.Util.EstoqueToString((decimal)value, culture);
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack ignores the entered value and returns the parameter parsed as a decimal
            // with the current culture. It returns 1 when the parameter is missing or not numeric;
            // for example, parameter "3" gives 3.
            decimal multiple;
            if (!decimal.TryParse((parameter as string), out multiple))
            {
                multiple = 1;
            }
            return multiple;
        }
    }
}
