using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using commerce.Controls;
using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.Db.Queries;
using commerce.Pages;
using commerce.Services.Platform.Device;
using commerce.Util;
using commerce.ViewModels;
using commerce.ViewModels.Sistema;
using Nextdata.Extensions;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// Xamarin.Forms keeps one current application and one main loop, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace commerce.Tests
{
    public class SharedJoinsTests
    {
        class Display : IDisplay
        {
            public int Height => 1600;
            public int Width => 1200;
            public double Xdpi => 400;
            public double Ydpi => 400;
            public void DisableScreenIdleTimer() { }
            public void EnableScreenIdleTimer() { }
        }

        class Vm : Base
        {
            public List<string> Calls;
            internal override void OnAppearing() => Calls.Add("appearing");
            internal override void OnPopped(object sender, EventArgs e) => Calls.Add("popped");
            internal override bool? OnBackButtonPressed(object sender, EventArgs e) { Calls.Add("back"); return null; }
        }

        // Base's constructor reads a hidden string, so view models are made here without running it.
        static T NewVm<T>() => (T)RuntimeHelpers.GetUninitializedObject(typeof(T));

        [Fact]
        public void A_page_raises_its_view_models_hooks()
        {
            Forms.Init();
            var vm = NewVm<Vm>();
            vm.Calls = new List<string>();
            var page = new BaseTabbedPage { BindingContext = vm };
            var nav = new NavigationPage(new ContentPage());
            Assert.True(Forms.Run(async () =>
            {
                await nav.PushAsync(page);
                page.SendAppearing();
                Assert.False(page.SendBackButtonPressed());
                await nav.PopAsync();
            }, TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "appearing", "back", "popped" }, vm.Calls);

            // The alert's hook, once named IsAlert, keeps its page on the back button.
            Assert.True(new BaseTabbedPage { BindingContext = NewVm<Alerta>() }.SendBackButtonPressed());
        }

        [Fact]
        public void Brand_lists_tick_what_a_pending_client_has_and_its_brands_are_cleared()
        {
            using (var c = new SQLiteConnection(":memory:"))
            {
                c.CreateTable<MARCA>();
                c.CreateTable<CLIENTE_PND_MARCA>();
                Guid cliente = 10.ToGuid();
                c.Insert(new MARCA { MARCA_ID = 1.ToGuid(), DESCRICAO = "A", ORDEM = 1 });
                c.Insert(new MARCA { MARCA_ID = 2.ToGuid(), DESCRICAO = "B", ORDEM = 2 });
                c.Insert(new CLIENTE_PND_MARCA { CLIENTEPNDMARCA_ID = 20.ToGuid(), ID_CLIENTEPND = cliente, ID_MARCA = 2.ToGuid() });
                c.Insert(new CLIENTE_PND_MARCA { CLIENTEPNDMARCA_ID = 21.ToGuid(), ID_CLIENTEPND = 11.ToGuid(), ID_MARCA = 1.ToGuid() });

                var todas = c.Query<Infrastructure.Tuple<Guid, string, bool, Guid>>(Queries.MARCAS_COM_ORIGEM_BY_CLIENTE, cliente);
                Assert.Equal(new[] { "A", "B" }, todas.Select(m => m.Item2));
                Assert.Equal(new[] { false, true }, todas.Select(m => m.Item3));
                Assert.Equal(new[] { Guid.Empty, 20.ToGuid() }, todas.Select(m => m.Item4));

                var suas = c.Query<Infrastructure.Tuple<Guid, string, bool, Guid>>(Queries.MARCAS_COM_ORIGEM_BY_CLIENTE_MARCA, cliente);
                Assert.Equal(2.ToGuid(), Assert.Single(suas).Item1);

                Assert.All(c.Query<Infrastructure.Tuple<Guid, string, bool, Guid>>(string.Format(Queries.MARCAS_SEM_ORIGEM_BY_CLIENTE_MARCA, 1)), m => Assert.True(m.Item3));

                c.Execute(Queries.DELETE_MARCAN_BY_CLIENTE, cliente);
                Assert.Equal(11.ToGuid(), Assert.Single(c.Table<CLIENTE_PND_MARCA>().ToList()).ID_CLIENTEPND);
            }
        }

        [Fact]
        public void Item_counts_read_each_order_table_and_cities_come_per_state()
        {
            using (var c = new SQLiteConnection(":memory:"))
            {
                c.CreateTable<PEDIDO_PRODUTO>();
                c.CreateTable<ORCAMENT_PRODUTO>();
                c.CreateTable<CLIENTE>();
                Guid pedido = 5.ToGuid();
                c.Insert(new PEDIDO_PRODUTO { PEDIDO_PRODUTO_ID = 1.ToGuid(), ID_PEDIDO = pedido });
                c.Insert(new PEDIDO_PRODUTO { PEDIDO_PRODUTO_ID = 2.ToGuid(), ID_PEDIDO = pedido });
                c.Insert(new ORCAMENT_PRODUTO { PEDIDO_PRODUTO_ID = 3.ToGuid(), ID_PEDIDO = pedido });
                Assert.Equal(2, c.ExecuteScalar<int>(Consts.Sql.PedidoItens.CountItensPedido, pedido));
                Assert.Equal(1, c.ExecuteScalar<int>(Consts.Sql.PedidoItens.CountItensOrcamento, pedido));

                c.Insert(new CLIENTE { CLIENTE_ID = 1.ToGuid(), CIDADE = "Curitiba", ID_UF = 41.ToGuid() });
                c.Insert(new CLIENTE { CLIENTE_ID = 2.ToGuid(), CIDADE = "Curitiba", ID_UF = 41.ToGuid() });
                c.Insert(new CLIENTE { CLIENTE_ID = 3.ToGuid(), CIDADE = "Campinas", ID_UF = 35.ToGuid() });
                Assert.Equal(new[] { "Curitiba" }, c.Query<Infrastructure.Tuple<string>>(Base.sSqlGetCidadesByUF, 41.ToGuid()).Select(x => x.Item1));
                Assert.Equal(new[] { "Campinas", "Curitiba" }, c.Query<Infrastructure.Tuple<string>>(Base.sSqlGetCidades).Select(x => x.Item1));
            }
        }

        [Fact]
        public void The_price_list_holds_one_price_per_table_of_that_product_from_either_source()
        {
            using (var c = new SQLiteConnection(":memory:"))
            {
                c.CreateTable<PRECO>();
                c.CreateTable<PRECOQNT>();
                c.CreateTable<TABPRECO>();
                Guid produto = 7.ToGuid();
                c.Insert(new TABPRECO { TABPRECO_ID = 1.ToGuid(), DESCRICAO = "Atacado" });
                c.Insert(new TABPRECO { TABPRECO_ID = 2.ToGuid(), DESCRICAO = "Varejo" });
                c.Insert(new PRECO { PRECO_ID = 1.ToGuid(), ID_TAB = 1.ToGuid(), ID_PROD = produto, VALOR = 10 });
                c.Insert(new PRECO { PRECO_ID = 2.ToGuid(), ID_TAB = 1.ToGuid(), ID_PROD = produto, VALOR = 12 });
                c.Insert(new PRECO { PRECO_ID = 3.ToGuid(), ID_TAB = 2.ToGuid(), ID_PROD = 8.ToGuid(), VALOR = 99 });
                c.Insert(new PRECOQNT { PRECOQNT_ID = 4.ToGuid(), ID_TAB = 2.ToGuid(), ID_PROD = produto, VALOR = 9 });
                string sql(bool second) => Constantes.PrecoFrom + (second ? "UNION ALL " + Constantes.PrecoMenos1From : "") + " WHERE PRODUTO_ID = ? " + Constantes.PrecoGroupBy;

                Assert.Equal(new[] { "Atacado:10" }, c.Query<Infrastructure.Tuple<string, double>>(sql(false), produto).Select(p => p.Item1 + ":" + p.Item2));
                Assert.Equal(new[] { "Atacado:10", "Varejo:9" }, c.Query<Infrastructure.Tuple<string, double>>(sql(true), produto).Select(p => p.Item1 + ":" + p.Item2));
            }
        }

        [Fact]
        public void Screen_inches_come_from_pixels_and_dots_per_inch()
        {
            var d = new Display();
            Assert.Equal(4, d.ScreenHeightInches());
            Assert.Equal(3, d.ScreenWidthInches());
            Assert.Equal(5, d.ScreenSizeInches(), 9);
        }

        [Fact]
        public void Dialogs_go_to_the_page_on_top_and_return_the_answer()
        {
            Forms.Init();
            var main = new ContentPage();
            var modal = new ContentPage();
            var app = new Application { MainPage = new NavigationPage(main) };
            // On a phone the renderer enables each shown page; a page not enabled keeps its dialogs.
            app.MainPage.IsPlatformEnabled = modal.IsPlatformEnabled = true;
            var services = new MessageServices();
            Page shownOn = null;
            string chosen = null;
            var subscriber = new object();
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (p, a) => { shownOn = p; a.SetResult(false); });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (p, a) => { shownOn = p; a.SetResult(a.Buttons.Last()); });
            try
            {
                Assert.True(Forms.Run(async () =>
                {
                    Assert.False(await services.DisplayAlert("t", "m", "Sim", "Não"));
                    Assert.Same(app.MainPage, shownOn);

                    await app.MainPage.Navigation.PushModalAsync(modal);
                    chosen = await services.DisplayActionSheet("t", "Cancelar", null, "A", "B");
                }, TimeSpan.FromSeconds(10)));
                Assert.Same(modal, shownOn);
                Assert.Equal("B", chosen);
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            }
        }
    }
}
