/*
 * Tabbed page code-behind that builds its compiled XAML and calls OcultarAbas whenever its binding
 * context changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Controls;

namespace commerce.Pages.Clientes.Pendentes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteEditPage : BaseTabbedPage
    {
        public ClienteEditPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // Base handling, including raising BindingContextChanged, runs before OcultarAbas.
            base.OnBindingContextChanged();
            OcultarAbas();
        }

        public void OcultarAbas()
        {
        }
    }
}
