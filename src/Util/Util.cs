using System;
using System.Globalization;
using commerce.Terminal;
using Nextdata.Extensions;

namespace commerce.Util
{
    internal static class Util
    {
        /// <summary>
        /// A stock quantity cut (not rounded) to the configured number of decimals, shown with
        /// exactly that many.
        /// </summary>
        public static string EstoqueToString(decimal value, CultureInfo culture)
        {
            int digits = TerminalParams.Instance.getInt(Configurations.QUANTITY_DECIMAL);
            return value.TruncateDigits(digits).ToString("N" + digits, culture ?? CultureInfo.CurrentCulture);
        }
    }
}
