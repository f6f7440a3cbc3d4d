/*
 * Static checks run before operations. verificaAberturaCaixa inspects the newest KM record when a
 * terminal flag is enabled. Autorizado turns the result code of Util.validaChaveDeOperacao into
 * true or false and shows an alert when it refuses. With the flag off or no KM rows, the first
 * check returns true.
 */
using System;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Infrastructure.SQLite;
using commerce.Models;
using commerce.Resources;
using commerce.ViewModels.Services;
using commerce.Views;
using Xamarin.Forms ;
using A;
using System.Linq;
using commerce.Terminal;
using Base = commerce.ViewModels.Base;

namespace commerce.Util
{
    class Auth : Base
    {

        async internal static Task<bool> verificaAberturaCaixa()
        {
            if (TerminalParams.Instance.getBoolean(aka.bje.adP(), false)) {
                KM caixa = await Database.GetAsyncConnection(false).Table<KM>().OrderByDescending(x => x.DATAINI).FirstOrDefaultAsync();

                if (caixa != null)
                {
                    // Example: a newest record started yesterday with KMFINAL 0, or started today
                    // with KMFINAL 0 or below, returns false; one started today with a positive
                    // KMFINAL returns true.
                    if (caixa.DATAINI.Date < DateTime.Today && caixa.KMFINAL == 0)
                    {
                        return false;
                    }
                    if (caixa.DATAINI.Date == DateTime.Today && caixa.KMFINAL <= 0)
                    {
                        return false;
                    }
                }
                return true;
            }


               
            return true;
        }

        async internal static Task<bool> Autorizado(int CodigoAutorizacao)
        {
            var Ss = DependencyService.Get<IMessageServices>();

            // Code 0 authorises; code 4 and every other code each show their own alert and refuse.
            switch (await Util.validaChaveDeOperacao(CodigoAutorizacao, 2))
            {
                case 0:
                    return true;

                case 4:
                    await Ss.DisplayAlert(AppResources.Atencao, aka.bje.aHX(), AppResources.Ok);
                    return false;
                default:
                    await Ss.DisplayAlert(AppResources.Atencao, aka.bje.aHx(), AppResources.Ok);
                    return false;
            }
        }
    }
}
