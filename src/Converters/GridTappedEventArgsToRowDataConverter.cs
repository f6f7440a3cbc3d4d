using System;
using System.Globalization;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace commerce.Converters
{
    /// <summary>
    /// The tapped row of a data grid's GridTapped (for EventToCommandBehavior.Converter); null for
    /// other values.
    /// </summary>
    public class GridTappedEventArgsToRowDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as GridTappedEventArgs)?.RowData;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
