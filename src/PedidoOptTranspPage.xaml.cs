/*
 * Modal page that lets the user pick transport and freight options for the current order and
 * reports whether they confirmed. The constructor reads two preference flags and binds the pickers
 * to a clone of the session options. It then removes each section whose flag is off. OK checks
 * that each enabled picker holds the expected type, stores the clone in the session, completes the
 * task with true and closes the page. Cancel completes it with false. Callers await Result().
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Models.Pedidos;
using commerce.Controls;
using commerce.Resources;
using A;
using AppPreferences = commerce.Terminal.TerminalParams;

namespace commerce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidoOptTranspPage : ContentPage
    {
        /// <summary>
        /// Set only in the constructor; each flag both keeps its section on screen and makes a
        /// choice there required by OK.
        /// </summary>
        protected bool mbOptEntrega_Frete;
        protected bool mbOptEntrega_Transp;

        PedidoOpcoesDeTransporte pedido = new PedidoOpcoesDeTransporte();
		/// <summary>
		/// Completed at most once; a later TrySetResult returns false, which stops a second
		/// PopModalAsync on repeated taps.
		/// </summary>
		TaskCompletionSource<bool> escolhido = new TaskCompletionSource<bool>();
        AppPreferences Preferences = AppPreferences.Instance;

        public PedidoOptTranspPage ()
		{
			InitializeComponent ();

            // Opções de entrega
            if (!S.Instance.Orcamento)
            {
                // The pair of preference keys read depends on S.Instance.Orcamento; a missing key
                // yields false, which hides that section.
                mbOptEntrega_Frete = Preferences.getBoolean(aka.bje.W(), false);
                mbOptEntrega_Transp = Preferences.getBoolean(aka.bje.w(), false);
            }
            else
            {
                mbOptEntrega_Frete = Preferences.getBoolean(aka.bje.X(), false);
                mbOptEntrega_Transp = Preferences.getBoolean(aka.bje.x(), false);
            }

            // The pickers are bound to a copy of the session object, so Cancel leaves it
            // untouched; OK writes the copy back.
            pedido = S.Instance.OpcoesDeTransporte.Clone();
            rootOptionsView.BindingContext = pedido;

            if (!mbOptEntrega_Transp)
            {
                rootOptionsSec1.Remove(PickerCellTransp);
                rootOptionsSec1.Remove(TextCellTransp);
                rootOptionsView.Root.Remove(rootOptionsSec1);
            }

            if (!mbOptEntrega_Frete)
            {
                rootOptionsSec2.Remove(PickerCellFrete);
                rootOptionsSec2.Remove(TextCellFrete);
                rootOptionsSec2.Remove(TextCellFrete2);
                rootOptionsView.Root.Remove(rootOptionsSec2);
            }
            
        }

        public void OK_OnClick(object sender, EventArgs e)
        {
            // A null or unset SelectedValue fails the type test; the alert is not awaited and the
            // page stays open.
            if (mbOptEntrega_Frete && !(PickerCellFrete.SelectedValue is DB.FRETE))
            {
                DisplayAlert(AppResources.Atencao, AppResources.PedVcDeveEScolherFrete, AppResources.Ok);
                return;
            }

            if (mbOptEntrega_Transp && !(PickerCellTransp.SelectedValue is DB.TRANSP))
            {
                DisplayAlert(AppResources.Atencao, AppResources.PedVcDeveEscolherTransp, AppResources.Ok);
                return;
            }
                
            // Reached only after every enabled picker passed, so awaiting callers see the stored
            // options.
            S.Instance.OpcoesDeTransporte = pedido;
            if (!escolhido.TrySetResult(true))
                return;

            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Resolves to true on OK and false on Cancel.
        /// </summary>
        public Task<bool> Result()
        {
            return escolhido.Task;

        }

        public void CANCELAR_OnClick(object sender,
                EventArgs e)
        {
            // If OK already completed the task, this returns without popping again.
            if (!escolhido.TrySetResult(false))
                return;

            Navigation.PopModalAsync();
        }
    }
}
