using System.Globalization;

namespace commerce.Util
{
    public static partial class Util
    {
        /// <summary>A stock quantity in the current culture.</summary>
        public static string EstoqueToString(decimal value) => EstoqueToString(value, (CultureInfo)null);
    }
}
