/*
 * View model for a list of pending client records (CLIENTE_PND), read from the local database
 * sorted by SITUACAO and then NOME. Taps, the delete menu, the new-client button and the legend
 * button are bound to Commands. Each handler does its work only when AcquireTapLock returns true,
 * and releases the lock at the end. The edit page is opened with a ClienteEdit view model, and
 * when its Result reports true the cached property under the key from aka.bje.Zw() is invalidated.
 * A delete also invalidates that key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using commerce.Infrastructure.Mvvm;
using commerce.DB;

using Xamarin.Forms;

using Xamarin.Forms.Maps;
using commerce.Util;
using commerce.Common;

namespace commerce.ViewModels.Clientes.Pendentes
{
    public class ClienteEditList : Base
    {
        #region Constructors
        public ClienteEditList()
        {
            // If the terminal parameter is null or empty, the title falls back to the resource
            // text clientepnd.
            string title = Terminal.TerminalParams.Instance.getString(aka.bje.aFs());
            Title = !string.IsNullOrEmpty(title) ? title : Resources.AppResources.clientepnd;

            this.CLIENTESPNDItemTappedCommand = new Command(this.ExecuteCLIENTESPNDItemTappedCommand);
            this.MenuApagarCommand = new Command(this.MenuApagarCommandExecute);
            this.NovoClienteCommand = new Command(this.ExecuteNovoClienteCommand);
            this.LegendasCommand = new Command(this.LegendasCommandExecute);
        }
        #endregion
        #region Properties
        public List<CLIENTE_PND> CLIENTEPNDItemSource
        {
            get
            {
                // The loader is passed to Property.Get rather than queried directly. If the query
                // throws, the error is logged and an empty list is returned, so the binding gets
                // no rows instead of an exception.
                return Property.Get(async () =>
                {
                    try
                    {
                        return await Database.GetAsyncConnection(false).Table<CLIENTE_PND>().OrderBy(p => p.SITUACAO).ThenBy(p => p.NOME).ToListAsync();
                    }
                    catch (Exception ex)
                    {
                        Log.AppendError(ex);
                        return new List<CLIENTE_PND>();
                    }
                });
            }
        }

        public Command CLIENTESPNDItemTappedCommand { get; set; }
        /// <summary>
        /// Rows marked New open modally, and the result is awaited so the key is invalidated only
        /// on a true Result. Any other row is pushed onto the stack and no result is awaited.
        /// </summary>
        async void ExecuteCLIENTESPNDItemTappedCommand(object obj)
        {
            if (AcquireTapLock())
            {
                // The tapped item is expected to be ItemTappedEventArgs carrying a CLIENTE_PND.
                var tappedItem = (obj as ItemTappedEventArgs).Item as CLIENTE_PND;

                var vm = new ClienteEdit(tappedItem.CLIENTEPND_ID, true);

                if (tappedItem.__ATTRIB__ == SQLiteObject.enuAttrib.New)
                {
                    await this.Navigation.PushModalAsync(PageName.Pendentes_ClienteEditPage, vm);

                    if (await vm.Result())
                        Property.Invalidate(aka.bje.Zw());
                } else
                {
                    await this.Navigation.PushAsync(PageName.Pendentes_ClienteEditPage, vm);
                }

                ReleaseTapLock();
            }
        }

        public Command MenuApagarCommand { get; set; }
        async void MenuApagarCommandExecute(object obj)
        {
            if(AcquireTapLock())
            {
                // When the user answers no, nothing is deleted, but the tap lock is still released
                // below.
                if (await DisplayAlert(Resources.AppResources.msgAlertTitle, "Tem a certeza de que se pretende eliminar este registo?", Resources.AppResources.sim, Resources.AppResources.nao))
                {
                    // The bound parameter is expected to be the CLIENTE_PND row itself.
                    CLIENTE_PND o = obj as CLIENTE_PND; var db = Database.GetAsyncConnection(false);
                    // Children go first: the photos and brands keyed by this id, then the
                    // CLIENTE_PND row itself, so no linked row outlives its parent.
                    await db.ExecuteNonQueryAsync($"DELETE FROM {nameof(CLIENTE_PND_FOTO)} WHERE ID_CLIENTEPND = ?", o.CLIENTEPND_ID);
                    await db.ExecuteNonQueryAsync($"DELETE FROM {nameof(CLIENTE_PND_MARCA)} WHERE ID_CLIENTEPND = ?", o.CLIENTEPND_ID);
                    await db.ExecuteNonQueryAsync($"DELETE FROM {nameof(CLIENTE_PND)} WHERE CLIENTEPND_ID = ?", o.CLIENTEPND_ID);
                    Property.Invalidate(aka.bje.Zw());
                }
                ReleaseTapLock();
            }
        }
        public Command NovoClienteCommand { get; set; }
        async void ExecuteNovoClienteCommand(object obj)
        {
            if (AcquireTapLock())
            {
                // Guid.Empty is passed as the id when a new client is created, instead of an
                // existing CLIENTEPND_ID.
                var vm = new ClienteEdit(Guid.Empty, true);

                await this.Navigation.PushModalAsync(PageName.Pendentes_ClienteEditPage, vm);

                if (await vm.Result())
                    Property.Invalidate(aka.bje.Zw());

                ReleaseTapLock();
            }
        }

        public Command LegendasCommand { get; set; }
        async void LegendasCommandExecute(object obj)
        {
            if (AcquireTapLock())
            {
                // The legend page is pushed through the App instance, with its view model built
                // from Legendas().
                await ((App)Application.Current).PushAsync(new Pages.Sistema.Legendas
                {
                    BindingContext = new ViewModels.Sistema.LegendaVM(Legendas(), false, true, true)
                });
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Appends one image-and-title pair to the given list.
        /// </summary>
        void Legend(ref List<ViewModels.Sistema.LegendaVM.Legenda> legendas, ImageSource imagem, string titulo)
        {
            legendas.Add(new ViewModels.Sistema.LegendaVM.Legenda { IMAGEM = imagem, TITULO = titulo });
        }

        List<ViewModels.Sistema.LegendaVM.Legenda> Legendas()
        {
            // Four entries are built in a fixed order, each pairing an image file with a title
            // taken from aka.bje.
            var legendas = new List<ViewModels.Sistema.LegendaVM.Legenda>();
            Legend(ref legendas, ImageSource.FromFile(aka.bje.abi()), aka.bje.aFT());
            Legend(ref legendas, ImageSource.FromFile(aka.bje.abJ()), aka.bje.aFt());
            Legend(ref legendas, ImageSource.FromFile(aka.bje.abj()), aka.bje.aFU());
            Legend(ref legendas, ImageSource.FromFile(aka.bje.abK()), aka.bje.aFu());

            return legendas;
        }
        #endregion
    }
}
