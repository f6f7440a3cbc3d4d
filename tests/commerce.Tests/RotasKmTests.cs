using System;
using System.Collections.Generic;
using System.Linq;
using commerce.DB;
using commerce.Models.Rotas;
using commerce.ViewModels.Km;
using commerce.ViewModels.Rotas;
using SQLite;
using Xunit;

namespace commerce.Tests
{
    public class RotasKmTests
    {
        static readonly DateTime Segunda = new DateTime(2024, 7, 1);

        static ROTA Rota(DayOfWeek dia, DateTime inicio, int intervalo) =>
            new ROTA { ROTA_ID = Guid.NewGuid(), DIAS = 1 << ((int)dia * 2), DATAINICIAL = inicio, INTERVALO = intervalo };

        [Fact]
        public void Route_of_the_day_follows_weekday_mask_and_interval()
        {
            Assert.Equal(DayOfWeek.Monday, Segunda.DayOfWeek);
            var semanal = Rota(DayOfWeek.Monday, Segunda.AddDays(-30), 1);
            Assert.Same(semanal, RotaDoDia.Buscar(new[] { semanal }, Segunda));
            Assert.Null(RotaDoDia.Buscar(new[] { semanal }, Segunda.AddDays(1)));

            var unica = Rota(DayOfWeek.Monday, Segunda, 0);
            Assert.Same(unica, RotaDoDia.Buscar(new[] { unica }, Segunda));
            Assert.Null(RotaDoDia.Buscar(new[] { Rota(DayOfWeek.Monday, Segunda, 0) }, Segunda.AddDays(7)));

            // Every two weeks from the Monday on or after a Thursday start.
            Func<ROTA> quinzenal = () => Rota(DayOfWeek.Monday, Segunda.AddDays(-4), 2);
            Assert.NotNull(RotaDoDia.Buscar(new[] { quinzenal() }, Segunda));
            Assert.Null(RotaDoDia.Buscar(new[] { quinzenal() }, Segunda.AddDays(7)));
            Assert.NotNull(RotaDoDia.Buscar(new[] { quinzenal() }, Segunda.AddDays(14)));
            Assert.Null(RotaDoDia.Buscar(new[] { quinzenal() }, Segunda.AddDays(-7)));
        }

        [Fact]
        public void Earliest_started_route_wins_and_either_bit_of_the_slot_matches()
        {
            var nova = Rota(DayOfWeek.Monday, Segunda.AddDays(-7), 1);
            var antiga = Rota(DayOfWeek.Monday, Segunda.AddDays(-70), 1);
            antiga.DIAS = 2 << ((int)DayOfWeek.Monday * 2);
            Assert.Same(antiga, RotaDoDia.Buscar(new List<ROTA> { nova, antiga }, Segunda));
        }

        [Fact]
        public void Km_entry_is_start_of_day_unless_the_last_row_is_open()
        {
            Assert.True(KmLimites.InicioDoDia(null));
            Assert.True(KmLimites.InicioDoDia(new KM { DATAINI = DateTime.Now.AddHours(-9), KMFINAL = 120 }));
            Assert.False(KmLimites.InicioDoDia(new KM { DATAINI = DateTime.Now.AddHours(-9), KMFINAL = 0 }));
        }

        [Fact]
        public void Km_start_must_stay_within_min_and_max_of_last_closing()
        {
            var ontem = new KM { KMINICIAL = 800, KMFINAL = 1000, DATAFIM = DateTime.Today.AddDays(-1) };
            Assert.False(KmLimites.InicioForaDoIntervalo(ontem, 950, 50, 300));
            Assert.False(KmLimites.InicioForaDoIntervalo(ontem, 1300, 50, 300));
            Assert.True(KmLimites.InicioForaDoIntervalo(ontem, 949, 50, 300));
            Assert.True(KmLimites.InicioForaDoIntervalo(ontem, 1301, 50, 300));
            Assert.False(KmLimites.InicioForaDoIntervalo(new KM { KMFINAL = 1000 }, 5, 50, 300));
            Assert.False(KmLimites.InicioForaDoIntervalo(null, 5, 50, 300));
        }

        [Fact]
        public void Km_end_limit_is_monthly_limit_per_working_day_with_margin()
        {
            Assert.Equal(110m, KmLimites.LimiteDiario(2200m, 22, 1.10m));
            Assert.Equal(100m, KmLimites.LimiteDiario(2000m, 20, 1m));
            int dias = Util.Util.diasUteisEntreDatas(Segunda, new DateTime(2024, 7, 31), DayOfWeek.Saturday, false);
            Assert.Equal(23, dias);
            Assert.Equal(100m, KmLimites.LimiteDiario(2300m, dias, 1m));
        }

        [Fact]
        public void Gps_distance_is_in_kilometres()
        {
            Assert.Equal(0, Util.Util.Distancia(-23.55, -46.63, -23.55, -46.63), 6);
            Assert.InRange(Util.Util.Distancia(-23.5505, -46.6333, -22.9068, -43.1729), 355, 365);
        }

        [Fact]
        public void Zone_visit_queries_split_the_day_and_count_visits_without_sync()
        {
            var db = new SQLiteConnection(":memory:");
            db.CreateTable<VISITA>();
            DateTime hoje = DateTime.Today, amanha = hoje.AddDays(1);
            Guid feito = Guid.NewGuid(), agendado = Guid.NewGuid(), semAbertura = Guid.NewGuid();
            VISITA Visita(Guid cliente, DateTime data, DateTime abertura, DateTime fechamento, SQLiteObject.enuAttrib attrib) =>
                new VISITA { VISITA_ID = Guid.NewGuid(), ID_CLIENTE = cliente, DATA = data, DATA_ABERTURA = abertura, DATA_FECHAMENTO = fechamento, __ATTRIB__ = attrib };
            db.Insert(Visita(feito, hoje, hoje.AddHours(9), hoje.AddHours(10), SQLiteObject.enuAttrib.New));
            db.Insert(Visita(agendado, hoje, default, default, SQLiteObject.enuAttrib.New));
            db.Insert(Visita(semAbertura, hoje, default, hoje.AddHours(11), SQLiteObject.enuAttrib.New));
            db.Insert(Visita(feito, hoje.AddDays(-1), hoje.AddHours(-15), hoje.AddHours(-14), SQLiteObject.enuAttrib.Normal));

            var visitados = db.Query<Infrastructure.Tuple<Guid>>(FIELD.SQL_CLIENTES_VISITADOS, hoje, amanha).Select(t => t.Item1).ToList();
            Assert.Equal(new[] { feito, semAbertura }.OrderBy(g => g), visitados.OrderBy(g => g));
            Assert.Equal(agendado, db.Query<Infrastructure.Tuple<Guid>>(FIELD.SQL_CLIENTES_AGENDADOS, hoje, amanha).Single().Item1);
            Assert.Equal(1, db.ExecuteScalar<long>(FIELD.SQL_QTD_VISITAS_HOJE, hoje, amanha));

            db.Execute(FIELD.SQL_ATUALIZA_VISITAS);
            Assert.Equal(2, db.ExecuteScalar<long>(FIELD.SQL_QTD_VISITAS_HOJE, hoje, amanha));
            Assert.Equal(2, db.ExecuteScalar<long>(FIELD.SQL_QTD_VISITAS_NAO_SINC));
        }
    }
}
