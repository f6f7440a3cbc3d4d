/*
 * Exercises the client screens' view models and pages against a per-class test database: bill
 * totals and credit, document formatting and validation, brand checks on pending clients,
 * back-button and photo-menu behaviour, the city picker and the client list query. Most tests
 * build view models with RuntimeHelpers.GetUninitializedObject, so no constructor runs, then use
 * reflection to fill only the private fields the code under test reads, such as the message
 * service or the async property helper. Tests that change terminal parameters through
 * RotasKmTests.Parametros undo them with TerminalParams.Reload in a finally block, so later tests
 * see the stored settings. Background loads are waited for by polling or by a notification
 * callback, bounded at about ten seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using commerce.Infrastructure;
using commerce.Pages.Clientes;
using commerce.Terminal;
using commerce.Util;
using commerce.Resources;
using commerce.ViewModels.Clientes;
using commerce.ViewModels.Clientes.Pendentes;
using commerce.ViewModels.Services;
using Xamarin.Forms;
using Xunit;
using Nextdata.Extensions;

namespace commerce.Tests
{
    /// <summary>
    /// Shares the Database collection with the other classes that point the global Database at
    /// their own fixture file, so these classes run one after another.
    /// </summary>
    [Collection("Database")]
    public class ClientesTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Seeds five bill statuses and six bills for client 2201: status 1 due 3 days ago for 100,
        /// status 2 due today for 50, status 3 due in 10 days for 30, statuses 4 and 5 for 999
        /// each, and a status 1 bill of -20. The open total 180 is 100+50+30. The overdue 100 is
        /// only the bill past its date. The 820 is the limit 1000 less 180. The 999 and -20 bills
        /// are in the list of 6 but in no total.
        /// </summary>
        [Fact]
        public async Task Open_and_overdue_totals_count_only_open_positive_bills_and_the_credit_left_takes_off_the_open_total()
        {
            var c = commerce.Util.Database.GetConnection();
            // ToGuid gives the same key for the same number, since later tests reuse 2203.ToGuid()
            // to find rows, so InsertOrReplace overwrites on a rerun instead of duplicating.
            Guid cliente = 2201.ToGuid();
            c.InsertOrReplace(new DB.CLIENTE { CLIENTE_ID = cliente, LIMCRED = 1000m });
            for (long status = 1; status <= 5; status++)
                c.InsertOrReplace(new DB.TITULOSTATUS { TITULOSTATUS_ID = status.ToGuid(), ID_TITULOSTATUS = status.ToGuid(), LEDGER = -1, EXIBIR_MOVIMENTO = 1 });
            foreach (var (status, valor, dias) in new (long, decimal, int)[] { (1, 100m, -3), (2, 50m, 0), (3, 30m, 10), (4, 999m, -30), (5, 999m, -30), (1, -20m, -5) })
                c.Insert(new DB.TITULO { TITULO_ID = Guid.NewGuid(), ID_CLIENTE = cliente, ID_TITULOSTATUS = status.ToGuid(), VALOR = valor, VENCIMENTO = DateTime.Today.AddDays(dias) });
            // Sets VALIDA_CLI_LIMITE_CREDITO to T for this test only; the Reload in finally
            // restores the stored values even when an assertion fails.
            RotasKmTests.Parametros((TerminalParams.VALIDA_CLI_LIMITE_CREDITO, "T"));
            try
            {
                // GetUninitializedObject skips the Cliente constructor, so the base class's
                // private property helper is null until the next statement puts one there.
                var vm = (Cliente)RuntimeHelpers.GetUninitializedObject(typeof(Cliente));
                var lido = new TaskCompletionSource<bool>();
                // The helper's callback completes the task once a change to Titulos is announced,
                // which is how the test learns that the background load has finished.
                typeof(Infrastructure.Mvvm.AsyncBindableBase).GetField("property", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(vm, new Infrastructure.Mvvm.AsyncPropertyHelper(nome => { if (nome == nameof(Cliente.Titulos)) lido.TrySetResult(true); }));
                vm.CLIENTE_ID = cliente;

                // Reading Titulos starts its load; the value read here is discarded because it may
                // not be loaded yet.
                _ = vm.Titulos;
                // WaitAsync turns a load that never announces into a TimeoutException after ten
                // seconds instead of a hung test.
                await lido.Task.WaitAsync(TimeSpan.FromSeconds(10));
                var t = vm.Titulos;

                Assert.Equal(6, t.Titulos.Count);
                Assert.Equal(180m, t.TotalAberto);
                Assert.Equal(100m, t.TotalVencido);
                Assert.Equal(Color.Red, t.TotalVencidoCor);
                Assert.Equal(820m, t.LimiteDeCreditoDisponivel);
            }
            finally
            {
                TerminalParams.Reload();
            }
        }

        [Fact]
        public async Task A_client_document_stored_with_punctuation_is_shown_as_stored()
        {
            // Client 2202 is stored with the CNPJ already punctuated, and the formatted value must
            // equal the stored text unchanged.
            Guid cliente = 2202.ToGuid();
            commerce.Util.Database.GetConnection().InsertOrReplace(new DB.CLIENTE { CLIENTE_ID = cliente, CNPJ = "11.222.333/0001-81" });
            var vm = (Cliente)RuntimeHelpers.GetUninitializedObject(typeof(Cliente));
            typeof(Infrastructure.Mvvm.AsyncBindableBase).GetField("property", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, new Infrastructure.Mvvm.AsyncPropertyHelper(_ => { }));
            vm.CLIENTE_ID = cliente;
            // Setting CLIENTE_ID loads the client in the background; the loop polls every 20 ms
            // for at most 500 rounds, about ten seconds, until CNPJ arrives.
            for (int i = 0; i < 500 && vm.CNPJ == null; i++)
                await Task.Delay(20);

            Assert.Equal("11.222.333/0001-81", vm.CNPJ_FORMATADO);
            // The entity's own CNPJ_FORMATADO gives the same text, so the screen and the stored
            // row agree.
            Assert.Equal("11.222.333/0001-81", commerce.Util.Database.GetConnection().Get<DB.CLIENTE>(cliente).CNPJ_FORMATADO);
        }

        [Fact]
        public async Task A_pending_client_with_a_wrong_document_or_a_phone_without_area_code_is_not_saved()
        {
            // Document (2) and phone (6) enabled and required; the document may be a CPF.
            RotasKmTests.Parametros((TerminalParams.DDSESCEXOKYMOXEYGO, "0010001"), (TerminalParams.WSNHFYRIROYWWKPM, "0010001"), (TerminalParams.PJPFLABELINTYUPUBXLVX, "T"));
            try
            {
                // Mensagens records each displayed text in order; the final assertion expects
                // exactly one message per failed call and none for the passing one.
                var mensagens = new RotasKmTests.Mensagens();
                var vm = (ClienteEdit_Capa)RuntimeHelpers.GetUninitializedObject(typeof(ClienteEdit_Capa));
                // The view model is uninitialized, so its message service is written straight into
                // the auto-property's backing field.
                typeof(ViewModels.Base).GetField("<messageServices>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, mensagens);

                // This CNPJ is the invalid value; the phone carries its area code, so only
                // CNPJInvalido is expected from this call.
                vm.CNPJ = "11.222.333/0001-82";
                vm.TELEFONE = "(11) 3333-4444";
                Assert.False(await vm.ValidCampos());
                // The CPF passes, and the phone without (11) fails alone, adding TELEFONEInvalido.
                vm.CNPJ = "529.982.247-25";
                vm.TELEFONE = "3333-4444";
                Assert.False(await vm.ValidCampos());
                vm.TELEFONE = "(11) 3333-4444";
                // With both fields valid the call succeeds and adds no message.
                Assert.True(await vm.ValidCampos());
                Assert.Equal(new[] { AppResources.CNPJInvalido, AppResources.TELEFONEInvalido }, mensagens.Textos);
            }
            finally
            {
                TerminalParams.Reload();
            }
        }

        [Fact]
        public async Task Brands_not_loaded_refuse_a_new_pending_client_when_brands_are_required_and_let_an_edited_client_save()
        {
            // Sets acrt_usrm5_motivodesc_obrigatorio to T, the setting the test name describes as
            // making brands required.
            RotasKmTests.Parametros((nameof(TerminalParams.acrt_usrm5_motivodesc_obrigatorio), "T"));
            try
            {
                var mensagens = new RotasKmTests.Mensagens();
                // Gives any Base view model the shared recorder and a do-nothing property helper,
                // the two fields the uninitialized objects need before their code runs.
                T Vm<T>(T vm) where T : ViewModels.Base
                {
                    typeof(ViewModels.Base).GetField("<messageServices>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, mensagens);
                    typeof(Infrastructure.Mvvm.AsyncBindableBase).GetField("property", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, new Infrastructure.Mvvm.AsyncPropertyHelper(_ => { }));
                    return vm;
                }

                // A new pending client confirmed before its brand list has loaded.
                var nova = Vm(PedidoTelasTests.NovaVm<ClienteEdit_Marcas>(null));
                // The check runs inside Forms.Run with a ten second limit, and the bool it returns
                // must be true.
                Assert.True(Forms.Run(async () =>
                {
                    Assert.Null(nova.MARCAS);
                    // With MARCAS still null, ValidarMarcasAsync refuses and shows the single
                    // brand error asserted below.
                    Assert.False(await nova.ValidarMarcasAsync());
                }, TimeSpan.FromSeconds(10)));
                Assert.Equal(new[] { AppResources.ERROR_nao_e_permitido_descriminar_marca }, mensagens.Textos);

                // Editing a registered client: its id names no pending record, so no brand list loads.
                var marcas = Vm(PedidoTelasTests.NovaVm<ClienteEdit_Marcas>(null));
                marcas.ClientePndId = 2203.ToGuid();
                // ClienteEdit gets its Capa, Marcas and Fotos parts through their backing fields;
                // the photo part's _DELETED is set to an empty list because the uninitialized
                // object has none.
                var edicao = PedidoTelasTests.NovaVm<ClienteEdit>(null, ("<Capa>k__BackingField", Vm(PedidoTelasTests.NovaVm<ClienteEdit_Capa>(null, ("_RSOCIAL", "Loja 2203")))), ("<Marcas>k__BackingField", marcas),
                    ("<Fotos>k__BackingField", Vm(PedidoTelasTests.NovaVm<ClienteEdit_Foto>(null, ("_DELETED", new List<DB.CLIENTE_PND_FOTO>())))));
                // Salvar must succeed even though the brand list never loaded, and the single
                // CLIENTE_PND with RSOCIAL Loja 2203 shows the client was written once.
                Assert.True(await edicao.Salvar());
                Assert.Single(commerce.Util.Database.GetConnection().Query<DB.CLIENTE_PND>("SELECT * FROM CLIENTE_PND WHERE RSOCIAL = ?", "Loja 2203"));

                // Saving the brands of a list that did not load keeps the brand rows already stored.
                commerce.Util.Database.GetConnection().Insert(new DB.CLIENTE_PND_MARCA { CLIENTEPNDMARCA_ID = 2204.ToGuid(), ID_CLIENTEPND = 2203.ToGuid(), ID_MARCA = 2205.ToGuid() });
                Assert.Null(marcas.MARCAS);
                await marcas.GravarMarcasAsync(2203.ToGuid());
                // Single fails both if the stored brand row was deleted and if a second row was
                // added.
                Assert.Single(commerce.Util.Database.GetConnection().Query<DB.CLIENTE_PND_MARCA>("SELECT * FROM CLIENTE_PND_MARCA WHERE ID_CLIENTEPND = ?", 2203.ToGuid()));
            }
            finally
            {
                TerminalParams.Reload();
            }
        }

        [Fact]
        public void Back_leaves_a_pending_client_opened_for_viewing_and_asks_first_while_editing()
        {
            var navegacao = new PedidoTelasTests.Navegacao();
            var mensagens = new RotasKmTests.Mensagens();
            // The view model gets a fresh _tcs and a message recorder, so back-button handling
            // runs without a page.
            var vm = PedidoTelasTests.NovaVm<ClienteEdit>(navegacao, ("_tcs", new TaskCompletionSource<bool>()));
            typeof(ViewModels.Base).GetField("<messageServices>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, mensagens);

            // Before Result is called, back returns null and shows nothing.
            Assert.Null(vm.OnBackButtonPressed(null, EventArgs.Empty));
            _ = vm.Result();
            // After Result is called (its task is not awaited), back returns true and shows
            // msgAlertSairSemSalvar once, and the navigation recorder counts no page closed.
            Assert.True(vm.OnBackButtonPressed(null, EventArgs.Empty));
            Assert.Equal(new[] { AppResources.msgAlertSairSemSalvar }, mensagens.Textos);
            Assert.Equal(0, navegacao.Fechadas);
        }

        /// <summary>
        /// Message service that counts action sheets and answers each with its first button, so the
        /// photo menu goes on without a user; the two-button alert answers false.
        /// </summary>
        class Folhas : IMessageServices
        {
            public int Abertas;
            public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) { Abertas++; return Task.FromResult(buttons[0]); }
            public Task DisplayAlert(string title, string message, string cancel) => Task.CompletedTask;
            public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Task.FromResult(false);
        }

        [Fact]
        public void A_second_new_photo_tap_while_the_photo_is_being_taken_opens_no_second_menu()
        {
            // Sets Variavel_PedirSubmenu so that a new-photo tap opens an action sheet, which
            // Folhas counts.
            RotasKmTests.Parametros((AppResources.Variavel_PedirSubmenu, "T"));
            try
            {
                var folhas = new Folhas();
                var vm = PedidoTelasTests.NovaVm<ClienteEdit_Foto>(null);
                typeof(ViewModels.Base).GetField("<messageServices>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, folhas);
                // OnNovaFoto is private, so each tap invokes it by reflection with a null
                // argument.
                Action toque = () => typeof(ClienteEdit_Foto).GetMethod("OnNovaFoto", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, new object[] { null });

                // Both taps run inside one Forms.Run call, so the second arrives while the first
                // is still in progress and must not open another sheet; Abertas stays 1.
                Assert.True(Forms.Run(() => { toque(); toque(); }, TimeSpan.FromSeconds(10)));
                Assert.Equal(1, folhas.Abertas);
                // A tap after that run has finished opens a sheet again, bringing the count to 2,
                // so the block ends once a tap completes.
                Assert.True(Forms.Run(toque, TimeSpan.FromSeconds(10)));
                Assert.Equal(2, folhas.Abertas);
            }
            finally
            {
                TerminalParams.Reload();
            }
        }

        [Fact]
        public void An_eleven_digit_document_is_shown_as_a_CPF()
        {
            // An unpunctuated eleven-digit value is shown with the CPF mask 000.000.000-00.
            Assert.Equal("529.982.247-25", new DB.CLIENTE_PND { CNPJ = "52998224725" }.CNPJ_FORMATADO);
            // The leading zero survives because the document is kept as text, and CLIENTE formats
            // the same way as CLIENTE_PND.
            Assert.Equal("052.982.247-25", new DB.CLIENTE { CNPJ = "05298224725" }.CNPJ_FORMATADO);
        }

        [Fact]
        public void The_details_page_keeps_the_bills_of_a_client_with_no_more_bills_than_the_list_limit()
        {
            // The list limit is 3 and the client has 2 bills, which is below it.
            RotasKmTests.Parametros(("LIST_TITULOS_QTD_ITENS", 3));
            try
            {
                // The section starts with one placeholder TextCell inside a real TableView, so the
                // test can check that the section is not removed from the root.
                var secao = new TableSection { new TextCell() };
                var tabela = new TableView { Root = new TableRoot { secao } };
                secao.BindingContext = new ClienteTitulos { Titulos = new List<ClienteTitulo> { new ClienteTitulo { VALOR = 10m }, new ClienteTitulo { VALOR = 20m } } };
                var pagina = (Cliente_DetalhesPage)RuntimeHelpers.GetUninitializedObject(typeof(Cliente_DetalhesPage));
                // The handler runs on an uninitialized page with the section as sender, so it must
                // work from the sender and its BindingContext alone.
                typeof(Cliente_DetalhesPage).GetMethod("ConfirmarTitulosTableSection_OnBindingContextChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pagina, new object[] { secao, EventArgs.Empty });

                Assert.Same(secao, Assert.Single(tabela.Root));
                // The section is still the table's only section and now holds 2 cells, matching
                // the 2 bills, where it started with the one placeholder.
                Assert.Equal(2, secao.Count);
            }
            finally
            {
                TerminalParams.Reload();
            }
        }
    }

    public class FiltroClientesTests : IClassFixture<DatabaseFixture>
    {
        [Fact]
        public void The_city_picker_lists_the_listed_cities_of_the_chosen_state_by_name_and_keeps_the_city_only_while_listed()
        {
            // The states are freshly generated ids, so only the four cities inserted here belong
            // to either state.
            Guid sp = Guid.NewGuid(), rj = Guid.NewGuid();
            var c = commerce.Util.Database.GetConnection();
            // Osasco, flagged N, is the one city of the first state that must stay off the list.
            foreach (var (nome, uf, listada) in new[] { ("Santos", sp, "S"), ("Campinas", sp, "S"), ("Osasco", sp, "N"), ("Niterói", rj, "S") })
                c.Insert(new DB.CIDADES { CIDADE = nome, COD_IBGE = nome.Length.ToString(), UF_ID = uf, F_E_E = listada });
            // No constructor runs; everything asserted follows from the two property sets below.
            var filtro = (A.FiltroClientes)RuntimeHelpers.GetUninitializedObject(typeof(A.FiltroClientes));
            var anunciados = new List<string>();
            filtro.PropertyChanged += (_, e) => anunciados.Add(e.PropertyName);

            // The city is chosen before the state, so the later Uf change decides whether it
            // survives.
            filtro.Cidade = new Infrastructure.Tuple<string>("Campinas");
            filtro.Uf = new DB.UF { UF_ID = sp };
            // The listed cities of the first state come in name order, Campinas before Santos,
            // with Osasco left out. Campinas is in that list, so the chosen city is kept and the
            // new list is announced.
            Assert.Equal(new[] { "Campinas", "Santos" }, filtro.CidadesItemsSource.Select(t => t.Item1));
            Assert.Equal("Campinas", filtro.Cidade.Item1);
            Assert.Contains(nameof(filtro.CidadesItemsSource), anunciados);

            // Switching to the second state lists only Niterói, and Campinas, which is not in that
            // list, is cleared to null.
            filtro.Uf = new DB.UF { UF_ID = rj };
            Assert.Equal("Niterói", Assert.Single(filtro.CidadesItemsSource).Item1);
            Assert.Null(filtro.Cidade);
        }
    }

    [Collection("Database")]
    public class ListaClientesTests : IClassFixture<DatabaseFixture>
    {
        [Fact]
        public void The_client_list_loads_the_registered_clients_of_the_filter_matching_the_search_in_name_order()
        {
            var c = commerce.Util.Database.GetConnection();
            // Only Banana e Cia and Mercado Santana are in zone 1610, not drafts, and contain ana.
            // Padaria Ana is a draft (RASCUNHO 1), Bazar Luz lacks the text, and Ana Modas is in
            // zone 1611.
            foreach (var (id, nome, rascunho, zona) in new[] { (1601, "Mercado Santana", 0, 1610), (1602, "Banana e Cia", 0, 1610), (1603, "Padaria Ana", 1, 1610), (1604, "Bazar Luz", 0, 1610), (1605, "Ana Modas", 0, 1611) })
                c.InsertOrReplace(new DB.CLIENTE { CLIENTE_ID = id.ToGuid(), RSOCIAL = nome, NOME = nome, RASCUNHO = rascunho, ID_ZONA = zona.ToGuid() });
            // The advanced filter holds zone 1610 with an empty state id and an empty city, which
            // the expected result shows add no further condition.
            var filtro = new Dictionary<string, object> { { TEXTOS.ZONA_ID, 1610.ToGuid() }, { TEXTOS.STATE_ID, Guid.Empty }, { TEXTOS.CIDADE, "" } };
            Forms.Init();
            var pagina = (ClientesPage)RuntimeHelpers.GetUninitializedObject(typeof(ClientesPage));
            var lista = new Controls.ListView();
            // The page is uninitialized, so every private field GetDataSource reads is written by
            // reflection: its lock, an empty data source, sort column RSOCIAL, search text ana,
            // the filter and the list view.
            foreach (var (campo, valor) in new (string, object)[] { ("lockGetDataSource", new object()), ("dataSource", new DbReadOnlyList<DB.CLIENTE>()), ("orderByColumn", TEXTOS.RSOCIAL), ("where", "ana"), ("advWhere", filtro), ("CLIENTESListView", lista) })
                typeof(ClientesPage).GetField(campo, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pagina, valor);

            Assert.True(Forms.Run(async () =>
            {
                typeof(ClientesPage).GetMethod("GetDataSource", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pagina, null);
                // GetDataSource returns before the list is filled; the loop waits until
                // ItemsSource is assigned.
                while (lista.ItemsSource == null)
                    await Task.Delay(10);
            }, TimeSpan.FromSeconds(10)));
            // Sorted by RSOCIAL, Banana e Cia comes before Mercado Santana.
            Assert.Equal(new[] { "Banana e Cia", "Mercado Santana" }, ((IEnumerable<DB.CLIENTE>)lista.ItemsSource).Select(x => x.RSOCIAL));
        }
    }
}
