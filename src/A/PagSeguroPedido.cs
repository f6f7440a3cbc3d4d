/*
 * Registers a sub-order with a payment gateway and lets the user complete payment in a web view.
 * CriePedido posts form data built from the sub-order to an endpoint assembled from the static
 * terminal parameters. It reads a token and a date from the XML reply, stores them with the
 * gateway on the sub-order, appends the payment link to its observations, then pushes a web view
 * page at that link and returns what the page reports. Failures are logged and yield false, and
 * the loading dialog is disposed on every path.
 */
using commerce.Terminal;
namespace A
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using A;
    using Acr.UserDialogs;
    using commerce;
    using commerce.Models.Pedidos;
    using commerce.Models.Sistema.Pagamentos;
    using commerce.Pages.Sistema.Payment;
    using commerce.Util;
    using Xamarin.Forms;

    internal class PagSeguroPedido
    {
        /// <summary>
        /// All five values are read from TerminalParams once, when the class is first used, so
        /// later changes to those parameters are not seen. BD is the client base address, BE+Be+BF
        /// form the request path, and Bd is a format template filled with BE and the token.
        /// </summary>
        internal static string BD = TerminalParams.Instance.getString(akangjeogf.igikdgkffbcgga.appcollclgojkjitcggjcj());
        internal static string Bd = TerminalParams.Instance.getString(akangjeogf.igikdgkffbcgga.appcollclgojkjitegggbdcgfi());

        internal static string BE = TerminalParams.Instance.getString(akangjeogf.igikdgkffbcgga.appcollclgojkjitcdbgahicbje());
        internal static string Be = TerminalParams.Instance.getString(akangjeogf.igikdgkffbcgga.appcollclgojkjitegggbeegii());
        internal static string BF = TerminalParams.Instance.getString(akangjeogf.igikdgkffbcgga.appcollclgojkjitcdbgahiccba());

        internal static async Task<bool> CriePedido(PedidoSubpedido subpedido)
        {
            Log.AppendLog(akangjeogf.igikdgkffbcgga.appcollclgojkjitfbff(), akangjeogf.igikdgkffbcgga.appcollclgojkjitahbfbf(), akangjeogf.igikdgkffbcgga.appcollclgojkjitegac(), 42);
            // Shown until just before the web view opens; the finally block disposes it when an
            // early return or exception skips Hide.
            var dialog = UserDialogs.Instance.Loading(akangjeogf.igikdgkffbcgga.appcollclgojkjitacdaaacfaafai(), null, null, true);
            try
            {
                // Apart from the reference, the company code in the sender name, the current time
                // in the city field and the item amount, every value is a fixed literal. The
                // amount is formatted with InvariantCulture, so its decimal separator is a dot
                // whatever the device culture.
                string httpParam =
                    $"reference={subpedido.Documento}&senderName=Comprador Teste {S.Instance.S_EMPRESA_CODIGO}&senderAreaCode=11&senderPhone=99990000&senderEmail=comprador{subpedido.Documento}@sandbox.pagseguro.com.br&shippingAddressCountry=BRA&shippingAddressState=PR&shippingAddressCity={DateTime.Now.ToString(Consts.ISO_DATE_TIME)}&shippingAddressPostalCode=80000000&shippingAddressDistrict=Centro&shippingAddressStreet=Rua Exemplo&shippingAddressNumber=100&shippingAddressComplement=SALA 1&shippingType=1&shippingCost=1000&itemQuantity1=1&itemDescription1=TESTE-PROD-0001&itemAmount1={subpedido.Negociacao().TotalFinal.ToString(akangjeogf.igikdgkffbcgga.appcollclgojkjitcggb(), CultureInfo.InvariantCulture)}&typeRequest=payment&isCheckout=true";

                using (var httpClient = new HttpClient { BaseAddress = new Uri(BD) })
                {
                    string token;
                    DateTime date;
                    using (var httpResponse = await httpClient.PostAsync($"{BE}{Be}{BF}", new StringContent(httpParam, Encoding.UTF8, akangjeogf.igikdgkffbcgga.appcollclgojkjitbaaeea())))
                    {
                        // On a non-success status, the response and its body are logged and the
                        // method returns false without touching the sub-order.
                        if (!httpResponse.IsSuccessStatusCode)
                        {
                            var message = await httpResponse.Content.ReadAsStringAsync();
                            Log.AppendLog($"InvalidHttpResponse={httpResponse}\r\nmessage={message}"
                                , akangjeogf.igikdgkffbcgga.appcollclgojkjitfbff()
                                , akangjeogf.igikdgkffbcgga.appcollclgojkjitegac()
                                , 125);
                            return false;
                        }

                        string responseContent = await httpResponse.Content.ReadAsStringAsync();
                        var xE = XDocument.Load(new MemoryStream(Encoding.UTF8.GetBytes(responseContent)));
                        // Only the first element named code and the first named date are used,
                        // matched with no XML namespace. If either is missing, First throws and
                        // the catch returns false. The date is parsed with the device's current
                        // culture.
                        token = xE.Descendants().Where(aa => aa.Name == "code").First().Value;
                        date = DateTime.Parse(xE.Descendants().Where(aa => aa.Name == "date").First().Value);
                        Log.AppendLog(akangjeogf.igikdgkffbcgga.appcollclgojkjitfbfa(), akangjeogf.igikdgkffbcgga.appcollclgojkjitfbff()
                            , akangjeogf.igikdgkffbcgga.appcollclgojkjitegac(), 110);
                    }

                    // valida token
                    if (string.IsNullOrEmpty(token))
                    {
                        // An empty code element gives an empty token, which ends here with false
                        // before any sub-order field is set.
                        Log.AppendLog(akangjeogf.igikdgkffbcgga.appcollclgojkjitfbfb(), akangjeogf.igikdgkffbcgga.appcollclgojkjitfbff()
                            , akangjeogf.igikdgkffbcgga.appcollclgojkjitegac(), 133);
                        return false;
                    }
                    subpedido.PagamentoGateway = Gateway.PagSeguro;
                    subpedido.PagamentoToken = token;
                    subpedido.PagamentoTokenData = date;
                    var observacao = subpedido.ObservacoesDoSubpedido();
                    // The link is appended after the existing observations. One accessor's text is
                    // inserted between them when they are non-empty, and another's when they are
                    // null or empty.
                    subpedido.AtualizaObservacoes(observacao + (observacao?.Length > 0 ? akangjeogf.igikdgkffbcgga.appcollclgojkjitegga() : akangjeogf.igikdgkffbcgga.appcollclgojkjitdccf()) + string.Format(Bd, BE, token));

                    Log.AppendLog(akangjeogf.igikdgkffbcgga.appcollclgojkjitfbfe(), akangjeogf.igikdgkffbcgga.appcollclgojkjitfbff()
                        , akangjeogf.igikdgkffbcgga.appcollclgojkjitegac(), 143);
                    var pagSeguroWebView = new PagSeguroWebViewPage();
                    pagSeguroWebView.Title += subpedido.Documento;
                    // The page opens the same formatted link that was stored in the observations.
                    pagSeguroWebView.Webview.Source = string.Format(Bd, BE, token);
                    dialog.Hide();
                    await ((App)Application.Current).PushAsync(pagSeguroWebView);
                    // Waits until the page reports a result. That boolean becomes the return
                    // value, and the sub-order keeps its token either way.
                    bool resultado = await pagSeguroWebView.Result();
                    Log.AppendLog(akangjeogf.igikdgkffbcgga.appcollclgojkjitfbfh()
                        , akangjeogf.igikdgkffbcgga.appcollclgojkjitfbff()
                        , akangjeogf.igikdgkffbcgga.appcollclgojkjitegac(), 154);
                    return resultado;
                } // end_httpClient
            } // try
            catch (Exception ex)
            {
                // Any exception, including one from parsing or from the web view flow, is logged
                // and turned into false. By then the sub-order may already hold the gateway, the
                // token and the new observation.
                Log.AppendError(ex, akangjeogf.igikdgkffbcgga.appcollclgojkjitfbff()
                    , akangjeogf.igikdgkffbcgga.appcollclgojkjitegac(), 160);
                return false;
            }
            finally
            {
                dialog.Dispose();
            }
        } // fim
    }
}
