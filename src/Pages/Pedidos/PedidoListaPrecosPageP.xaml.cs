/*
 * Wires a Xamarin.Forms page to a bound price-list view model, sending the hardware back button to
 * the view model's command and collapsing grid rows by its ISVISIBLEMODOPADRAO flag whenever the
 * binding context changes.
 */
using commerce.Controls;
using commerce.ViewModels.Pedidos;
using Xamarin.Forms;

namespace commerce.Pages.Pedidos
{
    public partial class PedidoListaPrecosPageP : BasePage
    {
        public PedidoListaPrecosPageP()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            var vm = BindingContext as global::a.PedidoListaPrecosViewModel;

            if (vm != null)
            {
                vm.BackCommand.Execute(null);

                // Returning true consumes the back press, so only BackCommand decides navigation;
                // other binding contexts get the default behaviour.
                return true;
            }

            return base.OnBackButtonPressed();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewModel = BindingContext as global::a.PedidoListaPrecosViewModel;

            if (viewModel != null)
            {
                // Rows 1 and 2 drop to zero height when the flag is false; nothing here restores
                // them.
                if (!viewModel.ISVISIBLEMODOPADRAO)
                {
                    CamposGrid.RowDefinitions[1].Height = 0;
                    CamposGrid.RowDefinitions[2].Height = 0;
                }
            }
        }
    }
}
