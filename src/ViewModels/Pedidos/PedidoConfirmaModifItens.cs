/*
 * Shows a confirmation modal for a list of four-string rows and reports the user's choice through
 * an awaitable task. The caller creates it, optionally hiding the cancel action, shows it, then
 * awaits Result(). OK completes the task with true, and cancel or the back button complete it with
 * false. Each handler first takes the tap lock, so a second tap is ignored. The OK and cancel
 * handlers pop the modal before setting the result, so the awaiting caller resumes only after the
 * page is gone.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using commerce.DB;
using Newtonsoft.Json;
using commerce.Infrastructure;
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using commerce.Util;
using commerce.Resources;
using Acr.UserDialogs;
using commerce.Infrastructure.SQLite;
using Plugin.Connectivity;
using commerce.Services;

namespace commerce.ViewModels.Pedidos
{
    public class PedidoConfirmaModifItens : Base
    {
        private List<commerce.Infrastructure.Tuple<string, string, string, string>> value;
        public List<commerce.Infrastructure.Tuple<string, string, string, string>> ItemsSource
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }
        private bool value2 = true;
        /// <summary>
        /// Read-only outside the class; it is set only from the constructor argument.
        /// </summary>
        public bool CancelIsVisible
        {
            get
            {
                return value2;
            }
            private set
            {
                value2 = value;
            }
        }
        /// <summary>
        /// Completed at most once by the toolbar handlers, because their status checks turn a
        /// repeated completion into a no-op.
        /// </summary>
        private TaskCompletionSource<bool> result = new TaskCompletionSource<bool>();
        internal PedidoConfirmaModifItens(bool cancelIsVisible = true)
        {
            CancelIsVisible = cancelIsVisible;
            Title = AppResources.confirmacao;
        }
    
        protected async override void Toolbar_OkCommand(object args)
        {
            if (!AcquireTapLock())
                return;
            if(result.Task.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
            {
                await a().PopModalAsync();
                result.SetResult(true);
            }
        }
    
        protected async override void Toolbar_CancelCommand(object args)
        {
            if (!AcquireTapLock())
                return;
            if(result.Task.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
            {
                await a().PopModalAsync();
                result.SetResult(false);
            }
        }
    
        internal override bool? OnBackButtonPressed(object d, EventArgs e)
        {
            if (AcquireTapLock())
                result.SetResult(false);
            return base.OnBackButtonPressed(d, e);
        }
    
        public Task<bool> Result()
        {
            return result.Task;
        }
    }
}
