/*
 * A StackLayout whose child views come from its paired XAML markup.
 */
using Xamarin.Forms;
using commerce.Controls.Xaml;
using Xamarin.Forms.Xaml;
using commerce.Controls;
using System.Runtime.CompilerServices;

namespace commerce.Pages.Pedidos
{
    public partial class PedidoListaPrecos_CamposVenda : StackLayout
    {
        public PedidoListaPrecos_CamposVenda()
        {
            // Builds the markup's views; without this call the layout stays empty.
            InitializeComponent();                  
        }
    }
}
