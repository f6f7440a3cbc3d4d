using System;
using System.Linq;
using commerce.DB;

namespace commerce.Util
{
    static partial class Util
    {
        /// <summary>
        /// Great-circle distance in kilometres between two points given in degrees (haversine,
        /// mean earth radius 6371 km).
        /// </summary>
        internal static double Distancia(double lat1, double lon1, double lat2, double lon2)
        {
            double rad(double g) => g * Math.PI / 180;
            var a = Math.Pow(Math.Sin(rad(lat2 - lat1) / 2), 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Pow(Math.Sin(rad(lon2 - lon1) / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        internal static double A(double lat1, double lon1, double lat2, double lon2) => Distancia(lat1, lon1, lat2, lon2);

        /// <summary>
        /// True when the zones registered on this device are all released from the limit of
        /// visits without sync (ZONA.LIBCTRLNUMVIS); false with no zone registered.
        /// </summary>
        internal static async System.Threading.Tasks.Task<bool> liberaZonasCadastradasDeTravVisitas()
        {
            var zonas = await Database.GetAsyncConnection().Table<ZONA>().ToListAsync();
            return zonas.Count > 0 && zonas.All(z => z.LIBCTRLNUMVIS);
        }

        /// <summary>
        /// Working days from inicio to fim, both included: the weekdays from Monday up to the day
        /// before fimDeSemana (Sundays never count) and, when feriados is set, not a holiday of every
        /// city (FERIADO without CIDADE). Example: July 2024 with fimDeSemana Saturday has 23.
        /// </summary>
        internal static int diasUteisEntreDatas(DateTime inicio, DateTime fim, DayOfWeek fimDeSemana, bool feriados)
        {
            var datasFeriados = feriados
                ? Database.GetConnection().Query<FERIADO>("SELECT * FROM FERIADO WHERE DATA >= ? AND DATA <= ? AND (CIDADE IS NULL OR CIDADE = '')", inicio.Date, fim.Date.AddDays(1)).Select(f => f.DATA.Date).ToList()
                : new System.Collections.Generic.List<DateTime>();
            int dias = 0;
            for (var dia = inicio.Date; dia <= fim.Date; dia = dia.AddDays(1))
                if (dia.DayOfWeek != DayOfWeek.Sunday && dia.DayOfWeek < fimDeSemana && !datasFeriados.Contains(dia))
                    dias++;
            return dias;
        }
    }
}
