using System;
using System.Linq;
using commerce.DB;

namespace commerce.Util
{
    public static partial class Util
    {
        /// <summary>
        /// The date a number of business days after data: Saturdays and Sundays are skipped and,
        /// when feriados is set, the holidays (FERIADO) of the city or of every city (no CIDADE).
        /// Example: 1 business day after a Friday is the Monday.
        /// </summary>
        internal static DateTime AdicionaDiasUteis(int dias, DateTime data, string cidade, bool feriados)
        {
            var conn = Database.GetConnection();
            var datasFeriados = feriados
                ? conn.Query<FERIADO>("SELECT * FROM FERIADO WHERE DATA > ? AND (CIDADE IS NULL OR CIDADE = '' OR CIDADE = ?)", data, cidade ?? string.Empty).Select(f => f.DATA.Date).ToList()
                : new System.Collections.Generic.List<DateTime>();
            var dia = data.Date;
            while (dias > 0)
            {
                dia = dia.AddDays(1);
                if (dia.DayOfWeek != DayOfWeek.Saturday && dia.DayOfWeek != DayOfWeek.Sunday && !datasFeriados.Contains(dia))
                    dias--;
            }
            return dia;
        }
    }
}
