/*
 * Own SQLite-net table carrying exactly the PEDRESPOSTA columns, nothing more.
 */
using commerce.Resources;
using commerce.Util;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    public class ORCRESPOSTA : PEDRESPOSTA
    {
    }
}
