/*
 * Verificar reads TerminalParams booleans, defaulting to false. A second key is read only when the
 * first reads false, and neither value is returned.
 */
using Acr.UserDialogs;
using commerce.Infrastructure;
using commerce.Models;
using commerce.Resources;
using ZXing.Net.Mobile.Forms;
using commerce.ViewModels.Services;
using Xamarin.Forms;
using A;
using commerce.Terminal;

namespace commerce.Util
{
    class VerificaModulos
    {
        internal static void Verificar()
        {
            if (!TerminalParams.Instance.getBoolean(aka.bje.jh(), false))
            {
                TerminalParams.Instance.getBoolean(aka.bje.jH(), false);
            }
        }
    }
}
