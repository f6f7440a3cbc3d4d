/*
 * Loads the brands offered for a pending client, tracks whether that client counts as a new
 * registration, and validates and saves the ticked brands. Changing ClientePndId invalidates the
 * cached MARCAS, and the next read runs MARCASAsync, which sets CadastroNovo as a side effect
 * before it picks a query. ValidarMarcasAsync and GravarMarcasAsync both read MARCAS. In each
 * tuple, Item1 is the brand id that gets saved and Item3 is the tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using aka;

using A;

using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;

using Nextdata.Extensions;

using Plugin.Permissions.Abstractions;
using Newtonsoft.Json;
using System.Net.Http;
using Plugin.Connectivity;
using commerce.Infrastructure.Db.Queries;
using Xamarin.Forms;

namespace commerce.ViewModels.Clientes.Pendentes
{
    public class ClienteEdit_Marcas : Base
    {

        /// <summary>
        /// Assigning through the setter also invalidates MARCAS, so the first read loads brands for
        /// this id.
        /// </summary>
        public ClienteEdit_Marcas(Guid clientePndId)
        {
            ClientePndId = clientePndId;
        }

        private bool _cadastroNovo;
        public bool CadastroNovo
        {
            get { return _cadastroNovo; }
            private set { SetProperty(ref _cadastroNovo, value, nameof(CadastroNovo)); }
        }

        public bool IsVisible
        {
            get
            {
                // This is the same terminal setting that makes brand selection mandatory. It
                // defaults to false when absent.
                return TerminalParams.Instance.getBoolean(nameof(TerminalParams.acrt_usrm5_motivodesc_obrigatorio), false);
            }
        }

        private Guid _clientePndId;

        public Guid ClientePndId
        {
            get { return _clientePndId; }
            // Invalidating here makes the next MARCAS read reload the brands for the new id
            // instead of serving the previous client's list.
            internal set { SetProperty(ref _clientePndId, value, nameof(ClientePndId)); Property.Invalidate(nameof(MARCAS)); }
        }

        public List<Infrastructure.Tuple<Guid, String, bool, Guid>> MARCAS
        {
            get
            {
                // Served through Property.Get under the key MARCAS, which is the key the
                // ClientePndId setter invalidates.
                return Property.Get(() => MARCASAsync(), (ITaskListener)null, nameof(MARCAS));
            }
        }


        async Task<List<Infrastructure.Tuple<Guid, String, bool, Guid>>> MARCASAsync()
        {
            List<Infrastructure.Tuple<Guid, String, bool, Guid>> ret = null;

            var CONN = Database.GetAsyncConnection();

            try
            {
                // An empty id means there is no record yet, so it counts as new. A stored record
                // counts as new only when its __ATTRIB__ is New.
                if (ClientePndId != Guid.Empty)
                {
                    var cli = await CONN.FindAsync<CLIENTE_PND>(ClientePndId);

                    if (cli.__ATTRIB__ == SQLiteObject.enuAttrib.New)
                        CadastroNovo = true;
                }
                else
                    CadastroNovo = true;

                // With no record, the query text is formatted with 0 when the mandatory setting is
                // on and 1 when it is off. For example, with the setting true the format argument
                // is 0.
                if (ClientePndId == Guid.Empty)
                    ret = await CONN.QueryAsync<Infrastructure.Tuple<Guid, string, bool, Guid>>(String.Format(Queries.MARCAS_SEM_ORIGEM_BY_CLIENTE_MARCA, TerminalParams.Instance.getBoolean(nameof(TerminalParams.acrt_usrm5_motivodesc_obrigatorio), false) ? 0 : 1));
                else if (CadastroNovo)
                {
                    // A new stored record and an edited one use different queries, and both are
                    // parameterised with ClientePndId.
                    ret = await CONN.QueryAsync<Infrastructure.Tuple<Guid, string, bool, Guid>>(Queries.MARCAS_COM_ORIGEM_BY_CLIENTE, ClientePndId);
                }
                else
                {
                    ret = await CONN.QueryAsync<Infrastructure.Tuple<Guid, string, bool, Guid>>(Queries.MARCAS_COM_ORIGEM_BY_CLIENTE_MARCA, ClientePndId);
                }
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and ret stays null, so MARCAS reads as null.
                // The save and validate paths handle that case.
                Log.AppendError(ex);
            }
            finally
            {
                CONN = null;
            }

            return ret;

        }

        //Via adicionada para esta viewmodel funcionar autonomamente sem a necessidade da view-model ClienteEdit manualmente aplicar a parte que lhe cabe em ter de salvar as marcas.
        internal async Task GravarMarcasAsync(Guid CLIENTEPND_ID)
        {
            var CONN = Database.GetAsyncConnection();

            // Existing brand rows for the record are deleted first so unticked brands do not
            // survive the save. A list that failed to load has no ticks to save, so the stored
            // rows are kept.
            if (MARCAS != null)
            {
                await CONN.ExecuteNonQueryAsync(Queries.DELETE_MARCAN_BY_CLIENTE, CLIENTEPND_ID);

                // Only ticked brands are inserted, and they are keyed by the CLIENTEPND_ID
                // argument rather than by ClientePndId, so the caller decides which record
                // receives them.
                await CONN.InsertOrReplaceAllAsync((from d in MARCAS where d.Item3 == true select new CLIENTE_PND_MARCA { ID_CLIENTEPND = CLIENTEPND_ID, ID_MARCA = d.Item1 }).ToList());
            }
        }

        /// <summary>
        /// Returns false after showing the alert. For example, with the setting on, CadastroNovo
        /// true and every Item3 false, the user is warned and false comes back.
        /// </summary>
        internal async Task<bool> ValidarMarcasAsync()
        {

            // Validation applies only to new registrations, and only when the setting makes it
            // mandatory. A list that is not loaded has no brand marked.
            if (TerminalParams.Instance.getBoolean(nameof(TerminalParams.acrt_usrm5_motivodesc_obrigatorio), false)
                && CadastroNovo
                && MARCAS?.Any(d => d.Item3 == true) != true)
            {
                await B().DisplayAlert(AppResources.Atencao,
                    AppResources.ERROR_nao_e_permitido_descriminar_marca, 
                    AppResources.Ok);


                return false;
            }

            return true;
        }


    }
}
