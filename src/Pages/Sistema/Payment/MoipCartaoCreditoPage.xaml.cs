/*
 * Shows a modal form bound to a credit card model and gives the entered card to whoever awaits
 * Result(). On cancel or back it gives null instead. If no card is passed in, the constructor
 * builds an empty one whose holder's tax document is typed CPF. The OK button, the cancel button
 * and the back key all go through SetResult, which pops the modal and then completes the shared
 * task source.
 */
using System.Threading.Tasks;
using commerce.Controls;
using commerce.Models.Sistema.Pagamentos.Moip.V2.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Sistema.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoipCartaoCreditoPage : BasePage
    {
        protected CartaoCredito cartao;
        /// <summary>
        /// Completed only inside SetResult. Its task is what Result() hands out.
        /// </summary>
        private readonly TaskCompletionSource<CartaoCredito> tcs = new TaskCompletionSource<CartaoCredito>();
        /// <summary>
        /// Set by the first SetResult call and never reset, so later taps cannot pop a second page.
        /// </summary>
        private bool closing;
        
        public MoipCartaoCreditoPage(CartaoCredito cartaoCredito = null)
        {
            cartao = cartaoCredito ?? new CartaoCredito()
            {
                Holder = new Portador()
                {
                    TaxDocument = new Documento()
                    {
                        Type = DocumentType.CPF
                    }
                }
            };

            BindingContext = cartao;
            InitializeComponent();
        }

        /// <summary>
        /// Pops the modal before completing the task, so awaiting callers resume only after the
        /// page is gone; a second tap is ignored.
        /// </summary>
        private async void SetResult(CartaoCredito cartaoCredito)
        {
            if (closing) return;
            closing = true;
            await Navigation.PopModalAsync();
            tcs.TrySetResult(cartaoCredito);
        }

        public Task<CartaoCredito> Result()
        {
            return tcs.Task;
        }

        protected override bool OnBackButtonPressed()
        {
            SetResult(null);
            // Returning true stops the platform from popping the page itself, so SetResult does
            // the only pop.
            return true;
        }

        private void Ok_OnClicked(object sender, System.EventArgs e)
        {
            SetResult(cartao);
        }

        private void Cancelar_OnClicked(object sender, System.EventArgs e)
        {
            SetResult(null);
        }
    }
}
