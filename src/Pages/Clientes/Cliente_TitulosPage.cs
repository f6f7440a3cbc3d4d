/*
 * Shows a page that a caller can await as a modal dialog. Result() switches it to modal mode, adds
 * a left back toolbar item and returns a task. The toolbar item and the hardware back button both
 * run the cancel handler, which pops the page if it is on top of the modal stack and completes
 * that task with null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Clientes
{
    public partial class Cliente_TitulosPage : Controls.BasePage
    {
        public Cliente_TitulosPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Completed only by the cancel handler, and only ever with null.
        /// </summary>
        private readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();
        private bool _mbModalPage = false;
        public Task<object> Result()
        {
            // This flag makes the hardware back button run the cancel path instead of default
            // navigation.
            _mbModalPage = true;
            var lCancelToolbarItem = new Controls.ToolbarItem()
            {
                Text = commerce.Resources.AppResources.voltar,
                Icon = "lt_back.png",
                IsLeftItem = true
            };
            lCancelToolbarItem.Clicked += CancelarCLicked;
            this.ToolbarItems.Add(lCancelToolbarItem);
            return _tcs.Task;
        }
        protected override bool OnBackButtonPressed()
        {
            if (_mbModalPage)
            {
                ReleaseTapLock();
                CancelarCLicked(null, null);
                // Returning true consumes the back press, so the base class does not also
                // navigate.
                return true;
            }
            return base.OnBackButtonPressed();
        }

        private async void CancelarCLicked(object sender, EventArgs e)
        {
            // If the lock is not acquired, the handler returns without popping the page or
            // completing the task.
            if (AcquireTapLock() == false)
                return;

            if (Navigation.ModalStack.Count > 0)
            {
                // Pops only when this page, either directly or as a NavigationPage's current page,
                // is on top of the modal stack, so no other modal is closed.
                if (Navigation.ModalStack.Last() == this || (Navigation.ModalStack.Last() is NavigationPage && ((NavigationPage)Navigation.ModalStack.Last()).CurrentPage == this))
                {
                    await Navigation.PopModalAsync();
                }
            }
            // Completes even when no modal is popped, so a caller awaiting Result() always
            // resumes; a second call (the back press releases the lock first) finds the task
            // already completed and leaves it as it is.
            _tcs.TrySetResult(null);
        }
    }
}
