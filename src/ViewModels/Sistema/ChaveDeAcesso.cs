/*
 * Runs a modal screen where the user types an access key one key at a time and then confirms or
 * cancels it. Key presses build up Codigo, the toolbar Ok hands it to the model for checking, and
 * Ok or Cancel close the modal and complete the task that Result returns: true for an accepted
 * key, false for a cancel. A rejected key keeps the screen open, resets the typed code and
 * refreshes the model's message.
 */
using Acr.UserDialogs;
using System.Threading.Tasks;
using Xamarin.Forms;
using commerce.Models.Sistema;
using System.Windows.Input;
using commerce.Resources;

namespace commerce.ViewModels.Sistema
{
    public class ChaveDeAcesso : Base
    {
        /// <summary>
        /// Holds the model that checks the key and supplies the Mensagem text.
        /// </summary>
        commerce.Models.Sistema.ChaveDeAcesso _Model;

        /// <summary>
        /// Completed by Ok or Cancel; callers await it through Result to learn how the screen
        /// ended.
        /// </summary>
        TaskCompletionSource<bool> taskCompleted = new TaskCompletionSource<bool>();

        internal ChaveDeAcesso(commerce.Common.Liberacao _cmp)
        {
            Title = AppResources.ChaveDeAcesso;
            KeyPressCommand = new Command((obj) =>
            {
                if (AcquireTapLock())
                {
                    string _key = obj as string;
                    if (!string.IsNullOrEmpty(_key))
                    {
                        // Only the comparison uses the upper-cased key; the text appended below
                        // keeps the case the key arrived in.
                        string k = _key.ToUpper();
                        if (k == aka.bje.adw())
                        {
                            Codigo = aka.bje.G();
                        }
                        else if ((Codigo?.Length ?? 0) < 16)
                        {
                            // Codigo is capped at 16 characters: at 15, a key brings it to 16, and
                            // from then on further keys are ignored. A null Codigo counts as
                            // length 0.
                            Codigo += _key;
                        }
                        OnPropertyChanged(nameof(Codigo));
                    }
                    ReleaseTapLock();
                }
            });
            ShowToolbarCancelCommand = true;
            ShowToolbarOkCommand = true;
            _Model = new commerce.Models.Sistema.ChaveDeAcesso(_cmp);
        }

        public ICommand KeyPressCommand
        {
            get;
            private set;
        }

        public string Mensagem
        {
            get
            {
                return _Model.Description;
            }
        }

        public string Codigo
        {
            get;
            private set;
        }

        public Task<bool> Result()
        {
            return taskCompleted.Task;
        }

        protected async override void Toolbar_OkCommand(object args)
        {
            if (AcquireTapLock())
            {
                // Once the task has completed, a further Ok does nothing.
                if (taskCompleted.Task.Status == TaskStatus.RanToCompletion)
                {
                    return;
                }
                bool invalida;
                using (var progresso = UserDialogs.Instance.Loading(AppResources.AguardeElipsis))
                {
                    // The model checks the typed code while a loading dialog is shown; the dialog
                    // is disposed before any alert appears.
                    invalida = !await _Model.A(Codigo);
                }
                if (invalida)
                {
                    // On rejection, the model is reset with the parameterless call and the code is
                    // cleared. Both bound properties are refreshed before the alert.
                    _Model.A();
                    Codigo = aka.bje.G();
                    OnPropertyChanged(nameof(Codigo));
                    OnPropertyChanged(nameof(Mensagem));
                    RaiseOnError(null);
                    await _View().DisplayAlert(AppResources.Atencao, AppResources.ChaveDeAcessoInvalida, AppResources.Ok);
                    ReleaseTapLock();
                    return;
                }
                // The modal is closed before the task completes, so code awaiting Result resumes
                // after the screen is gone.
                await _Navigation().PopModalAsync();
                taskCompleted.SetResult(true);
                ReleaseTapLock();
            }
        }

        protected override void Toolbar_CancelCommand(object args)
        {
            if (AcquireTapLock())
            {
                if (taskCompleted.Task.Status == TaskStatus.RanToCompletion)
                {
                    return;
                }
                _Navigation().PopModalAsync();
                taskCompleted.SetResult(false);
                ReleaseTapLock();
            }
        }

        internal override bool? OnBackButtonPressed(object obj, System.EventArgs arg)
        {
            // Hardware back goes through the same path as the toolbar Cancel and returns true in
            // every case.
            Toolbar_CancelCommand(null);
            return true;
        }
    }
}
