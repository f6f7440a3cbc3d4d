/*
 * Picks a row background from a 19-item tuple. If Item19 passed through ToLong equals 99, the
 * result is Salmon, ahead of all other checks. Otherwise Item17 is compared with the Operacao
 * constants: Venda gives Transparent, and the other four types use colors read from terminal
 * parameters on every call. Null or an unmatched type gives White, and a non-null value of any
 * other type makes the cast throw.
 */
using commerce.Infrastructure;
using commerce.Models.Pedidos;
using Nextdata.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace commerce.Converters
{
    public class OperacaoColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = Color.White;
            if (value != null)
            {
                var TipoOperacao = ((Tuple<string, string, string, decimal, decimal, decimal, string, decimal, decimal, decimal, string, string, string, string, int, int, Guid, string, Guid>)value).Item17;
                var operacao = ((Tuple<string, string, string, decimal, decimal, decimal, string, decimal, decimal, decimal, string, string, string, string, int, int, Guid, string, Guid>)value).Item19.ToLong();

                if (operacao == 99)
                {
                    color = Color.Salmon;
                }
                else
                if (TipoOperacao == Operacao.Venda)
                {
                    color = Color.Transparent;
                }
                else
                if (TipoOperacao == Operacao.Troca)
                {
                    // Unlike PedidoProdutoBackgroundColorConverter, the stored integer is passed
                    // as is, so its top byte becomes the alpha that Color.FromUint reads.
                    color = Color.FromUint((uint)(Terminal.TerminalParams.Instance.getInt(aka.bje.Nf())));
                }
                else
                if (TipoOperacao == Operacao.Bonificacao)
                {
                    color = Color.FromUint((uint)(Terminal.TerminalParams.Instance.getInt(aka.bje.NG())));
                }
                else
                if (TipoOperacao == Operacao.Comodato)
                {
                    color = Color.FromUint((uint)(Terminal.TerminalParams.Instance.getInt(aka.bje.Ng())));
                }
                else
                if (TipoOperacao == Operacao.Brinde)
                {
                    color = Color.FromUint((uint)(Terminal.TerminalParams.Instance.getInt(aka.bje.NH())));
                }
            }
            return color;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
