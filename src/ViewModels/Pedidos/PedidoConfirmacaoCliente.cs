/*
 * Asks the user to confirm an order's customer and returns true or false through an awaitable
 * task. When a terminal boolean setting is on, the CNPJ entry is shown in place of the label. In
 * that case OK succeeds only if the typed CNPJConfirm matches the customer's CNPJ. Otherwise an
 * alert appears and the tap lock is released so the user can retry. OK, cancel and back all end in
 * Finish, which pops the modal and completes the result.
 */
using commerce.DB;
using commerce.Resources;
using System;
using System.Threading.Tasks;
using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using commerce.Util;
using commerce.Terminal;

namespace commerce.ViewModels.Pedidos
{
    public class PedidoConfirmacaoCliente : Base
    {
        public CLIENTE Cliente { get; set; }
        public bool CNPJLabelIsVisible
        {
            get
            {
                return !TerminalParams.Instance.getBoolean(aka.bje.jJ(), false);
            }
        }
        public bool CNPJEntryIsVisible
        {
            get
            {
                return TerminalParams.Instance.getBoolean(aka.bje.jJ(), false);
            }
        }
        public string CNPJConfirm { get; set; }
    
        private TaskCompletionSource<bool> result = new TaskCompletionSource<bool>();
    
        internal PedidoConfirmacaoCliente(CLIENTE clienteInfo)
        {
            Cliente = clienteInfo;
        }
    
        protected async override void Toolbar_OkCommand(object args)
        {
            if (!AcquireTapLock())
                return;
            if (TerminalParams.Instance.getBoolean(aka.bje.jJ(), false))
            {
                // An empty entry is rejected even when the customer's CNPJ is also empty.
                if (!String.IsNullOrEmpty(CNPJConfirm) && CNPJConfirm == Cliente.CNPJ)
                    Finish(true);
                else
                {
                    await B().DisplayAlert(AppResources.Atencao, AppResources.cnpjDif, AppResources.Ok);
                    ReleaseTapLock();
                }
            }
            else
                Finish(true);
            
            
        }
    
        protected override void Toolbar_CancelCommand(object args)
        {
            if (!AcquireTapLock())
                return;
            Finish(false);
        }
    
        internal override bool? OnBackButtonPressed(object d, EventArgs e)
        {
            if (!AcquireTapLock())
                return true;
            Finish(false);
            return true;
        }
    
        private async void Finish(bool ret)
        {
            // Because of this check, a second call does nothing, so the result is set only once
            // even if two paths reach here.
            if (result.Task.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
            {
                await a().PopModalAsync();
                result.SetResult(ret);
            }
        }
    
        public Task<bool> Result()
        {
            return result.Task;
        }
    }
}
