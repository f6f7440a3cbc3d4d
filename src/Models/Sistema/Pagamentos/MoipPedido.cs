/*
 * Calls the Moip payment API with two JSON POSTs in order, both through Envia: the first creates
 * the order, and the second pays it under the order id that the first answer returned. Envia
 * serializes the anonymous bodies with Json.NET and throws on a non-success status. The caller's
 * catch turns that exception into a logged false.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using commerce.Models.Pedidos;
using commerce.Models.Sistema.Pagamentos.Moip.V2.Model;
using commerce.Terminal;
using commerce.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace commerce.Models.Sistema.Pagamentos
{
    /// <summary>
    /// Pays a sub-order by credit card at the Moip gateway (address, access token and public key
    /// from the settings): the order is created there with the sub-order's total in cents, then
    /// paid with the card's encrypted hash; the payment id is kept on the sub-order as its token.
    /// Any failure gives false and leaves the sub-order unchanged.
    /// </summary>
    internal static class MoipPedido
    {
        internal static async Task<bool> CrieePedidoCarteaoCredito(PedidoSubpedido subpedido, CartaoCredito cartao)
        {
            try
            {
                var cliente = global::A.S.Instance.Cliente;
                cartao.PublicKey = TerminalParams.Instance.getString(TerminalParams.MoipPublicKey);
                using (var http = new HttpClient { BaseAddress = new Uri(TerminalParams.Instance.getString(TerminalParams.MoipUrl)) })
                {
                    // Uses Basic authentication with the Base64 of the configured token string
                    // exactly as it is, and builds no user:password pair here.
                    http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes(TerminalParams.Instance.getString(TerminalParams.MoipToken))));
                    // Sends the total in cents as one item of quantity 1, so 19.90 becomes 1990.
                    // Rounding before the int cast keeps a product that lands just under a whole
                    // number from being cut down by the cast. The sub-order's Documento is sent as
                    // both ownId and product.
                    var pedido = await Envia(http, "v2/orders", new
                    {
                        ownId = subpedido.Documento,
                        amount = new { currency = "BRL" },
                        items = new[] { new { product = subpedido.Documento, quantity = 1, price = (int)Math.Round(subpedido.Negociacao().TotalFinal * 100) } },
                        customer = new { ownId = cliente.CLIENTE_ID.ToString(), fullname = cliente.RSOCIAL, email = cliente.EMAIL }
                    });
                    // Holder and its TaxDocument must be set, or a null here throws into the
                    // catch. By then the first POST has already created the order at the gateway.
                    var holder = cartao.Holder;
                    // Pays in a single instalment. The method and the document type are sent as
                    // their enum names.
                    var pagamento = await Envia(http, $"v2/orders/{pedido.Value<string>("id")}/payments", new
                    {
                        installmentCount = 1,
                        fundingInstrument = new
                        {
                            method = MethodType.CREDIT_CARD.ToString(),
                            creditCard = new { hash = cartao.Hash, holder = new { fullname = holder.Fullname, birthdate = holder.Birthdate, taxDocument = new { type = holder.TaxDocument.Type.ToString(), number = holder.TaxDocument.Number } } }
                        }
                    });
                    // Reached only after both POSTs succeed, so the stored token always comes from
                    // a payment that the gateway accepted.
                    subpedido.PagamentoGateway = Gateway.Moip;
                    subpedido.PagamentoToken = pagamento.Value<string>("id");
                    subpedido.PagamentoTokenData = DateTime.Now;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Network errors, non-success statuses, unparsable JSON and missing data all end
                // here. The caller sees only false.
                Log.AppendError(ex);
                return false;
            }
        }

        /// <summary>
        /// Posts the body as UTF-8 JSON to a path relative to the client's base address and parses
        /// the reply as a JSON object. EnsureSuccessStatusCode throws before a non-2xx body is
        /// read.
        /// </summary>
        private static async Task<JObject> Envia(HttpClient http, string caminho, object corpo)
        {
            using (var resposta = await http.PostAsync(caminho, new StringContent(JsonConvert.SerializeObject(corpo), Encoding.UTF8, "application/json")))
                return JObject.Parse(await resposta.EnsureSuccessStatusCode().Content.ReadAsStringAsync());
        }
    }
}
