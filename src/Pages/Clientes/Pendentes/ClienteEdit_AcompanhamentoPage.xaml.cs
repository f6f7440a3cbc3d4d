/*
 * Code-behind for a BasePage whose constructor only builds its compiled XAML layout, adding no
 * further logic.
 */
using commerce.Controls;
using Syncfusion.SfDataGrid.XForms;

namespace commerce.Pages.Clientes.Pendentes {   
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ClienteEdit_AcompanhamentoPage : BasePage {
        public ClienteEdit_AcompanhamentoPage () {
            InitializeComponent ();
        }
    }
}
