using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Plugin.Connectivity;
using commerce.Terminal;
using Nextdata.Extensions;

namespace commerce.Util
{
    /// <summary>
    /// Checks of the client registration form (documents, e-mail, phone) and the connection test
    /// run before the CEP and CNPJ look-ups.
    /// </summary>
    public static partial class Util
    {
        public static string SomenteNumeros(string texto) => new string((texto ?? string.Empty).Where(char.IsDigit).ToArray());

        public static Task<bool> IsConnect() => Task.FromResult(CrossConnectivity.Current.IsConnected);

        /// <summary>
        /// 14 digits (punctuation ignored), not all equal, with both mod-11 check digits right.
        /// </summary>
        public static bool validaCNPJ(string cnpj) => Documento(cnpj, 14, new[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 });

        /// <summary>
        /// 11 digits (punctuation ignored), not all equal, with both mod-11 check digits right.
        /// </summary>
        public static bool validaCPF(string cpf) => Documento(cpf, 11, new[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 });

        static bool Documento(string texto, int tamanho, int[] pesos)
        {
            var d = SomenteNumeros(texto);
            if (d.Length != tamanho || d.All(c => c == d[0]))
                return false;
            // The first check digit uses the weights without their first one, the second uses all.
            for (int n = tamanho - 2; n < tamanho; n++)
            {
                int soma = 0;
                for (int i = 0; i < n; i++)
                    soma += (d[i] - '0') * pesos[pesos.Length - n + i];
                int resto = soma % 11;
                if (d[n] - '0' != (resto < 2 ? 0 : 11 - resto))
                    return false;
            }
            return true;
        }

        public static bool validaEmail(string email) => !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");

        /// <summary>
        /// Area code and number: 10 or 11 digits, punctuation ignored.
        /// </summary>
        public static bool validaTelefone(string telefone) => SomenteNumeros(telefone).Length is 10 or 11;

        /// <summary>
        /// A stock quantity cut (not rounded) to the configured number of decimals, shown with
        /// exactly that many.
        /// </summary>
        public static string EstoqueToString(decimal value, CultureInfo culture)
        {
            int digits = TerminalParams.Instance.getInt(Configurations.QUANTITY_DECIMAL);
            return value.TruncateDigits(digits).ToString("N" + digits, culture ?? CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Number format of a stock quantity (for bindings and grid columns): "N" and the
        /// configured number of decimals, e.g. "N3".
        /// </summary>
        public static string EstoqueFormat() => "N" + TerminalParams.Instance.getInt(Configurations.QUANTITY_DECIMAL);
    }
}
