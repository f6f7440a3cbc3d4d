/*
 * Reuses every PEDIDO column unchanged, but SQLite-net gives it its own table named after this
 * subclass.
 */
using commerce.Models;
using commerce.Models.Sistema;
using commerce.Models.Sistema.Pagamentos;
using commerce.Resources;
using commerce.Services;
using commerce.Util;
using SQLite;
using Xamarin.Forms;

namespace commerce.DB
{
    public class ORCAMENT : PEDIDO
    {
    }
}
