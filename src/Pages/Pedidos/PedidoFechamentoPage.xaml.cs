/*
 * Lets the order-closing view model read the drawn signature by handing it signatureView's
 * image-stream export whenever it becomes the binding context.
 */
using Xamarin.Forms.Xaml;
using SignaturePad.Forms;
using commerce.Controls;
using commerce.ViewModels.Pedidos;

namespace commerce.Pages.Pedidos
{
  /// <summary>
  /// Fechamento do pedido
  /// </summary>
  public partial class PedidoFechamentoPage : BasePage
  {
    public PedidoFechamentoPage()
    {
      InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      // Runs on every context change, so a replacement view model also gets the delegate; other
      // context types get none.
      if (BindingContext is PedidoFechamento f)
        f.ObterImagemAssinaturaAsync = signatureView.GetImageStreamAsync;
    }
  }
}
