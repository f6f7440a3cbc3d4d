/*
 * Shows a modal page that asks for an email address and hands the typed value back to the caller
 * as a Task<string>. The nested view model owns a TaskCompletionSource. OK completes it with the
 * email after popping the modal, while Cancel or the back button completes it with null. Callers
 * push the page, then await Result(), which resolves once either path runs.
 */
using commerce.Controls;
using commerce.Pages;
using commerce.Resources;
using commerce.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitarEmailPage : BasePage
    {

        public DigitarEmailPage()
        {
            BindingContext = new DigitarEmailPageVM();
            InitializeComponent();
        }

        public Task<string> Result()
        {
            // Returns null rather than a task if the binding context is not a DigitarEmailPageVM.
            return (this.BindingContext as DigitarEmailPageVM)?.Result();
        }

        public class DigitarEmailPageVM : ViewModels.Base
        {
            TaskCompletionSource<string> _tcs = new TaskCompletionSource<string>();
            public string Email { get; set; }

            protected override void Toolbar_OkCommand(object args)
            {
                if (AcquireTapLock())
                {
                    // Once the task holds a result, further taps are ignored, because SetResult on
                    // an already completed source would throw.
                    if (_tcs.Task.Status == TaskStatus.RanToCompletion)
                    {
                        ReleaseTapLock();
                        return;
                    }

                    // An empty email keeps the page open with an alert, and the task stays
                    // pending.
                    if (String.IsNullOrEmpty(Email))
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert(AppResources.campoEmailVazio);
                    }
                    else
                    {
                        Application.Current.MainPage.Navigation.PopModalAsync();
                        _tcs.SetResult(Email);
                    }
                    ReleaseTapLock();
                }
            }

            protected override void Toolbar_CancelCommand(object args)
            {
                if (AcquireTapLock())
                {
                    if (_tcs.Task.Status == TaskStatus.RanToCompletion)
                    {
                        ReleaseTapLock();
                        return;
                    }
                    _tcs.SetResult(null);
                    ReleaseTapLock();
                    Application.Current.MainPage.Navigation.PopModalAsync();
                }
            }

            internal override bool? OnBackButtonPressed(object sender, EventArgs e)
            {
                // Sends the back button through Cancel so that the awaiting caller receives null.
                Toolbar_CancelCommand(null);
                return true;
            }


            public Task<string> Result()
            {
                return _tcs.Task;
            }
        }
    }
}
