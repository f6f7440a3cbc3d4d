using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using commerce.Infrastructure.Mvvm;
using commerce.Util;
using commerce.ViewModels.Relatorios.Metas;
using commerce.Resources;
using commerce.Services;

namespace commerce.ViewModels.Relatorios.Dashboard
{
    /// <summary>
    /// Detail screen for one dashboard indicator: rows come from the historical query filtered by
    /// Tipo, grouped by category.
    /// </summary>
    public class DashboardDetail : Base
    {
        public int Tipo { get; private set; }
        internal DashboardDetail(int Tipo)
        {
            this.Tipo = Tipo;
            // Find returns null when no entry matches Tipo, so an unknown Tipo throws here.
            Title = (Metas.Metas.TiposMeta.Find(f => f.Item1 == Tipo).Item2);
        }

        [Prop]
        public IList<Object> ItemsSource
        {
            get
            {
                return Property.Get(async () =>
                {
                    var items = await Util.Database.GetAsyncConnection().QueryAsync<Infrastructure.Tuple<Guid, string, DateTime, DateTime, DateTime, decimal, decimal, decimal>>(TiposTitulo.Q_SELECT_HISTORICOS_DASHBOARD_DETAIL, Tipo);

                    // Only rows whose Item4 and Item5 are both the default DateTime (year 1) are
                    // kept. Each group becomes (category, list of monthly values), months
                    // formatted with the current culture's year-month pattern and sorted by
                    // date.
                    return items.ToList().Where(w => w.Item4.Year == 1 && w.Item5.Year == 1).GroupBy(l => new Tuple<string>(l.Item2)).Select(s => new
                    Tuple<string, List<Tuple<string, decimal, decimal, decimal>>>(s.Key.Item1, s.OrderBy(o => o.Item3).Select(ss => new Tuple<string, decimal,
                        decimal, decimal>(ss.Item3.ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo.YearMonthPattern),
                        ss.Item6, ss.Item7, ss.Item8)).ToList()))
                        .ToList<object>();
                });
            }
        }
    }
}
