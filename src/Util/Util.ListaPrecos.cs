using System.Globalization;
using commerce.Terminal;

namespace commerce.Util
{
    public static partial class Util
    {
        /// <summary>A stock quantity in the current culture.</summary>
        public static string EstoqueToString(decimal value) => EstoqueToString(value, (CultureInfo)null);

        /// <summary>The number format of stock quantities, with the configured number of decimals.</summary>
        public static string EstoqueFormat() => "N" + TerminalParams.Instance.getInt(Configurations.QUANTITY_DECIMAL);
    }
}
