/*
 * View model for viewing, creating or editing a pending customer. It is built from four section
 * view models (Capa, Marcas, Acompanhamentos, Fotos), all created with the same id. Saving
 * validates Capa, then Marcas and Fotos only when they are visible, and only then persists Capa,
 * Marcas and Fotos in that order. The OK and Cancel toolbar actions do nothing until a caller
 * awaits Result(). Back() pops the modal page and completes the awaited task once, with true after
 * a save or false after a confirmed cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using commerce.Pages.Clientes;
using commerce.Resources;
using Xamarin.Forms;
using commerce.Terminal;

namespace commerce.ViewModels.Clientes.Pendentes
{
    public class ClienteEdit : Base
    {
        public  ClienteEdit_Capa Capa { get; private set; }
        public  ClienteEdit_Marcas Marcas { get;private set; }
        public  ClienteEdit_Acompanhamento Acompanhamentos { get; private set; }
        public  ClienteEdit_Foto Fotos { get; private set; }
        public bool FotosIsVisible { get; internal set; } = false;

        /// <summary>
        /// Completed only by Back(), which is the only place it is resolved. Result() awaits it, so
        /// a caller gets true after a successful save and false after a confirmed cancel.
        /// </summary>
        private TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();
        private bool _IsToolbarEdit;


        public ClienteEdit(Guid id,bool CliPendente = true)
        {
            // Only an existing pending customer gets the details title. An empty id, or a
            // non-pending customer, gets the new-customer title.
            if(CliPendente && id!= Guid.Empty)
                Title = AppResources.ClienteDetalhes;
            else
                Title = AppResources.ClienteNovo;

            Capa = new ClienteEdit_Capa(id, CliPendente);
            Marcas = new ClienteEdit_Marcas(id);
            Acompanhamentos = new ClienteEdit_Acompanhamento(id);
            Fotos = new ClienteEdit_Foto(id);

            // The order action exists only on terminals whose IS_RCA flag is set, defaulting to
            // false. Elsewhere PedidoCommand stays null and the button stays hidden.
            if (TerminalParams.Instance.getBoolean(TerminalParams.IS_RCA, false))
            {
                PedidoCommand = new Command(PedidoCommandExecute);
                PedidoIsVisible = !Capa.CadastroNovo;
            }

        }

        public async Task<bool> Salvar()
        {
            // Capa is validated first. Any failed check returns false before anything is written.
            if (await Capa.ValidCampos() == false)
                return false;

            List<Guid> marcas = null;

            if (Marcas.IsVisible)
            {
                if(await Marcas.ValidarMarcasAsync() == false)
                    return false;

                // Keeps the IDs of the checked brands (Item3 true). They are handed to the photo
                // check; when the brand section is hidden or its list did not load, the list stays null.
                marcas = Marcas.MARCAS?.Where(x => x.Item3).Select(x => x.Item1).ToList();
            }

            if (Fotos.IsVisible)
            {
                // Receives the checked brand IDs, or null when the brand section is hidden.
                if (await Fotos.Validate(marcas) == false)
                    return false;
            }
            // All writes happen only after every validation passes. Capa is saved first, and
            // CLIENTEPND_ID is read after that save completes, to key the brand and photo writes.
            await Capa.Salvar();
            await Marcas.GravarMarcasAsync(Capa.CLIENTEPND_ID);
            await Fotos.Save(Capa.CLIENTEPND_ID);

            return true;
        }


        protected override async void Toolbar_OkCommand(object args)
        {

            // The tap lock blocks overlapping taps. On a successful save the lock is kept, because
            // Back() closes the page. It is released when saving fails or when edit mode is off.
            if (AcquireTapLock())
            {
                if (_IsToolbarEdit)
                {
                    if (await Salvar())
                    {
                        Back(true);
                        return;
                    }
                }

                ReleaseTapLock();
            }
        }

        protected override async void Toolbar_CancelCommand(object args)
        {
            if (AcquireTapLock())
            {
                // Outside edit mode, cancel only releases the lock.
                if (_IsToolbarEdit)
                {
                    // pergunta se o usuario realmente quer cancelar
                    if (await PageCliente.DisplayAlert(AppResources.msgAlertTitle, AppResources.msgAlertSairSemSalvar, AppResources.sim, AppResources.nao))
                        Back(false);
                    else
                        ReleaseTapLock();
                }
                else
                    ReleaseTapLock();
            }
        }

        /// <summary>
        /// Routes the back button through the cancel flow so unsaved edits get the same
        /// confirmation. In edit mode returning true reports the event as handled; a page opened
        /// without Result() leaves through the default back behaviour.
        /// </summary>
        internal override bool? OnBackButtonPressed(object o,EventArgs e)
        {
            Toolbar_CancelCommand(null);
            return _IsToolbarEdit ? true : base.OnBackButtonPressed(o, e);
        }


        public bool PedidoIsVisible
        {
            get { return _pedidoIsVisible; }
            set { SetProperty(ref _pedidoIsVisible, value); }
        }
        private bool _pedidoIsVisible = false;
        public Command PedidoCommand { get; set; }
        private async void PedidoCommandExecute(object obj)
        {
            if (AcquireTapLock())
            {
                if (Capa.CadastroNovo)
                {
                    await PageCliente.DisplayAlert(AppResources.msgAlertTitle, AppResources.CriarPedidoClientePendente, AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }

                // An order is allowed only when SITUACAO is 0. Any other value shows an alert and
                // stops here.
                if (Capa.SITUACAO != 0)
                {
                    await PageCliente.DisplayAlert(AppResources.msgAlertTitle, AppResources.CriarPedidoClientePendente2, AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }

                // Opens the customer list as a modal picker with its "new" button hidden. The flow
                // then waits for the user's choice.
                var clipage = new ClientesPage(ClientesPageType.Clientes);
                clipage.IsVisibleNovo = false;
                await ((App)Application.Current).PushModalAsync(new NavigationPage(clipage));

                var result = await clipage.Result();

                // When a customer was picked, the pending customer's data is stored on
                // A.S.Instance; otherwise an alert is shown. The lock is released on both paths.
                if(result is commerce.DB.CLIENTE client)
                {
                    // The Capa fields and the CLIENTE_PND row are stored whatever this lookup
                    // returns. The order page replaces the main page only when the lookup is
                    // non-null.
                    var clientePnd = await global::A.S.GetCliente(client.CLIENTE_ID);
                    global::A.S.Instance.ClienteCNPJ = Capa.CNPJ;
                    global::A.S.Instance.ClienterazaoSocial = Capa.RSOCIAL;
                    global::A.S.Instance.ClienteNome = Capa.NOME;

                    global::A.S.Instance.ClientePnd = await Util.Database.GetAsyncConnection(false).FindAsync<DB.CLIENTE_PND>(Capa.CLIENTEPND_ID);

                    if (clientePnd != null)
                        await ((App)Application.Current).trocaMainPage(new commerce.Pages.Pedidos.PedidoProdutosPage());
                }
                else
                {
                    await PageCliente.DisplayAlert(AppResources.msgAlertTitle, AppResources.CriarPedidoClientePendente3, AppResources.Ok);
                }
                ReleaseTapLock();
            }

        }


        /// <summary>
        /// Callers must await this to turn on edit mode and show the OK and Cancel buttons. It
        /// resolves true when saved and false when cancelled.
        /// </summary>
        public async Task<bool> Result()
        {
            ShowToolbarOkCommand = true;
            ShowToolbarCancelCommand = true;
            _IsToolbarEdit = true;
            return await _tcs.Task;
        }

        private async void Back(bool ret)
        {
            // Completes the task at most once. For example, a second back press after closing
            // skips both the pop and a second SetResult, which would throw.
            if (_tcs.Task.Status != TaskStatus.RanToCompletion)
            {
                await PageCliente.PopModalAsync();

                _tcs.SetResult(ret);
            }
        }
    }
}
