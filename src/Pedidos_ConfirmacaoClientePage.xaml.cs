/*
 * Shows a client's details as tabs chosen by terminal settings, then hands the user's choice to a
 * waiting caller. The constructor builds the tabs. Each button handler closes the page when it is
 * the top modal and completes a shared task source: 0 for cancel, 1 for OK. A caller pushes the
 * page modally and awaits Result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using commerce.ViewModels.Clientes;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Pages.Clientes;
using commerce.DB;
using commerce.Terminal;

namespace commerce
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pedidos_ConfirmacaoClientePage : TabbedPage
    {
        /// <summary>
        /// Only the first button click sets the result. TrySetResult makes any later click do
        /// nothing, so the awaited value never changes once set.
        /// </summary>
        private TaskCompletionSource<Int32> src = new TaskCompletionSource<Int32>();
		public Pedidos_ConfirmacaoClientePage(CLIENTE Cliente)
		{
		    InitializeComponent();

            Children.Add(new Cliente_DetalhesPage());

            // Each optional tab is added only when its terminal setting is true. A missing setting
            // counts as false, so its tab is left out. Tabs appear in the order of these checks.
            if (TerminalParams.Instance.getBoolean(aka.bje.am(), false))
            {
                Children.Add(new Cliente_ContatosPage(Cliente.CLIENTE_ID));
            }

            if (TerminalParams.Instance.getBoolean(aka.bje.aN(), false))
            {
                Children.Add(new Cliente_EnderecosPage(Cliente.CLIENTE_ID));
            }

            if (TerminalParams.Instance.getBoolean(aka.bje.an(), false))
            {
                Children.Add(new Cliente_InfoBancPage(Cliente.CLIENTE_ID));
            }

            if (TerminalParams.Instance.getBoolean(aka.bje.aO(), false))
            {
                // Instead of a constructor argument, this tab gets a new view model that holds
                // only the client id.
                Children.Add(new Cliente_TitulosPage(){BindingContext = new commerce.ViewModels.Clientes.Cliente(){CLIENTE_ID = Cliente.CLIENTE_ID} });
            }

            if (TerminalParams.Instance.getBoolean(aka.bje.ao(), false))
            {
                Children.Add(new Cliente_AcompanhamentosPage());
            }

            if (TerminalParams.Instance.getBoolean(aka.bje.aP(), false))
            {
                Children.Add(new Cliente_ObsPage(Cliente.CLIENTE_ID));
            }


            if (TerminalParams.Instance.getBoolean(aka.bje.ap(), false))
            {
                Children.Add(new Cliente_MapaPage(Cliente.CLIENTE_ID));
            }
        }

        public void CANCELAR_OnClick(object sender, EventArgs e)
        {
            // The pop runs only when this page is on top, directly or inside a NavigationPage, so
            // a modal above it stays open.
            if (Navigation.ModalStack.Count > 0)
            {
                // Fecha o modal para o Pedidos_Carrinho
                if (Navigation.ModalStack.Last() == this || Navigation.ModalStack.Last() is NavigationPage && (Navigation.ModalStack.Last() as NavigationPage).CurrentPage == this)
                {
                    // The pop is not awaited, so the result below is set before the page finishes
                    // closing.
                    Navigation.PopModalAsync();
                }
            }

            src.TrySetResult(0);
        }

        public void OK_OnClick(object sender, EventArgs e)
        {
            if (Navigation.ModalStack.Count > 0)
            {
                // Fecha o modal para o Pedidos_Carrinho
                if (Navigation.ModalStack.Last() == this || Navigation.ModalStack.Last() is NavigationPage && (Navigation.ModalStack.Last() as NavigationPage).CurrentPage == this)
                {
                    Navigation.PopModalAsync();
                }
            }

            src.TrySetResult(1);
        }

        /// <summary>
        /// Completes only after one of the two button handlers has run.
        /// </summary>
        public Task<Int32> Result()
        {
            return src.Task;
        }
    }
}
