/*
 * View model that loads the approval-tracking rows of one pending customer for display. Setting
 * ClientePndId marks LCLIENTEAPROVS as stale, so the next read runs the async query again for the
 * new id. That query may also set IsVisible, based on the pending customer's attribute and two
 * terminal email settings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;

using commerce.Resources;
using commerce.Services;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.DB;
using commerce.Util;
using commerce.Terminal;

namespace commerce.ViewModels.Clientes.Pendentes
{
    public class ClienteEdit_Acompanhamento : Base
    {
        public ClienteEdit_Acompanhamento ( Guid clientePndId )
        {
            ClientePndId = clientePndId;
        }

        bool _IsVisible;
        public bool IsVisible
        {
            get
            {
                return _IsVisible;
            }
            internal set
            {
                SetProperty(ref _IsVisible, value, "IsVisible");
            }
        }

        Guid _ClientePndId;
        public Guid ClientePndId {
            get
            {
                return _ClientePndId;
            }
            internal set
            {
                SetProperty(ref _ClientePndId, value, "ClientePndId");
                // Marks the list as stale so it is loaded again for the new id.
                Property.Invalidate("LCLIENTEAPROVS");
            }
        }

        public List<CLIPND_APROV> LCLIENTEAPROVS
        {
            get
            {
                return Property.Get(async () =>
                {
                    List<CLIPND_APROV> list = null;
                    try
                    {
                        var db = Database.GetAsyncConnection();

                        if ( ClientePndId != Guid.Empty )
                        {
                            var clinte = await db.FindAsync<CLIENTE_PND>(ClientePndId);
                            // IsVisible is only assigned when the attribute is 0. It becomes true
                            // if either email setting is enabled; otherwise it keeps its previous
                            // value.
                            if ( clinte.__ATTRIB__ == 0 )
                            {
                                IsVisible = TerminalParams.Instance.getBoolean(Constants.CONFIG_EMAIL_VENDA_HABILITA, false) || TerminalParams.Instance.getBoolean(Constants.CONFIG_EMAIL_PARA_ENVIO_HABILITA, false);
                            }
                        }

                        // Rows are filtered by the pending customer's id, which can also be
                        // Guid.Empty here, and are sorted by ORDEM.
                        list = await db.Table<CLIPND_APROV>().Where( i => i.ID_CLIENTEPND == ClientePndId ).OrderBy( x => x.ORDEM ).ToListAsync();
                        foreach (var dt in list)
                        {
                            // Dates on or before 1 Jan 2000 show as empty text. For example,
                            // DateTime.MinValue gives "".
                            dt.DATAFORTMAT = dt.DATA <= new DateTime(2000, 1, 1) ? "": dt.DATA.ToString(AppResources.formatoDataString);
                        }

                        db = null;
                    }
                    catch (Exception e)
                    {
                        // On any failure the error is logged and the list stays null.
                        Log.AppendError(e, "shared", "ClienteEdit_Acompanhamento");
                    }
                    return list;
                });
            }
        }

        /// <summary>
        /// Always allows leaving without a confirmation prompt.
        /// </summary>
        internal bool canGoBackWithoutQuestion()
        {
            return true;
        }
    }
}
