/*
 * Shows a list of orders whose rows offer edit, delete and confirm actions, decided per order. The
 * row height is set once in the constructor from measured text heights. When a cell gets its
 * order, the handler first copies the modal flag from the page's view model, then removes actions
 * based on order type, status, edit permission, payment gateway and that flag. Taps and the back
 * button are passed to the view model's ItemTapped, and each appearance starts a list refresh.
 */
using commerce.Controls;
using commerce.Helpers;
using commerce.ViewModels.Pedidos;
using Nextdata.Extensions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Terminal;

namespace commerce
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PedidosPage : BasePage
	{
		private bool mbModalPage;

		public PedidosPage()
		{
			InitializeComponent();
			SetModelHeight();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			var viewModel = this.BindingContext as PedidosViewModel;
			if (viewModel != null)
			{
				if (mbModalPage != viewModel.mbModalPage)
				{
					mbModalPage = viewModel.mbModalPage;
				}
			}
		}

		private void cell_BindingContextChanged(object sender, EventArgs e)
		{
			// Refreshes mbModalPage before it is read further down, so every cell follows the
			// current view model.
			this.OnBindingContextChanged();

			var cell = (Xamarin.Forms.ViewCell)sender;

			var editarPedido = true;
			var excluirPedido = true;
			var gerarRetorno = true;

			if (cell.BindingContext is PedidoGeral pedido)
			{

				switch (pedido.TIPO_PEDIDO)
				{
					case TipoPedido.Orcamento:
						// A quote with status 20 or higher, or whose supervisor is not the
						// logged-in user, stays editable only when PODEEDITAR is above zero.
						if (pedido.ID_TPPEDIDOSTATUS.ToLong() >= 20 || pedido.ID_SUPERVISOR != TerminalParams.Instance.getLong("ID_USUARIO").ToGuid())
						{
							if (pedido.PODEEDITAR <= 0)
							{
								editarPedido = false;
								excluirPedido = false;

							}
						}

						if (pedido.PEDIDO_B2B)
						{
							excluirPedido = false;
						}
						break;

					case TipoPedido.OrcamentoB2B:
						editarPedido = false;
						excluirPedido = false;
						break;

					default:
						if (pedido.ID_TPPEDIDOSTATUS != Guid.Empty)
						{
							editarPedido = false;
							excluirPedido = false;

						}
						if (pedido.PODEEDITAR == 0)
						{
							editarPedido = false;
							excluirPedido = false;
						}
						break;
				}

				// An order with any payment gateway set loses edit and delete, whatever its type.
				if (pedido.PAGAMENTO_GATEWAY != commerce.Models.Sistema.Pagamentos.Gateway.None)
				{
					editarPedido = false;
					excluirPedido = false;
				}
			}

			// On a modal page only the confirm action can remain; on a normal page the confirm
			// action is always removed.
			if (mbModalPage)
			{
				editarPedido = false;
				excluirPedido = false;
			}
			else
			{
				gerarRetorno = false;
			}

			if (!editarPedido)
			{
				cell.ContextActions.Remove(cell.ContextActions.Where(c => (string)c.Icon == "editarPedido").FirstOrDefault());
			}

			if (!excluirPedido)
			{
				cell.ContextActions.Remove(cell.ContextActions.Where(c => (string)c.Icon == "excluirPedido.png").FirstOrDefault());
			}

			if (!gerarRetorno)
			{
				cell.ContextActions.Remove(cell.ContextActions.Where(c => (string)c.Icon == "confirmar.png").FirstOrDefault());
			}
		}

		private void List_Pedidos_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
			// The lock drops taps that arrive while one is still being handled.
			if (AcquireTapLock())
			{
				((PedidosViewModel)this.BindingContext).ItemTapped((PedidoGeral)e.Item);
				ReleaseTapLock();
			}
		}

		protected override bool OnBackButtonPressed()
		{
			((PedidosViewModel)this.BindingContext).ItemTapped(null);

			return base.OnBackButtonPressed();
		}

		private void SetModelHeight()
		{
			var _grid = new Grid();
			var _labelTest = new Label()
			{
				Text = "TEXTO_EXEMPLO",
				FontAttributes = FontAttributes.None
			};
			// The width of 4000 keeps the sample on one line, so only its line height is measured.
			var _labelTestAltura = (int)DependencyService.Get<TextMeter>().MeasureTextSize(_labelTest.Text, 4000, _labelTest.FontSize, _labelTest.FontFamily).Height;
			var _labelTestBold = new Label()
			{
				Text = "TEXTO_EXEMPLO",
				FontAttributes = FontAttributes.Bold
			};
			var _labelTestBoldAltura = (int)DependencyService.Get<TextMeter>().MeasureTextSize(_labelTestBold.Text, 4000, _labelTestBold.FontSize, _labelTestBold.FontFamily).Height;

			var _celHeight = (double)0;
			_celHeight += (_labelTestAltura);
			_celHeight += (_labelTestBoldAltura);
			_celHeight += (_labelTestAltura);
			_celHeight += 20;
			// Two regular lines plus one bold line plus 20 of padding, for example 17 + 19 + 17 +
			// 20 = 73.
			List_Pedidos.RowHeight = (int)Math.Round(_celHeight);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Skips the call when refresh is disabled or a refresh is already running.
			if (this.List_Pedidos.IsPullToRefreshEnabled && !this.List_Pedidos.IsRefreshing)
			{
				this.List_Pedidos.BeginRefresh();
			}
		}
	}
}
