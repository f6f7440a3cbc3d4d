using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace commerce.Util
{
    /// <summary>
    /// The order e-mail request to the company's web service (address in the setting
    /// urlWsEnvioEmailPedido): a SOAP envelope with the login, the order and the address; the
    /// reply's text is a status token (Constants.sStrEmailEnviado, ...).
    /// </summary>
    static partial class Util
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>Mail of the order to one address (the client's or the seller's).</summary>
        internal static string envelope1(string tenant, string user, Guid pedido, string email) => Envelope(tenant, user, pedido, email, false);

        /// <summary>Mail of the order to the client with a copy to the seller.</summary>
        internal static string envelope2(string tenant, string user, Guid pedido, string email) => Envelope(tenant, user, pedido, email, true);

        static string Envelope(string tenant, string user, Guid pedido, string email, bool copiaVendedor) =>
            new XElement(Soap + "Envelope", new XElement(Soap + "Body", new XElement("EnviarEmailPedido",
                new XElement("tenant", tenant), new XElement("user", user), new XElement("pedido", pedido),
                new XElement("email", email), new XElement("copiaVendedor", copiaVendedor)))).ToString(SaveOptions.DisableFormatting);

        /// <summary>
        /// Posts the envelope to url and returns the reply body; null when the service can't be
        /// reached or answers with an error status.
        /// </summary>
        internal static async Task<string> chamaWebService(string url, string envelope)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                {
                    var resposta = await client.PostAsync(url, new StringContent(envelope, Encoding.UTF8, "text/xml"));
                    return resposta.IsSuccessStatusCode ? await resposta.Content.ReadAsStringAsync() : null;
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is ArgumentException || ex is InvalidOperationException || ex is UriFormatException)
            {
                return null;
            }
        }
    }
}
