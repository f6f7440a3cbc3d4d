/*
 * Checks the KM screen's start and end limits, two close-while-closing guards, the GPS distance
 * helper and the zone's visit SQL. Settings are injected by building TerminalParams by hand and
 * restored with Reload afterwards. Screen models come from PedidoTelasTests.NovaVm with chosen
 * private fields, and alerts are caught by a fake message service. KM readings go to the app's
 * database, where the test polls for the saved row, while the visit queries run on their own
 * in-memory database.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Resources;
using commerce.Terminal;
using commerce.Util;
using commerce.ViewModels;
using commerce.ViewModels.Km;
using commerce.ViewModels.Services;
using commerce.ViewModels.Rotas;
using SQLite;
using Xunit;

namespace commerce.Tests
{
    /// <summary>
    /// KM screen's limits, GPS distance and the zone's visit queries. The route of the day is
    /// looked up over Table&lt;ROTA&gt;(), whose not-removed filter names its column with a hidden
    /// string, inside the route page: it cannot run here.
    /// </summary>
    [Collection("Database")]
    public class RotasKmTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Records the text of every alert; the action sheet answers with its cancel button and the
        /// two-button alert with false, so nothing waits on a user.
        /// </summary>
        internal class Mensagens : IMessageServices
        {
            public readonly List<string> Textos = new List<string>();
            public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) => Task.FromResult(cancel);
            public Task DisplayAlert(string title, string message, string cancel) { Textos.Add(message); return Task.CompletedTask; }
            public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) { Textos.Add(message); return Task.FromResult(false); }
        }

        // TerminalParams loads its rows through a hidden string: the instance is made with the
        // settings the code under test reads.
        internal static void Parametros(params (string nome, object valor)[] valores)
        {
            var p = (TerminalParams)RuntimeHelpers.GetUninitializedObject(typeof(TerminalParams));
            // Each value is stored as invariant-culture text under its setting name.
            typeof(TerminalParams).GetField("values", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(p, valores.ToDictionary(v => v.nome, v => Convert.ToString(v.valor, CultureInfo.InvariantCulture)));
            // Readers of the static instance now get these values alone, until Reload in each
            // test's finally.
            typeof(TerminalParams).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, p);
        }

        // The KM screen's OK on a reading: the alert it shows, or null once the row is saved.
        static async Task<string> Confirma(KM ultimo, bool inicio, int informado, Mensagens mensagens)
        {
            // The previous reading, start-or-end mode and a completion source go straight into
            // private fields.
            var vm = PedidoTelasTests.NovaVm<KmViewModel>(new PedidoTelasTests.Navegacao(), ("_km_", ultimo), ("isKmIni", inicio), ("taskCompletion", new TaskCompletionSource<bool>()));
            typeof(Base).GetField("<messageServices>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, mensagens);
            vm.KmInformado = informado;
            // The command's work may finish after Invoke returns, so the loop below polls: up to
            // 100 rounds of 20 ms, about two seconds.
            typeof(KmViewModel).GetMethod("Toolbar_OkCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, new object[] { null });
            for (int i = 0; i < 100 && mensagens.Textos.Count == 0; i++)
            {
                var salvo = Database.GetConnection().Query<KM>("SELECT * FROM KM WHERE KMINICIAL = ? OR KMFINAL = ?", informado, informado);
                // A saved row with the authorization code hidden counts as accepted; an alert ends
                // the loop instead.
                if (salvo.Count > 0 && !vm.IsVisibleCodAutorizacao)
                    return null;
                await Task.Delay(20);
            }
            // Single fails the test if time ran out with no alert, or if more than one was shown.
            return mensagens.Textos.Single();
        }

        [Fact]
        public async Task Km_start_without_a_code_must_stay_within_min_and_max_of_the_last_closing()
        {
            Parametros((Constants.SETTING_KM_MINIMO, 50), (Constants.SETTING_KM_MAXIMO, 300));
            try
            {
                var ontem = new KM { KM_ID = Guid.NewGuid(), KMINICIAL = 800, KMFINAL = 1000, DATAINI = DateTime.Today.AddDays(-1), DATAFIM = DateTime.Today.AddDays(-1) };
                // 949, which is 51 below the closing of 1000, and 1301, which is 301 above it,
                // raise the interval alert; 1300, 300 above, is saved.
                Assert.Equal(AppResources.KmIniForaInterval, await Confirma(ontem, true, 949, new Mensagens()));
                Assert.Equal(AppResources.KmIniForaInterval, await Confirma(ontem, true, 1301, new Mensagens()));
                Assert.Null(await Confirma(ontem, true, 1300, new Mensagens()));
                // An open previous day is not checked.
                Assert.Null(await Confirma(new KM { KMFINAL = 5000 }, true, 7, new Mensagens()));
            }
            finally
            {
                TerminalParams.Reload();
            }
        }

        [Fact]
        public async Task Km_end_without_a_code_keeps_above_the_start_and_within_the_monthly_limit_per_working_day_with_margin()
        {
            var mes = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            // Working days in the current month, so 100 per working day becomes the monthly limit
            // setting.
            int dias = Util.Util.diasUteisEntreDatas(mes, mes.AddMonths(1).AddDays(-1), DayOfWeek.Saturday, true);
            Parametros((Constants.SETTING_KM_LIMITE, 100 * dias), (Constants.SETTING_KM_MARGEM_LIMITE, 10));
            try
            {
                var db = Database.GetConnection();
                // Each check gets a fresh open reading starting at 20000, saved so the screen can
                // update it.
                KM Aberto() { var km = new KM { KM_ID = Guid.NewGuid(), DATAINI = DateTime.Now, KMINICIAL = 20000 }; db.Insert(km); return km; }
                Assert.Equal(AppResources.KmFimMenorQueIni, await Confirma(Aberto(), false, 19999, new Mensagens()));
                // With 100 a working day and margin 10, an end 110 over the start passes and 111
                // raises the limit alert.
                Assert.Equal(AppResources.KmForaLimitAceito, await Confirma(Aberto(), false, 20111, new Mensagens()));
                var dia = Aberto();
                Assert.Null(await Confirma(dia, false, 20110, new Mensagens()));
                // The accepted end is written back to the open row.
                Assert.Equal(20110m, db.Get<KM>(dia.KM_ID).KMFINAL);
            }
            finally
            {
                TerminalParams.Reload();
            }
        }

        [Fact]
        public async Task A_second_tap_while_the_action_picker_closes_pops_nothing_and_the_first_action_is_the_result()
        {
            var fim = new TaskCompletionSource<bool>();
            // The close task stays pending, so the screen is still closing when the second tap
            // arrives.
            var navegacao = new PedidoTelasTests.Navegacao { Fechando = fim.Task };
            var acao = new TaskCompletionSource<RotasSelectAction.AcaoSelecionada>();
            var vm = PedidoTelasTests.NovaVm<RotasSelectAction>(navegacao, ("_acaoTask", acao));
            var detalhes = typeof(RotasSelectAction).GetMethod("DetalhesCliente", BindingFlags.NonPublic | BindingFlags.Instance);
            detalhes.Invoke(vm, null);
            detalhes.Invoke(vm, null);
            // Only the first tap closed the picker.
            Assert.Equal(1, navegacao.Fechadas);
            fim.SetResult(true);
            // Completing the close lets the first tap's choice through as the result.
            Assert.Equal(RotasSelectAction.AcaoSelecionada.Detalhes, await acao.Task);
        }

        [Fact]
        public void Back_pressed_while_the_km_screen_closes_does_not_close_it_again()
        {
            var fim = new TaskCompletionSource<bool>();
            var navegacao = new PedidoTelasTests.Navegacao { Fechando = fim.Task };
            var vm = PedidoTelasTests.NovaVm<KmViewModel>(navegacao, ("isModal", true), ("taskCompletion", new TaskCompletionSource<bool>()));
            // Cancel starts the close; a back press before it completes must not start another.
            typeof(KmViewModel).GetMethod("Toolbar_CancelCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, new object[] { null });
            vm.OnBackButtonPressed(null, EventArgs.Empty);
            fim.SetResult(true);
            Assert.Equal(1, navegacao.Fechadas);
        }

        [Fact]
        public void Gps_distance_is_in_kilometres()
        {
            // The same point twice gives 0 to six decimal places.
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
            // Today: one visit opened and closed, one with neither time, and one closed but never
            // opened; a fourth is yesterday's, with the Normal attribute.
            db.Insert(Visita(feito, hoje, hoje.AddHours(9), hoje.AddHours(10), SQLiteObject.enuAttrib.New));
            db.Insert(Visita(agendado, hoje, default, default, SQLiteObject.enuAttrib.New));
            db.Insert(Visita(semAbertura, hoje, default, hoje.AddHours(11), SQLiteObject.enuAttrib.New));
            db.Insert(Visita(feito, hoje.AddDays(-1), hoje.AddHours(-15), hoje.AddHours(-14), SQLiteObject.enuAttrib.Normal));

            var visitados = db.Query<Infrastructure.Tuple<Guid>>(FIELD.SQL_CLIENTES_VISITADOS, hoje, amanha).Select(t => t.Item1).ToList();
            // Both visits closed today count as visited, whether or not they were opened;
            // yesterday's is outside the day's range.
            Assert.Equal(new[] { feito, semAbertura }.OrderBy(g => g), visitados.OrderBy(g => g));
            // The visit with neither time is the only one scheduled.
            Assert.Equal(agendado, db.Query<Infrastructure.Tuple<Guid>>(FIELD.SQL_CLIENTES_AGENDADOS, hoje, amanha).Single().Item1);
            Assert.Equal(1, db.ExecuteScalar<long>(FIELD.SQL_QTD_VISITAS_HOJE, hoje, amanha));

            // After this update, the day's count rises from 1 to 2, and two visits count as not
            // synced.
            db.Execute(FIELD.SQL_ATUALIZA_VISITAS);
            Assert.Equal(2, db.ExecuteScalar<long>(FIELD.SQL_QTD_VISITAS_HOJE, hoje, amanha));
            Assert.Equal(2, db.ExecuteScalar<long>(FIELD.SQL_QTD_VISITAS_NAO_SINC));
        }
    }
}
