/*
 * Maps a PedidoProduto's ID_PEDPRODOPERACAO to a background color. Venda is Transparent, and
 * Troca, Bonificacao, Comodato and Brinde use colors read from terminal parameters. A null or
 * non-PedidoProduto value, or any other operation, gives Transparent.
 */
using System;
using System.Globalization;
using commerce.Models.Pedidos;
using Xamarin.Forms;

namespace commerce.Converters
{
	public class PedidoProdutoBackgroundColorConverter : IValueConverter
	{
		private Color Views_Utils_PedidoProdutoBackgroundColorConverter_venda;
		private Color Views_Utils_PedidoProdutoBackgroundColorConverter_troca;
		private Color Views_Utils_PedidoProdutoBackgroundColorConverter_bonificacao;
		private Color Views_Utils_PedidoProdutoBackgroundColorConverter_comodato;
		private Color Views_Utils_PedidoProdutoBackgroundColorConverter_brinde;

		/// <summary>
		/// The terminal parameters are read once per instance, so only a new converter sees later
		/// changes to them. OR-ing with 0xff000000 fills the top byte that Color.FromUint takes as
		/// alpha, so each color is opaque; for example, a stored 0x336699 becomes 0xff336699.
		/// </summary>
		internal PedidoProdutoBackgroundColorConverter()
		{
			Views_Utils_PedidoProdutoBackgroundColorConverter_venda = Color.Transparent;
			Views_Utils_PedidoProdutoBackgroundColorConverter_troca = Color.FromUint((uint)(0xff000000 | Terminal.TerminalParams.Instance.getInt(aka.bje.Nf())));
			Views_Utils_PedidoProdutoBackgroundColorConverter_bonificacao = Color.FromUint((uint)(0xff000000 | Terminal.TerminalParams.Instance.getInt(aka.bje.NG())));
			Views_Utils_PedidoProdutoBackgroundColorConverter_comodato = Color.FromUint((uint)(0xff000000 | Terminal.TerminalParams.Instance.getInt(aka.bje.Ng())));
			Views_Utils_PedidoProdutoBackgroundColorConverter_brinde = Color.FromUint((uint)(0xff000000 | Terminal.TerminalParams.Instance.getInt(aka.bje.NH())));
		}

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var produto = value as PedidoProduto;
			if (produto == null)
			{
				return Color.Transparent;
			}

			if (produto.ID_PEDPRODOPERACAO == Operacao.Venda)
			{
				return Views_Utils_PedidoProdutoBackgroundColorConverter_venda;
			}
			if (produto.ID_PEDPRODOPERACAO == Operacao.Troca)
			{
				return Views_Utils_PedidoProdutoBackgroundColorConverter_troca;
			}
			if (produto.ID_PEDPRODOPERACAO == Operacao.Bonificacao)
			{
				return Views_Utils_PedidoProdutoBackgroundColorConverter_bonificacao;
			}
			if (produto.ID_PEDPRODOPERACAO == Operacao.Comodato)
			{
				return Views_Utils_PedidoProdutoBackgroundColorConverter_comodato;
			}
			if (produto.ID_PEDPRODOPERACAO == Operacao.Brinde)
			{
				return Views_Utils_PedidoProdutoBackgroundColorConverter_brinde;
			}
			return Color.Transparent;
		}

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
