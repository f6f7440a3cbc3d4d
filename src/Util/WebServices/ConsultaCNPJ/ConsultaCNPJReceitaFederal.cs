/*
 * Queries a web service for one CNPJ and hands back the parsed registration through a completion
 * source, not through RunAsync's own task. RunAsync sends one GET, turns a successful JSON body
 * into CadastroCNPJReceitaFederal and completes tcs with it. A non-success status, or an exception
 * (which is logged), completes it with null. Callers await Result() either before or after
 * starting RunAsync.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using commerce.Util.WebServices.Models;
using Newtonsoft.Json;
using aka;

namespace commerce.Util.WebServices.ConsultaCNPJ
{
    class ConsultaCNPJReceitaFederal
    {
        public async Task RunAsync(string cnpj)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    client.BaseAddress = new Uri(bje.Qm());
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(bje.Jg()));
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(bje.Qk()));

                    // The cnpj is appended as given, with no encoding, after the path prefix from
                    // bje.QN(), relative to the base address set above.
                    using (HttpResponseMessage response = await client.GetAsync(bje.QN() + cnpj))
                    {
                        if (response.IsSuccessStatusCode)
                        {

                            //@ Retorno em JSON.
                            string content = await response.Content.ReadAsStringAsync();

                            //@ Converte para classe.
                            var cadastravelDto = JsonConvert.DeserializeObject<CadastroCNPJReceitaFederal>(content);

                            //@ Retorna resultado.
                            tcs.SetResult(cadastravelDto);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    commerce.Util.Log.AppendError(ex, bje.Ql(), bje.Qn(), 46);
                }

                // Reached on a non-success status or after a logged exception, so awaiting
                // Result() does not hang on those paths.
                tcs.SetResult(null);
            }
        }

        //@ retorna o resultado.
        public Task<CadastroCNPJReceitaFederal> Result()
        {
            return tcs.Task;
        }

        /// <summary>
        /// Completes only once: a second RunAsync on the same instance would throw on SetResult, so
        /// each query needs a new instance.
        /// </summary>
        TaskCompletionSource<CadastroCNPJReceitaFederal> tcs = new TaskCompletionSource<CadastroCNPJReceitaFederal>();
    }
}
