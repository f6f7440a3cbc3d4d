using System;
using System.Collections.Generic;
using System.Linq;
using commerce.DB;

namespace commerce.Models.Rotas
{
    /// <summary>
    /// Which route runs on a date: the first one, by start date, whose weekday slot is set in DIAS
    /// and whose interval of weeks lines up with the date; null when none does.
    /// </summary>
    static class RotaDoDia
    {
        internal static ROTA Buscar(IEnumerable<ROTA> rotas, DateTime DataDaRota)
        {
            ROTA rRota = null;
            // Each weekday gets a 2-bit slot in DIAS, starting at bit 0 for Sunday; 3
            // shifted by DayOfWeek*2 sets both bits of that slot. Example: Wednesday
            // is 3, so the mask is 3 << 6 = 192. A route matches when either bit of
            // the slot is set.
            var diasDaSemana = 3 << ((int)DataDaRota.DayOfWeek) * 2;

            foreach (ROTA rota in rotas.Where(r => (r.DIAS & diasDaSemana) != 0)
                                      .OrderBy(r => r.DATAINICIAL))
            {
                //Primeiro vai verificar se a rota precisa ser exibida na data selecionada pelo usuário
                if (rota.INTERVALO == 0)
                {
                    // With INTERVALO 0 the route runs only on its start date. Routes
                    // are read in DATAINICIAL order, so the first route that matches
                    // wins and the loop stops there.
                    if (rota.DATAINICIAL.Date == DataDaRota)
                    {
                        rRota = rota;
                        break;
                    }
                    continue;
                }

                // With INTERVALO 1 the route runs every week, so the weekday mask has
                // already matched it.
                if (rota.INTERVALO == 1)
                {
                    rRota = rota;
                    break;
                }

                // This moves DATAINICIAL forward to the first date on or after it that
                // falls on the chosen weekday. It changes only the in-memory copy, and
                // from then on the date lines up with DataDaRota, so the day
                // difference is a whole number of weeks.
                while (rota.DATAINICIAL.DayOfWeek != DataDaRota.DayOfWeek)
                {
                    rota.DATAINICIAL = rota.DATAINICIAL.AddDays(1);
                }
                //Após esse While, a Rota Selecionada estará com a mesma data da semana selecionada
                //sendo assim verificar pegar o intervalo e dividir pela quantidade de dias de Intervalo
                //exemplo: 7dias * Quantidade de Intervalos
                //Caso a Divisão for TRUE significa então que a Rota deve ser exibida 

                //Como a rota faz validação com o dia da semana, caso a data inicial for menor que a data inicial dela
                //a rota não será exibida.
                if (rota.DATAINICIAL <= DataDaRota)
                {
                    // Example: with INTERVALO 2, a start date moved to Monday the 1st
                    // and a chosen Monday the 15th give a difference of 14, and 14 %
                    // 14 = 0, so the route is shown. Monday the 8th gives 7 and is
                    // skipped.
                    var dif = (DataDaRota - rota.DATAINICIAL).TotalDays;
                    if (Convert.ToInt32(dif) % (7 * rota.INTERVALO) == 0)
                    {
                        rRota = rota;
                        break;
                    }
                }
            }
            return rRota;
        }
    }
}
