using commerce.Controls;
using Xamarin.Forms;

namespace commerce.Pages.Pedidos
{
    public partial class PedidoListaPrecos_ListagemProdutos : StackLayout
    {
        public MultiView mView { get; set; }

        public PedidoListaPrecos_ListagemProdutos()
        {
            InitializeComponent();
            // Exposes the XAML-named MultiView publicly; assign after InitializeComponent, since
            // _mView is null before it.
            mView = _mView;
        }
    }
}
