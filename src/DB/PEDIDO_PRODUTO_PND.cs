/*
 * Own SQLite-net table repeating PEDIDO_PRODUTO's columns without additions.
 */
using commerce.Resources;
using commerce.Util;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    public class PEDIDO_PRODUTO_PND : PEDIDO_PRODUTO
    {
    }
}
