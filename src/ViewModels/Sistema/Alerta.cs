/*
 * Backs a modal alert with a message and one OK button. When a positive countdown is given, a
 * one-second timer rewrites the button label with the seconds left. Tapping OK closes the modal
 * only after the countdown has reached zero. The timer callback and the OK handler share the
 * CountTimer value.
 */
using System;
using System.Timers;
using System.Windows.Input;
using commerce.Infrastructure.Mvvm;
using commerce.Resources;
using Xamarin.Forms;

namespace commerce.ViewModels.Sistema
{
    public class Alerta : ViewModels.Base
    {
        public string Message { get; set; }

        public string OkCommandText { get; set; }
        public string OkCommandText1 { get; set; }
        public string OkCommandText2 { get; set; }



        public ICommand ButtonOkCommand { get; private set; }

        private int CountTimer { get; set; }

        private Timer aTimer { get; set; }

        public Alerta(string Mensagem = "", string OkCommandText = "", int CountTimer = 0)
        {
            Message = Mensagem;
            // OkCommandText1 keeps the plain label, and OkCommandText2 adds a "{0}" slot for the
            // seconds left, e.g. "Ok ({0})" formats to "Ok (3)".
            this.OkCommandText = !String.IsNullOrEmpty(OkCommandText) ? OkCommandText : AppResources.Ok;
            this.OkCommandText1 = !String.IsNullOrEmpty(OkCommandText) ? OkCommandText : AppResources.Ok;
            this.OkCommandText2 = (!String.IsNullOrEmpty(OkCommandText) ? OkCommandText : AppResources.Ok) + " ({0})";

            this.CountTimer = CountTimer;

            this.ButtonOkCommand = new Command(Ok);

            // With a count of zero or below, no timer is created and OK closes the modal at once.
            if (CountTimer > 0)
            {
                aTimer = new Timer(1000);
                aTimer.Elapsed += (sender, e) =>
                {
                    // With CountTimer 3, the ticks show "Ok (2)" and then "Ok (1)", and at zero
                    // the timer stops and the plain label returns.
                    this.CountTimer -= 1;
                    if (this.CountTimer <= 0)
                    {
                        aTimer.Enabled = false;
                        this.OkCommandText = this.OkCommandText1;
                    }
                    else
                    {
                        this.OkCommandText = String.Format(this.OkCommandText2, this.CountTimer);
                    }

                    // Raised on every tick so that the bound button text refreshes.
                    this.OnPropertyChanged(nameof(this.OkCommandText));
                };

                aTimer.Enabled = true;
                // Shows the full count before the first tick arrives.
                this.OkCommandText = String.Format(this.OkCommandText2, CountTimer);
            }
        }

        private async void Ok(object obj)
        {
            if (AcquireTapLock())
            {
                // The body runs only when AcquireTapLock returns true. OK is ignored while the
                // countdown is still above zero.
                if (CountTimer <= 0) await this.Navigation.PopModalAsync();
                ReleaseTapLock();
            }
        }

        internal override bool? OnBackButtonPressed(object sender, EventArgs e)
        {
            return true;
        }
    }
}
