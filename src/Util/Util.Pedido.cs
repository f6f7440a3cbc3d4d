using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using commerce.DB;

namespace commerce.Util
{
    public static partial class Util
    {
        /// <summary>
        /// The date a number of business days after data: Saturdays and Sundays are skipped and,
        /// when feriados is set, the holidays (FERIADO) of the city or of every city (no CIDADE).
        /// Example: 1 business day after a Friday is the Monday.
        /// </summary>
        internal static DateTime AdicionaDiasUteis(int dias, DateTime data, string cidade, bool feriados)
        {
            var conn = Database.GetConnection();
            var datasFeriados = feriados
                ? conn.Query<FERIADO>("SELECT * FROM FERIADO WHERE DATA > ? AND (CIDADE IS NULL OR CIDADE = '' OR CIDADE = ?)", data, cidade ?? string.Empty).Select(f => f.DATA.Date).ToList()
                : new System.Collections.Generic.List<DateTime>();
            var dia = data.Date;
            while (dias > 0)
            {
                dia = dia.AddDays(1);
                if (dia.DayOfWeek != DayOfWeek.Saturday && dia.DayOfWeek != DayOfWeek.Sunday && !datasFeriados.Contains(dia))
                    dias--;
            }
            return dia;
        }

        /// <summary>
        /// Request (SOAP 1.1) of the order e-mail web service: sends the order to toEmail;
        /// envelope2 also sends a copy to the seller.
        /// </summary>
        internal static string envelope1(string tenant, string user, Guid idPedido, string toEmail) => EnvelopeEmailPedido(tenant, user, idPedido, toEmail, false);
        internal static string envelope2(string tenant, string user, Guid idPedido, string toEmail) => EnvelopeEmailPedido(tenant, user, idPedido, toEmail, true);

        private static string EnvelopeEmailPedido(string tenant, string user, Guid idPedido, string toEmail, bool copiaVendedor)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            return new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap),
                new XElement(soap + "Body", new XElement("EnviarEmailPedido",
                    new XElement("tenant", tenant), new XElement("usuario", user), new XElement("pedido", idPedido),
                    new XElement("email", toEmail), new XElement("copiaVendedor", copiaVendedor)))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Posts the envelope to the web service and gives its reply, or null when it cannot be
        /// reached or answers with an error.
        /// </summary>
        internal static async Task<string> chamaWebService(string url, string envelope)
        {
            try
            {
                using (var http = new HttpClient())
                using (var resposta = await http.PostAsync(url, new StringContent(envelope, System.Text.Encoding.UTF8, "text/xml")))
                    return resposta.IsSuccessStatusCode ? await resposta.Content.ReadAsStringAsync() : null;
            }
            catch (Exception ex)
            {
                Log.AppendError(ex);
                return null;
            }
        }
    }
}
