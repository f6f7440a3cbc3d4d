using System;
using System.Linq;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Util;
using commerce.ViewModels.Relatorios.Dashboard;
using Nextdata.Extensions;
using Xunit;

namespace commerce.Tests
{
    public class MetasDashboardTests : IClassFixture<DatabaseFixture>
    {
        static void Meta(int id, int tipo, DateTime inicio, DateTime fim, DateTime periodo, string nome)
        {
            var c = Database.GetConnection();
            c.Insert(new META { META_ID = id.ToGuid(), TIPO = tipo, DTINI = inicio, DTFIM = fim, DESCRICAO = nome });
            // Each goal gets one value, target 10 and reached 4, whose id is the goal id + 50.
            c.Insert(new META_VALOR { METAVALOR_ID = (id + 50).ToGuid(), ID_META = id.ToGuid(), META = 10m, ATINGIDO = 4m, PERIODO = periodo });
        }

        [Fact]
        public async Task Client_goals_shown_are_this_months_without_a_period_and_those_whose_period_covers_today()
        {
            var hoje = DateTime.Today;
            var mes = new DateTime(hoje.Year, hoje.Month, 1);
            // Only type 5 counts, so 605 is left out. Without a period only this month's value
            // counts, so 602 drops. A period covering today shows whatever the value's month
            // (603), and a period that has ended hides this month's value (604).
            Meta(601, 5, default, default, mes, "mes");
            Meta(602, 5, default, default, mes.AddMonths(-1), "passado");
            Meta(603, 5, hoje.AddDays(-1), hoje.AddDays(1), mes.AddMonths(-3), "periodo");
            Meta(604, 5, hoje.AddDays(-9), hoje.AddDays(-1), mes, "vencida");
            Meta(605, 1, default, default, mes, "faturado");

            var pontos = (await Dashboard.LoadMetaNumClientesConsolidadoAsync()).Cast<ChartPoint<string, double, double>>().ToList();

            Assert.Equal(new[] { "mes", "periodo" }, pontos.Select(p => p.Category).OrderBy(n => n));
            Assert.All(pontos, p => Assert.Equal((10d, 4d), (p.FirstValue, p.SecondValue)));
        }
    }
}
