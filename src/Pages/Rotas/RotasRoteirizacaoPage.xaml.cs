/*
 * Lists the clients of the route for a chosen date and lets a tapped row start an order, start a
 * negotiated order or open client details. Loading runs on a background task: it picks the route
 * whose weekday bits and repeat interval fit DataDaRota, turns stored visits and the route's
 * client entries into rows, sorts them by ORDEM and hands a copy to the list view on the main
 * thread. The constructor loads today's route and sets the row height from terminal settings, and
 * the date toolbar item reloads the list for another date. VisitasRestantes is computed during
 * loading and passed to the action page of each tapped row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using commerce.Infrastructure.SQLite;
using commerce.DB;
using commerce.Models.Rotas;
using commerce.Util;
using commerce.Terminal;
using commerce.ViewModels.Rotas;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AppResources = commerce.Resources.AppResources;

namespace commerce.Pages.Rotas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RotasRoteirizacaoPage : ContentPage
    {
        /// <summary>
        /// Starts at today's date with no time part; the date prompt replaces it, and the route
        /// lookup compares DATAINICIAL dates against it.
        /// </summary>
        public DateTime DataDaRota { get; set; } = DateTime.Today;
        /// <summary>
        /// Filled and sorted on the background task; the list view only ever receives copies made
        /// with ToList.
        /// </summary>
        private List<VisitaViewModel> ROTADataSource = new List<VisitaViewModel>();
        /// <summary>
        /// Set during loading to the configured maximum minus the visits counted for DataDaRota, so
        /// it can go negative; it keeps its previous value, 0 at first, when no route matches.
        /// </summary>
        private int VisitasRestantes;

        public RotasRoteirizacaoPage()
        {
            InitializeComponent();


            // Loading is started but not awaited, so the constructor returns before the list is
            // filled.
            this.GetDataSource();

            this.GetRowHeight();
        }

        private void GetDataSource()
        {
            Task.Run(() =>
            {
                var conn = Database.GetConnection(false);
                ROTA rRota = null;
                // The route of DataDaRota is looked up here. When none matches, rRota stays null
                // and the list is emptied, so the chosen date shows no visits under its title.
                {
                    using (conn.Lock(nameof(GetDataSource)))
                    {
                        // Each weekday owns two bits of DIAS, and * binds tighter than <<, so the
                        // shift is DayOfWeek*2. Sunday (0) gives 3, Monday (1) gives 12 and
                        // Wednesday (3) gives 192; a route matches if either of that day's two
                        // bits is set.
                        var diasDaSemana = 3 << ((int)DataDaRota.DayOfWeek) * 2;

                        // Each match breaks out of the loop, so when several routes fit the date
                        // the one with the earliest DATAINICIAL is used.
                        foreach (ROTA rota in conn.Table<ROTA>().Where(r => (r.DIAS & diasDaSemana) != 0)
                                                  .OrderBy(r => r.DATAINICIAL))
                        {
                            //Primeiro vai verificar se a rota precisa ser exibida na data selecionada pelo usuário
                            if (rota.INTERVALO == 0)
                            {
                                // INTERVALO 0 is a one-off route, taken only on its own start
                                // date.
                                if (rota.DATAINICIAL.Date == DataDaRota)
                                {
                                    rRota = rota;
                                    break;
                                }
                                continue;
                            }

                            if (rota.INTERVALO == 1)
                            {
                                // INTERVALO 1 repeats every week, so the weekday bits alone decide
                                // and the first such route is taken.
                                rRota = rota;
                                break;
                            }

                            // Moves the start forward, by at most six days, to the first day
                            // sharing DataDaRota's weekday. This changes only the loaded object;
                            // nothing in this method saves it.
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
                                var dif = (DataDaRota - rota.DATAINICIAL).TotalDays;
                                // Convert.ToInt32 rounds the day count to the nearest whole
                                // number. Example with INTERVALO 2: a date 14 days after the
                                // aligned start gives 14 % 14 = 0 and is shown, 7 days after gives
                                // 7 and is skipped, and 28 days after is shown again.
                                if (Convert.ToInt32(dif) % (7 * rota.INTERVALO) == 0)
                                {
                                    rRota = rota;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Cleared before the lookup result is used, so a date with no route shows an empty
                // list instead of the previous date's rows.
                ROTADataSource.Clear();
                if (rRota != null)
                {
                    using (conn.Lock(nameof(GetDataSource)))
                    {
                        // Loads in one query every client the rows may need: those listed on the
                        // route plus those with a visit that has no route entry (ID_ROTACLI equal
                        // to Guid.Empty) from today to tomorrow, both ends inclusive. Rows look
                        // their client up in this list, and a miss leaves ID_CLIENTE null.
                        var geral = conn.Query<CLIENTE>("SELECT * FROM CLIENTE where CLIENTE_ID in (select ID_CLIENTE from ROTACLI where ID_ROTA = ?) or CLIENTE_ID in (select ID_CLIENTE from VISITA where Data >= ? and Data <= ? and ID_ROTACLI = ?)", rRota.ROTA_ID, DateTime.Today, DateTime.Today.AddDays(1), Guid.Empty);

                        // Stored visits without a route entry in the same today-to-tomorrow window
                        // become rows first, keeping their own status and order.
                        foreach (var rVisita in conn.Query<VISITA>("SELECT * FROM VISITA where Data >= ? and Data <= ? and ID_ROTACLI = ?", DateTime.Today, DateTime.Today.AddDays(1), Guid.Empty))
                        {
                            var visita = new VisitaViewModel
                            {
                                                        ID_CLIENTE = geral.Find(c => c.CLIENTE_ID == rVisita.ID_CLIENTE),
                                                        ID_PEDIDO = rVisita.ID_PEDIDO,
                                                        ID_PEDIDONEG = rVisita.ID_PEDIDONEG,
                                                        ID_VISITA = rVisita.VISITA_ID,
                                                        ORDEM = rVisita.ORDEM,
                                                        STATUS = rVisita.ESTADO,
                                                        ROTACLI_ID = rVisita.ID_ROTACLI == Guid.Empty ? null : conn.Find<ROTACLI>(rVisita.ID_ROTACLI)
                            };

                            ROTADataSource.Add(visita);

                        }

                        // Route entries already tied to a listed visit are collected so the next
                        // loop adds no second row for them.
                        var RotasVisitadas = ROTADataSource.Where(v => v.ROTACLI_ID != null).Select(v => v.ROTACLI_ID.ROTACLI_ID).Distinct();

                        // Each remaining client of the route gets a row with no visit yet; its
                        // empty STATUS is turned into PENDENTE by the status pass at the end.
                        foreach (ROTACLI rRotaCli in conn.Table<ROTACLI>().Where(r => r.ID_ROTA == rRota.ROTA_ID && !RotasVisitadas.Contains(r.ROTACLI_ID)))
                        {
                            VisitaViewModel visita = new VisitaViewModel
                            {
                                ID_CLIENTE = geral.Find(c => c.CLIENTE_ID == rRotaCli.ID_CLIENTE),
                                ORDEM = rRotaCli.ORDEM,
                                STATUS = "",
                                ROTACLI_ID = rRotaCli
                            };

                            ROTADataSource.Add(visita);
                        }


                        // Counts the visits from midnight of DataDaRota through midnight of the
                        // next day and subtracts them from the rota_visitas_quantidade_maxima
                        // setting; a maximum of 10 with 3 visits leaves 7.
                        VisitasRestantes = TerminalParams.Instance.getInt("rota_visitas_quantidade_maxima") - conn.ExecuteScalar<int>("SELECT Count(VISITA_ID) FROM VISITA where DATA >= ? and DATA <= ?", DataDaRota, DataDaRota.AddDays(1));
                    }
                }

                // Ascending ORDEM, compared by subtraction, so ORDEM 1 comes before ORDEM 2.
                ROTADataSource.Sort((a, b) => a.ORDEM - b.ORDEM);

                // ItemsSource and the tab title must be set on the UI thread, because this
                // method runs inside Task.Run. Parent is cast to TabbedPage, so the page has
                // to be hosted inside one. Each load hands over a new list of the same items,
                // so ItemsSource changes and the list view refreshes for another date.
                Device.BeginInvokeOnMainThread(() =>
                {
                    CLIENTESListView.ItemsSource = ROTADataSource.ToList();
                    ((TabbedPage)Parent).Title =
                        $@"{AppResources.Rota} {DataDaRota}";
                });

                // Status marking runs after the UI update has been queued. With
                // config_primeira_visita_entregue on, only the first row in ORDEM whose status is
                // empty or already PENDENTE gets PENDENTE and the loop stops there; statuses
                // ENTREGUE, empty, empty become ENTREGUE, PENDENTE, empty.
                if (TerminalParams.Instance.getBoolean("config_primeira_visita_entregue", false))
                {
                    foreach (var v in ROTADataSource)
                    {
                        if (v.STATUS == "" || v.STATUS == "PENDENTE")
                        {
                            v.STATUS = "PENDENTE";
                            break;
                        }
                    }
                }
                else
                {
                    // Otherwise every row with an empty status becomes PENDENTE, and rows that
                    // already have a status keep it.
                    foreach (var v in ROTADataSource)
                    {
                        if (v.STATUS == "")
                            v.STATUS = "PENDENTE";
                    }
                }
            }
            );
        }

        public async void DATA_ToolbarItem_OnClick(object sender, EventArgs e)
        {
            // The prompt opens at DataDaRota; only OK changes the date and reloads, and cancel
            // leaves the current list as it is.
            var config = new DatePromptConfig
            {
                SelectedDate = DataDaRota,
                OkText = AppResources.Ok,
                CancelText = AppResources.Cancelar
            };
            DatePromptResult a = await UserDialogs.Instance.DatePromptAsync(config);
            if (a.Ok)
            {
                DataDaRota = a.SelectedDate;
                this.GetDataSource();
            }
        }

        async void CLIENTESListView_HandleItemTapped(object sender, ItemTappedEventArgs e)
        {
            var vm = e.Item as VisitaViewModel;

            // The row and VisitasRestantes go to the action page, and the handler waits for the
            // choice returned by that page's RotasSelectAction binding context.
            var pageAction = new Rota_SelectActionPage(vm, VisitasRestantes);

            var result = await (pageAction.BindingContext as RotasSelectAction).Result();

            switch (result)
            {
                    case RotasSelectAction.AcaoSelecionada.Pedidoneg:
                    case RotasSelectAction.AcaoSelecionada.Pedido:
                        VISITA rVisitaNeg = null;
                        SQLiteConnectionWithLock connNeg = Database.GetConnection(false);
                        // A row built from a stored visit finds it by ID_VISITA. Otherwise a
                        // PENDENTE visit dated today is made from the row's client, order and
                        // route entry; rows from the route loop always carry the ROTACLI this
                        // initializer reads.
                        using (connNeg.Lock(nameof(CLIENTESListView_HandleItemTapped)))
                            rVisitaNeg = connNeg.Find<VISITA>(vm.ID_VISITA);
                        if (rVisitaNeg == null)
                            rVisitaNeg = new VISITA
                            {
                                ID_CLIENTE = vm.ID_CLIENTE.CLIENTE_ID,
                                DATA = DateTime.Today,
                                ESTADO = "PENDENTE",
                                ORDEM = vm.ORDEM,
                                ID_ROTACLI = vm.ROTACLI_ID.ROTACLI_ID,
                                ZONA = 0
                            };
                        // The key is generated for a found visit as well as for a new one.
                        rVisitaNeg.GeneratePrimaryKey();
                        // Position is stamped only when the app has coordinates; otherwise
                        // latitude, longitude and precision keep whatever the visit already held.
                        if (Models.Sistema.App.Current.Coords != null)
                        {
                            rVisitaNeg.LATITUDE = Models.Sistema.App.Current.Coords.Latitude;
                            rVisitaNeg.LONGITUDE = Models.Sistema.App.Current.Coords.Longitude;
                            rVisitaNeg.LATLONGPREC = Models.Sistema.App.Current.Coords.Accuracy;
                        }

                        // The setting defaults to false, so the opening time is recorded unless it
                        // is turned on.
                        if (!TerminalParams.Instance.getBoolean("config_nao_registrar_data_abertura", false))
                        {
                            rVisitaNeg.DATA_ABERTURA = DateTime.Now;
                        }

                        // Pedidoneg goes to the Zonas factory. Pedido first makes this visit the
                        // current Atendimento visit, then starts the order and shows the returned
                        // message if it fails.
                        if (result == RotasSelectAction.AcaoSelecionada.Pedidoneg)
                            await new Zonas().PedidoNegFactory(rVisitaNeg, false, 1);
                        else
                        {
                            Atendimento.Instance.Visita = rVisitaNeg;
                            var retorno = await Atendimento.IniciarPedido(rVisitaNeg.ID_CLIENTE, false);
                            if (!retorno.Success)
                                await DisplayAlert(AppResources.Atencao, retorno.Message, AppResources.Ok);
                        }
                        break;
                    // VisitaAbrir and VisitaFechar do nothing in this handler.
                    case RotasSelectAction.AcaoSelecionada.VisitaAbrir:
                        break;
                    case RotasSelectAction.AcaoSelecionada.VisitaFechar:
                        break;
                    case RotasSelectAction.AcaoSelecionada.Detalhes:
                        // Opens the client's tab page for the row's client.
                        await Navigation.PushAsync(new commerce.Pages.Clientes.ClienteTabPage(vm.ID_CLIENTE.CLIENTE_ID));
                        break;
            }

            // Runs after whichever action was chosen, so the tapped row loses its highlight.
            CLIENTESListView.SelectedItem = null;
        }

        /// <summary>
        /// Adds up a fixed 20 and, for each enabled text line, the row spacing plus the measured
        /// height of one letter, then sets that as the list's fixed row height.
        /// </summary>
        private void GetRowHeight()
        {
            int heightTotal = 20;

            int setspc;
            try
            {
                // Spacing comes from the default RowSpacing of a new Grid, truncated to int.
                setspc = (int)new Grid().RowSpacing;
            }
            catch (OverflowException)
            {
                setspc = int.MaxValue;
            }
            // Indexes up to 6 can be read, so the setting array needs at least seven entries.
            // Indexes 0, 4 and 6 turn on the small text line, and indexes 1 and 2 turn on the
            // large bold line.
            var settings = TerminalParams.Instance.getBooleanArray("config_habilitar_visualizacao_das_visitas_na_rota");

            if (settings[4]
                || settings[0]
                || settings[6])
            {
                var l1 = new Label { Text = "A", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                // Example: with spacing 6, a small height of 15 and a large height of 22, both
                // lines on give 20 + 6 + 15 + 6 + 22 = 69.
                heightTotal += setspc + (int)DependencyService.Get<commerce.Helpers.TextMeter>().MeasureTextSize(l1.Text, 4000, l1.FontSize, l1.FontFamily).Height;
            }

            if (settings[2]
                || settings[1])
            {
                var l2 = new Label { Text = "A", FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) };
                heightTotal += setspc + (int)DependencyService.Get<commerce.Helpers.TextMeter>().MeasureTextSize(l2.Text, 4000, l2.FontSize, l2.FontFamily).Height;
            }

            CLIENTESListView.RowHeight = heightTotal;
        }
    }
}
