/*
 * A modal action picker for a route visit that hands the chosen action back to its caller as an
 * awaitable result. The caller fills the card fields, calls LoadCommands to set which order
 * buttons show, then awaits Result, which pushes the modal page and waits on a
 * TaskCompletionSource. Every command, the toolbar cancel and the back button end in
 * EndActionTask, which pops the modal and completes that source. The source is created once per
 * instance and is never reset, so each instance yields a single choice.
 */
using aka;
using commerce.DB;
using commerce.Models.Rotas;
using commerce.Resources;
using commerce.Services;
using commerce.Util;
using commerce.Terminal;
using System;
using System.Threading.Tasks;
using commerce.Infrastructure.Mvvm;
using commerce.ViewModels;
using Xamarin.Forms;
using commerce.Common;

namespace commerce.ViewModels.Rotas
{
    public class RotasSelectAction : Base
    {
        #region PRIVATE AND PUBLIC PROPERTIES

        public int VisitasRestantes { get; set; }
        public bool PEDIDOIsVisible { get; set; }
        public bool PEDIDONEGIsVisible { get; set; }
        public bool VISITAABRIRIsVisible { get; set; }
        public bool VISITAFECHARIsVisible { get; set; }
        public bool NOVAIsVisible { get; set; }
        /// <summary>
        /// Read from the terminal parameters on every get, with false as the default when the
        /// parameter is missing.
        /// </summary>
        public bool EDITARIsVisible { get { return TerminalParams.Instance.getBoolean(bje.SI(), false); } }
        public Command DetalhesClienteCommand { get; set; }
        public Command PedidosCommand { get; set; }
        public Command PedidoNegadoCommand { get; set; }
        public Command VisitaAbrirCommand { get; set; }
        public Command VisitaFecharCommand { get; set; }
        public string ZONA_DESCRICAO { get; set; }
        public string CODIGO { get; set; }
        public string NOME { get; set; }
        public string RSOCIAL { get; set; }
        public string CNPJ_FORMATADO { get; set; }
        public string ENDERECO { get; set; }
        public string BAIRRO { get; set; }
        public string CIDADE { get; set; }
        public CLIENTE CLIENTE { get; set; }

        private bool cancellable;
        private bool _acaoEnding;

        /// <summary>
        /// Completed exactly once by EndActionTask and awaited by Result.
        /// </summary>
        private TaskCompletionSource<AcaoSelecionada> _acaoTask = new TaskCompletionSource<AcaoSelecionada>();
        /// <summary>
        /// Nenhuma is the result for cancel or back, and Detalhes is the result for the client
        /// details command.
        /// </summary>
        public enum AcaoSelecionada
        {
            Nenhuma,
            Pedido,
            Pedidoneg,
            VisitaAbrir,
            VisitaFechar,
            Detalhes
        }

        #endregion

        #region CONSTRUTORES

        public RotasSelectAction() : base()
        {
            DetalhesClienteCommand = new Command(DetalhesCliente);
            PedidosCommand = new Command(async () => await Pedidos());
            PedidoNegadoCommand = new Command(async () => await PedidosNeg());
            VisitaAbrirCommand = new Command(async () => await VisitaAbrir());
            VisitaFecharCommand = new Command(async () => await VisitaFechar());
        }

        #endregion

        #region COMUM

        internal async void LoadCommands(VisitaViewModel Visita)
        {
            CLIENTE = Visita.ID_CLIENTE;
            
            // The scalar query runs with today's date, and its count is taken from the terminal's
            // configured limit. For example, a limit of 10 and a count of 7 leave 3.
            var te = await Database.GetAsyncConnection(false).ExecuteScalarAsync<int>(bje.ajj(), DateTime.Today);
            VisitasRestantes = TerminalParams.Instance.getInt(bje.fb()) - te;

            // Order buttons are enabled for the first status only while visits remain, but for the
            // second status regardless of the remaining count.
            if ((Visita.STATUS == bje.fc() && VisitasRestantes > 0) || Visita.STATUS == bje.Jn()) 
            {
                if (PEDIDOIsVisible == false) { PEDIDOIsVisible = true; }
                // The refused-order button also needs a terminal flag and a positive remaining
                // count. With the second status and 0 remaining, only the order button shows.
                if (PEDIDONEGIsVisible == false) { PEDIDONEGIsVisible = TerminalParams.Instance.getBoolean(bje.ajK(), false) && VisitasRestantes > 0; }
            }
            else 
            {
                if (PEDIDOIsVisible == true) { PEDIDOIsVisible = false; }
                if (PEDIDONEGIsVisible == true) { PEDIDONEGIsVisible = false; }
            }

            // Notifies bindings for seven properties whose names come from bje, after all the
            // values above are set.
            RaisePropertyChanged(bje.Sv());
            RaisePropertyChanged(bje.Sw());
            RaisePropertyChanged(bje.SY());
            RaisePropertyChanged(bje.Sz());
            RaisePropertyChanged(bje.ajk());
            RaisePropertyChanged(bje.ajL());
            RaisePropertyChanged(bje.Yu());
        }

        void DetalhesCliente()
        {
            if (AcquireTapLock())
            {
                EndActionTask(AcaoSelecionada.Detalhes);
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Always returns true, so each action command ends the selection whenever it gets the tap
        /// lock.
        /// </summary>
        async Task<bool> PrepararAcao()
        { 
            return true;
        }

        async Task Pedidos()
        {
            if (AcquireTapLock())
            {
                if (await PrepararAcao())
                {
                    EndActionTask(AcaoSelecionada.Pedido);
                }
                ReleaseTapLock();
            }
        }

        async Task PedidosNeg()
        {
            if (AcquireTapLock())
            {
                if (await PrepararAcao())
                {
                    EndActionTask(AcaoSelecionada.Pedidoneg);
                }
                ReleaseTapLock();
            }
        }

        async Task VisitaAbrir()
        {
            if (AcquireTapLock())
            {
                if (await PrepararAcao())
                {
                    EndActionTask(AcaoSelecionada.VisitaAbrir);
                }
                ReleaseTapLock();
            }
        }

        async Task VisitaFechar()
        {
            if (AcquireTapLock())
            {
                if (await PrepararAcao())
                {
                    EndActionTask(AcaoSelecionada.VisitaFechar);
                }
                ReleaseTapLock();
            }
        }

        protected override void Toolbar_CancelCommand(object args)
        {
            // Cancelling only counts once Result has made the picker cancellable.
            if (AcquireTapLock() && cancellable)
            {
                EndActionTask(AcaoSelecionada.Nenhuma);
            }
        }

        internal override bool? OnBackButtonPressed(object sender, EventArgs e)
        {
            if (AcquireTapLock() && cancellable)
            {
                EndActionTask(AcaoSelecionada.Nenhuma);
                return true; //Means handled
            }

            // When the lock is not taken or the picker is not cancellable, the base class decides
            // how to handle the back press.
            return base.OnBackButtonPressed(sender, e);
        }

        async void EndActionTask(AcaoSelecionada result)
        {
            // _acaoEnding is set before the await so a second call arriving while the page is
            // popping is ignored. The status check stops a repeat SetResult after completion.
            if (!_acaoEnding && _acaoTask.Task.Status != TaskStatus.RanToCompletion)
            {
                _acaoEnding = true;
                await GetNavigation().PopModalAsync();
                // The result is set after the pop, so the awaiting caller resumes with the modal
                // already closed.
                _acaoTask.SetResult(result);
            }
        }

        public async Task<AcaoSelecionada> Result()
        {
            // Set before the push so that back and cancel can end the picker with Nenhuma.
            cancellable = true;
            ShowToolbarCancelCommand = true;
            await GetNavigation().PushModalAsync(PageName.RotaSeleciontaPage, this, true);
            if (VisitasRestantes <= 0)
            {
                // The warning appears over the pushed page, but the picker still waits for a
                // choice.
                await GetCurrentPage().DisplayAlert(bje.aIh(), bje.ajl(), AppResources.Ok);
            }
            return await _acaoTask.Task;
        }
        #endregion
    }
}
