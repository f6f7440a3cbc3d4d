/*
 * Collects a client, a visit date and a scheduling reason for a VISITA, checks them, and inserts
 * the visit into the local database. The client comes from a client-list page pushed modally and
 * awaited. The date comes from a date prompt. Callers await Result(), which completes with a
 * VisitaViewModel after a successful OK, or with null on cancel or back. Both toolbar handlers run
 * only when AcquireTapLock succeeds, and each failed check releases the lock so the user can try
 * again.
 */
using Acr.UserDialogs;
using commerce.DB;
using commerce.Models.Rotas;
using commerce.Pages.Clientes;
using commerce.Resources;


using commerce.Util;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace commerce.ViewModels.Rotas
{
    public class RotasSolicitaCliente : Base
    {
        private CLIENTE _CLIENTE;
        private DateTime _DATAVISITA = DateTime.Now;
        private VISITA _VISITA;
        private Command _ClienteCommand, _DataCommand;

        /// <summary>
        /// Completed exactly once per page: SetResult throws InvalidOperationException if the task
        /// has already completed.
        /// </summary>
        private readonly TaskCompletionSource<VisitaViewModel>
            tcsResult = new TaskCompletionSource<VisitaViewModel>();

        public VISITA VISITA
        {
            get { return _VISITA; }
            set { SetProperty(ref _VISITA, value); }
        }

        public CLIENTE CLIENTE
        {
            get { return _CLIENTE; }
            set { SetProperty(ref _CLIENTE, value); }
        }

        public DateTime DATAVISITA
        {
            get { return _DATAVISITA; }
            set { SetProperty(ref _DATAVISITA, value); }
        }

        public Command ClienteCommand
        {
            get => _ClienteCommand;
            set => _ClienteCommand = value;
        }

        public Command DataCommand
        {
            get => _DataCommand;
            set => _DataCommand = value;
        }


        public Task<VisitaViewModel> Result()
        {
            return tcsResult.Task;
        }

        public RotasSolicitaCliente(VISITA v)
        {
            // A null result means no client was chosen, so the previously selected client and
            // VISITA.ID_CLIENTE are kept.
            ClienteCommand = new Command(async () =>
            {
                var cliente = new ClientesPage(0);
                await Application.Current.MainPage.Navigation
                    .PushModalAsync(new NavigationPage(cliente));

                var result = (CLIENTE)await cliente.Result();
                if (result != null)
                {
                    CLIENTE = result;
                    VISITA.ID_CLIENTE = CLIENTE.CLIENTE_ID;
                }
            });

            DataCommand = new Command(async () =>
            {
                // A cancelled prompt leaves DATAVISITA unchanged, which defaults to the moment the
                // view model was built.
                var answer = await UserDialogs.Instance.DatePromptAsync(AppResources.SelecioneDataPrevisibilidade);
                if (answer.Ok)
                {
                    DATAVISITA = answer.Value;
                }
            });

            // Assigned after the commands are built, but the commands only run later, after
            // construction has finished.
            VISITA = v;
        }

        internal override bool? OnBackButtonPressed(object sender, EventArgs e)
        {
            // Back is handled the same way as Cancel.
            Toolbar_CancelCommand(null);
            return true;
        }

        protected override async void Toolbar_OkCommand(object args)
        {
            if (AcquireTapLock())
            {
                if (CLIENTE == null)
                {
                    await RootPage().DisplayAlert(
                        AppResources.msgAlertTitle,
                        AppResources.msgSelecioneUmCliente, AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }


                if (string.IsNullOrWhiteSpace(VISITA.MOTIVO_AGENDAMENTO))
                {
                    await RootPage().DisplayAlert(
                        AppResources.msgAlertTitle,
                        AppResources.msgInformeUmMotivo,
                        AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }


                // Only the date parts are compared. A date of today with an earlier time is
                // accepted, while yesterday is rejected. The full DateTime, including its time, is
                // stored in DATA.
                if (DATAVISITA.Date >= DateTime.Today)
                    VISITA.DATA = DATAVISITA;
                else
                {
                    await RootPage().DisplayAlert(
                                            AppResources.msgAlertTitle,
                             "Data da visita não pode ser inferior a data atual.",
                                            AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }
                // Set again here because the client may have been assigned without going through
                // ClienteCommand.
                VISITA.ID_CLIENTE = CLIENTE.CLIENTE_ID;
                VISITA.DT_SOLICITACAO = System.DateTime.Now;
                // The key must exist before Insert so that it can be returned in the view model
                // below.
                VISITA.GeneratePrimaryKey();
                var db = Database.GetConnection(false);
                // The insert and commit happen under the connection lock, so no other user of the
                // connection can interleave with them.
                using (db.Lock())
                {
                    db.Insert(VISITA);
                    db.Commit();
                }

                VisitaViewModel vvm = new VisitaViewModel();
                vvm.ID_CLIENTE = CLIENTE;
                // Carries the key generated before the insert.
                vvm.ID_VISITA = VISITA.VISITA_ID;
                vvm.STATUS = VISITA.ESTADO;
                vvm.ORDEM = VISITA.ORDEM;

                // The modal is closed before the result is set, so the awaiting caller resumes
                // with the page already gone.
                await GetNavigation().PopModalAsync();

                tcsResult.SetResult(vvm);
                vvm = null;
            }
        }
        protected override async void Toolbar_CancelCommand(object args)
        {
            if (AcquireTapLock())
            {
                await GetNavigation().PopModalAsync();
                // A null result tells the caller that no visit was created.
                tcsResult.SetResult(null);
            }
        }
    }
}
