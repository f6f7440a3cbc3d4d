/*
 * Colors a TITULO or ClienteTitulo row. Four fixed ID_TITULOSTATUS values map to set colors and
 * take precedence. Otherwise a VALOR below 0.001 gives light blue, a VENCIMENTO before today gives
 * red, and anything else gets the color parsed from 16777215.ToString(). Any other input keeps the
 * empty Guid, 0 and today, so it comes out light blue.
 */
using System;
using System.Globalization;
using commerce.DB;
using commerce.ViewModels.Clientes;
using Xamarin.Forms;

namespace commerce.Converters
{
    public class TitulosVencColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Guid status = new Guid();
            decimal valor = 0;
            var vencimento = DateTime.Today;
            if (value is TITULO)
            {
                status = ((TITULO)value).ID_TITULOSTATUS;
                valor = ((TITULO)value).VALOR;
                vencimento = ((TITULO)value).VENCIMENTO;
            }
            else if (value is ClienteTitulo)
            {
                status = ((ClienteTitulo)value).ID_TITULOSTATUS;
                valor = ((ClienteTitulo)value).VALOR;
                vencimento = ((ClienteTitulo)value).VENCIMENTO;
            }
            // Upper-casing matches the upper-case literals, since Guid.ToString writes lower-case
            // hex.
            switch (status.ToString().ToUpperInvariant())
            {
                case "66666666-C0F0-0000-0000-000000000001":
                    return Color.Gray;
                case "66666666-C0F0-0000-0000-000000000002":
                    return Color.Green;
                case "66666666-C0F0-0000-0000-000000000003":
                    return Color.Blue;
                case "66666666-C0F0-0000-0000-000000000004":
                    return Color.FromRgb(0x9a, 0xcd, 0x32); // yellowgreen
                default:
                    break;
            }
            // The status test runs first, so a matching status wins over amount and date. For
            // example, VALOR 0 with the second listed status is Green, while VALOR 0 with an
            // unlisted status is 0xa0a0ff.
            if (valor < 0.001m)
                return Color.FromRgb(0xa0, 0xa0, 0xff);
            else if (vencimento < DateTime.Today)
                return Color.Red; // vencido
            else
                return Color.FromHex(16777215.ToString());
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
