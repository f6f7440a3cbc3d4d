using commerce.Resources;
using Nextdata.Extensions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using static commerce.Util.Consts;
using commerce.Terminal;
using commerce.Common;

namespace commerce.Pages.Relatorios
{
    /// <summary>
    /// All members are static, and result is the only state kept between calls; pages are opened
    /// either through App or through the navigation service.
    /// </summary>
    public static class Relatorios
    {
        /// <summary>
        /// Holds input handed to a report between calls. GeraRelatorio_Tipo3 casts it to DateTime[]
        /// and reads [0] as the start and [1] as the end, so it must hold at least two dates before
        /// that call.
        /// </summary>
        public static object result { get; set; }

        /// <summary>
        /// Returns the stored report definitions plus the built-in ones whose server flag is on,
        /// all sorted by name. The built-in entries are only added to the returned list and are not
        /// written to the database.
        /// </summary>
        public static async Task<List<DB.RELAT>> TodosRelatorios()
        {
            // An empty RELAT table yields an empty list, and the built-in entries are appended to
            // it.
            List<DB.RELAT> Relatorios = await Util.Database.GetAsyncConnection(false).Table<DB.RELAT>().ToListAsync() ?? new List<DB.RELAT>();
            // Flag i switches on entry i of strRel, so the flags and the array must stay aligned
            // by position.
            Util.ConfigBooleanArray Relatorios_servidor = TerminalParams.Instance.getBooleanArray(cfgRelatoriosServidor);

            // Position in this array becomes the built-in report's TIPO. Reordering it changes
            // which flag enables an entry and which case GeraRelatorio takes for it.
            string[] strRel = new string[] {
                AppResources.RelClientesPositivados,
                AppResources.RelEstatisticasDeClientes,
                AppResources.RelPedidosPorCliente,
                AppResources.RelPedidosPorPeriodo,
                AppResources.RelEstatisticasDePedidos,
                AppResources.RelDesempenhoMensal,
                AppResources.RelAniversariantesDoMes,
                AppResources.RelComissaoAcumulada,
                AppResources.RelFlexAcumulado,
                AppResources.RelQuebraDePedidos,
                AppResources.RelSituacaoFinanceira
            };

            // Built-ins get Guid.Empty as RELAT_ID and their index as TIPO; for example, the
            // fourth name, RelPedidosPorPeriodo, gets TIPO 3.
            for (int i = 0; i < strRel.Length; i++) {
                if(Relatorios_servidor[i])
                    Relatorios.Add(new DB.RELAT {
                        RELAT_ID = Guid.Empty,
                        NOME = strRel[i],
                        TIPO = i
                    });
            }

            // Sorting happens after the merge, so built-in entries interleave alphabetically with
            // stored reports by NOME.
            return Relatorios.OrderBy(n => n.NOME).ToList();
        }

        /// <summary>
        /// Dispatches on TIPO. aux is used only by TIPO 4 and item only by TIPO 5, and any TIPO
        /// other than 0, 1, 3, 4, 5 or 6 throws NotImplementedException. For 3, 5 and 6 the
        /// Task&lt;Task&gt; of the async method is returned as a plain Task. Awaiting it waits for
        /// the query and page setup, not for the inner push.
        /// </summary>
        public static Task GeraRelatorio(DB.RELAT relatorio, Guid aux = default, object item = null)
        {
            switch(relatorio.TIPO)
            {
                // TIPO 0 opens the data-grid page and TIPO 1 the bar-chart page, each with a view
                // model built from the report.
                case 0: return DependencyService.Get<ViewModels.Services.INavigationService>().PushAsync(PageName.RelatorioDataGrid, new ViewModels.Relatorios.Servidor.RelatorioTipo0(relatorio));
                case 1: return DependencyService.Get<ViewModels.Services.INavigationService>().PushAsync(PageName.RelatorioGraficoBarras, new ViewModels.Relatorios.Servidor.RelatorioTipo1(relatorio));
                case 3: return GeraRelatorio_Tipo3(relatorio);
                // Uses the same page and view model type as TIPO 0, with aux passed as an extra
                // Guid; these are the reports that RelatoriosPorCliente lists.
                case 4: return DependencyService.Get<ViewModels.Services.INavigationService>().PushAsync(PageName.RelatorioDataGrid, new ViewModels.Relatorios.Servidor.RelatorioTipo0(relatorio, aux));
                case 5: return GeraRelatorio_Tipo5(relatorio, item);
                case 6: return GeraRelatorio_Tipo6(relatorio);
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Runs the query on a task-pool thread with the synchronous connection and returns only
        /// stored reports of TIPO 4, ordered by name.
        /// </summary>
        public static Task<List<DB.RELAT>> RelatoriosPorCliente()
        {
            return Task.Factory.StartNew(() => {
                Infrastructure.SQLite.SQLiteConnectionWithLock db = Util.Database.GetConnection(false);
                // The using block holds the lock named by cfgDBrelat only while the query runs,
                // and releases it even if ToList throws.
                using (db.Lock(cfgDBrelat))
                {
                    return db.Table<DB.RELAT>().Where(x => x.TIPO == 4).OrderBy(n => n.NOME).ToList();
                }
            });
        }

        /// <summary>
        /// Shows a TIPO 3 report filtered to the date range in result. Column widths come from
        /// TAM_COLS and headers from NOM_COLS, both semicolon-separated. Each RELAT_ITM row's VALOR
        /// is split the same way into one Label per cell.
        /// </summary>
        public static async Task<Task> GeraRelatorio_Tipo3(DB.RELAT R)
        {
            // Items are ordered by ID_FILT, so kept rows appear in filter-key order.
            List<DB.RELAT_ITM> rows = await Util.Database.GetAsyncConnection(false).Table<DB.RELAT_ITM>().Where(n => n.ID_RELAT == R.RELAT_ID).OrderBy(n => n.ID_FILT).ToListAsync();

            // A null result throws NullReferenceException at datas[0], and a value that is not a
            // DateTime[] throws InvalidCastException here.
            DateTime[] datas = (DateTime[])result;
            // Packs the date as year*10000 + month*100 + day, so year 1999, month 12, day 31 gives
            // 19991231; the end date below is packed the same way.
            int dataInicial = Convert.ToInt32(datas[0].Year * 10000) + Convert.ToInt32(datas[0].Month * 100) + Convert.ToInt32(datas[0].Day);
            int dataFinal = Convert.ToInt32(datas[1].Year * 10000) + Convert.ToInt32(datas[1].Month * 100) + Convert.ToInt32(datas[1].Day);

            Grid grid = new Grid
            {
                BackgroundColor = Color.Gray,
                RowSpacing = 1.5,
                ColumnSpacing = 1.5,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(1.5)
            };
            // Row 0 is the 20-unit header row; data rows are appended below it.
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            // Each width is doubled, so TAM_COLS "40;60" gives columns 80 and 120 wide.
            // double.Parse uses the current culture and throws FormatException on a segment that
            // is not a number, such as the empty one after a trailing semicolon.
            foreach (string t_col in R.TAM_COLS.Split(';'))
            {
                if (t_col == null)
                    continue;

                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = double.Parse(t_col) * 2 });
            }

            int coluna = 0;
            // Headers fill row 0 from left to right, with coluna counting the headers placed so
            // far.
            foreach (string n_col in R.NOM_COLS.Split(';'))
            {
                if (n_col == null)
                    continue;

                grid.Children.Add(new Label { Text = n_col, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White }, coluna, 0);
                coluna++;
            }

            for (int j = 0; j < rows.Count; j++)
            {
                // Both bounds are inclusive. The packed integers are converted with ToGuid and
                // compared to ID_FILT with CompareTo.
                if (rows[j].ID_FILT.CompareTo(dataInicial.ToGuid()) >= 0 && rows[j].ID_FILT.CompareTo(dataFinal.ToGuid()) <= 0)
                {
                    // Kept rows get a RowDefinition with default height, unlike the fixed 20-unit
                    // header.
                    grid.RowDefinitions.Add(new RowDefinition());
                    int k = 0;
                    // Cells go left to right, with k as the column index.
                    foreach (string valor in rows[j].VALOR.Split(';'))
                    {
                        if (valor == null)
                            continue;

                        grid.Children.Add(new Label { Text = valor }, k, j + 1);
                        k++;
                    }
                }
            }

            // The grid scrolls both ways inside this ScrollView, which is itself wrapped in a
            // vertical ScrollView that becomes the page content.
            ScrollView scroll = new ScrollView
            {
                Content = grid,
                Orientation = ScrollOrientation.Both,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            ScrollView mainScroll = new ScrollView
            {
                Content = scroll,
                Orientation = ScrollOrientation.Vertical,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The page takes the report name as its title and is pushed through App directly, not
            // through the navigation service used for TIPO 0, 1 and 4.
            Relatorio_DetalhesPage page = new Relatorio_DetalhesPage(null, null) { Title = R.NOME, Content = mainScroll };
            return ((App)Application.Current).PushAsync(page);
        }

        /// <summary>
        /// Shows a TIPO 5 report filtered by a value read from item. TAB_FILT names a type and
        /// COL_FILT a property on it, and only RELAT_ITM rows whose ID_FILT equals that property's
        /// value are kept.
        /// </summary>
        public static async Task<Task> GeraRelatorio_Tipo5(DB.RELAT R, object item)
        {
            List<DB.RELAT_ITM> rows = await Util.Database.GetAsyncConnection(false).Table<DB.RELAT_ITM>().Where(n => n.ID_RELAT == R.RELAT_ID).OrderBy(n => n.ID_FILT).ToListAsync();

            // The type name is the namespace of C_Administrador_De plus "." plus TAB_FILT.
            // Type.GetType returns null for an unknown name, and the property lookup on the next
            // line then throws, as does GetValue when COL_FILT names no public property.
            Type t = Type.GetType(C_Administrador_De.Namespace + "." + R.TAB_FILT);
            object o = t.GetRuntimeProperty(R.COL_FILT).GetValue(item);

            // The comparison uses ID_FILT.Equals(object), so the property value must be of the
            // same type as ID_FILT to match. A null value matches no row.
            rows = rows.Where(x => x.ID_FILT.Equals(o)).ToList();

            // The gray background shows through the 1.5-unit spacing and padding around the white
            // cells, which draws the borders between them.
            Grid grid = new Grid
            {
                BackgroundColor = Color.Gray,
                RowSpacing = 1.5,
                ColumnSpacing = 1.5,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(1.5)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            foreach (string t_col in R.TAM_COLS.Split(';'))
            {
                if (t_col == null)
                    continue;

                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = double.Parse(t_col) * 2 });
            }

            int i = 0;
            foreach (string n_col in R.NOM_COLS.Split(';'))
            {
                if (n_col == null)
                    continue;

                grid.Children.Add(new Label { Text = n_col, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White }, i, 0);
                i++;
            }

            // Unlike TIPO 3, every surviving item becomes a fixed 20-unit row, numbered
            // consecutively from 1.
            for (int j = 0; j < rows.Count; j++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = 20 });
                int k = 0;
                foreach (string valor in rows[j].VALOR.Split(';'))
                {
                    if (valor == null)
                        continue;

                    grid.Children.Add(new Label { Text = valor, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, k, j + 1);
                    k++;
                }
            }

            ScrollView scroll = new ScrollView
            {
                Content = grid,
                Orientation = ScrollOrientation.Both,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            ScrollView mainScroll = new ScrollView
            {
                Content = scroll,
                Orientation = ScrollOrientation.Vertical,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Relatorio_DetalhesPage page = new Relatorio_DetalhesPage(null, null) { Title = R.NOME, Content = mainScroll };
            return ((App)Application.Current).PushAsync(page);
        }

        /// <summary>
        /// Opens a page titled with the report name once the item query completes; no Content is
        /// set on it.
        /// </summary>
        public static async Task<Task> GeraRelatorio_Tipo6(DB.RELAT R)
        {
            await Util.Database.GetAsyncConnection(false).Table<DB.RELAT_ITM>().Where(n => n.ID_RELAT == R.RELAT_ID).OrderBy(n => n.ID_FILT).ToListAsync();

            Relatorio_DetalhesPage page = new Relatorio_DetalhesPage(null, null) { Title = R.NOME };
            return ((App)Application.Current).PushAsync(page);
        }

        #region GeracaoRelatoriosOffline

        /// <summary>
        /// Builds a client-by-month count of orders for the configured seller over the current and
        /// two previous calendar months, from both PEDIDO_ANT and PEDIDO. The result is shown as a
        /// four-column table. The method is synchronous and queues the push on the main thread, so
        /// it returns before the page appears.
        /// </summary>
        public static void GeraChumbado_Tipo0(DB.RELAT R)
		{
            // The seller is the first CONFIGURACAO row's id_vendedor, cast to long and converted
            // with ToGuid; First throws when the table is empty.
            Guid vendedorId = ((long) Util.Database.GetConnection().Table<DB.CONFIGURACAO>().First().id_vendedor).ToGuid();

            DateTime mesAtual, mesAnterior, mesRetrasado;
            mesAtual = mesAnterior = DateTime.Today;
            // Moves back Day - 1 days to the first of the month: on the 17th it adds -16 and lands
            // on the 1st. The other two bounds are the first of the previous month and the first
            // of the month before that.
            mesAtual = mesAtual.AddDays(-mesAtual.Day + 1);
            mesAnterior = mesAtual.AddMonths(-1);
            mesRetrasado = mesAtual.AddMonths(-2);

            Grid grid = new Grid
            {
                BackgroundColor = Color.Gray,
                RowSpacing = 1.5,
                ColumnSpacing = 1.5,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(1.5)
            };
            // Column 0 holds the client name, and columns 1 to 3 hold the current, previous and
            // earlier month.
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 250 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });

            Label lblRsocial = new Label { Text = AppResources.rsocial, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
            grid.Children.Add(lblRsocial, 0, 0);

            Label lblMesAtual = new Label { Text = AppResources.mesAtual, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
            grid.Children.Add(lblMesAtual, 1, 0);

            Label lblMesPassado = new Label { Text = AppResources.mesPassado, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
            grid.Children.Add(lblMesPassado, 2, 0);

            Label lblMesRetrasado = new Label { Text = AppResources.mesRetrasado, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
            grid.Children.Add(lblMesRetrasado, 3, 0);

            // Both order tables use the same filter: dated from mesRetrasado on, and either with
            // no seller (Guid.Empty) or with the configured id as seller or supervisor. Each query
            // runs under a lock on the object GetConnection returns.
            List<DB.PEDIDO_ANT> pedidos_ant;
            lock (Util.Database.GetConnection())
                pedidos_ant = Util.Database.GetConnection().Table<DB.PEDIDO_ANT>().Where(x => x.DATA >= mesRetrasado && (x.ID_VENDEDOR == Guid.Empty || x.ID_VENDEDOR == vendedorId || x.ID_SUPERVISOR == vendedorId)).ToList();
            List<DB.PEDIDO> pedidos;
            lock (Util.Database.GetConnection())
                pedidos = Util.Database.GetConnection().Table<DB.PEDIDO>().Where(x => x.DATA >= mesRetrasado && (x.ID_VENDEDOR == Guid.Empty || x.ID_VENDEDOR == vendedorId || x.ID_SUPERVISOR == vendedorId)).ToList();

            // A new client is always added to all three dictionaries together, with 1 in the
            // matching month and 0 in the others. The three therefore share one key set in one
            // insertion order.
            Dictionary<Guid, int> atual = new Dictionary<Guid, int>();
            Dictionary<Guid, int> mesPassado = new Dictionary<Guid, int>();
            Dictionary<Guid, int> mesRetrasadoDic = new Dictionary<Guid, int>();
            
            foreach (var n in pedidos_ant)
            {
                // Each order goes to the first bucket its date reaches: on or after mesAtual,
                // otherwise on or after mesAnterior, otherwise the earliest month.
                if (n.DATA >= mesAtual)
                    if (atual.ContainsKey(n.ID_CLIENTE))
                        atual[n.ID_CLIENTE] += 1;
                    else {
                        // Because keys go into all three dictionaries at once, the ContainsKey
                        // check on any one of them tells whether the client is known to all of
                        // them.
                        atual.Add(n.ID_CLIENTE, 1);
                        mesPassado.Add(n.ID_CLIENTE, 0);
                        mesRetrasadoDic.Add(n.ID_CLIENTE, 0);
                    }
                else if (n.DATA >= mesAnterior)
                    if (mesPassado.ContainsKey(n.ID_CLIENTE))
                        mesPassado[n.ID_CLIENTE] += 1;
                    else
                    {
                        atual.Add(n.ID_CLIENTE, 0);
                        mesPassado.Add(n.ID_CLIENTE, 1);
                        mesRetrasadoDic.Add(n.ID_CLIENTE, 0);
                    }
                else
                    if (mesRetrasadoDic.ContainsKey(n.ID_CLIENTE))
                        mesRetrasadoDic[n.ID_CLIENTE] += 1;
                    else
                    {
                        atual.Add(n.ID_CLIENTE, 0);
                        mesPassado.Add(n.ID_CLIENTE, 0);
                        mesRetrasadoDic.Add(n.ID_CLIENTE, 1);
                    }

            }

                
            // Current orders are tallied into the same dictionaries, so a client's counts sum both
            // tables; 2 archived orders and 1 current order this month show 3.
            foreach (var n in pedidos)
            {
                if (n.DATA >= mesAtual)
                    if (atual.ContainsKey(n.ID_CLIENTE))
                        atual[n.ID_CLIENTE] += 1;
                    else {
                        atual.Add(n.ID_CLIENTE, 1);
                        mesPassado.Add(n.ID_CLIENTE, 0);
                        mesRetrasadoDic.Add(n.ID_CLIENTE, 0);
                    }
                else if (n.DATA >= mesAnterior)
                    if (mesPassado.ContainsKey(n.ID_CLIENTE))
                        mesPassado[n.ID_CLIENTE] += 1;
                    else
                    {
                        atual.Add(n.ID_CLIENTE, 0);
                        mesPassado.Add(n.ID_CLIENTE, 1);
                        mesRetrasadoDic.Add(n.ID_CLIENTE, 0);
                    }
                else
                    if (mesRetrasadoDic.ContainsKey(n.ID_CLIENTE))
                        mesRetrasadoDic[n.ID_CLIENTE] += 1;
                    else
                    {
                        atual.Add(n.ID_CLIENTE, 0);
                        mesPassado.Add(n.ID_CLIENTE, 0);
                        mesRetrasadoDic.Add(n.ID_CLIENTE, 1);
                    }

            }
                

            // The loop walks the three enumerators in lockstep and reads the client key from atual
            // only. It relies on the matching insertion order set up above to pair each client's
            // three counts.
            var enumAtual = atual.GetEnumerator();
            var enumMesPassado = mesPassado.GetEnumerator();
            var enumMesRetrasado = mesRetrasadoDic.GetEnumerator();

            int linha = 1;

            // The lock is held for the whole loop, during which each row looks up its client by
            // key.
            lock (Util.Database.GetConnection())
                while (enumAtual.MoveNext() && enumMesPassado.MoveNext() && enumMesRetrasado.MoveNext())
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

                    // Get throws when no CLIENTE row has this key, which ends the report with an
                    // exception.
                    var cli = Util.Database.GetConnection().Get<DB.CLIENTE>((object)enumAtual.Current.Key);
                    grid.Children.Add(new Label { Text = cli.RSOCIAL, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 0, linha);
                    // A zero count is shown as N/D instead of 0.
                    grid.Children.Add(new Label { Text = enumAtual.Current.Value != 0 ? enumAtual.Current.Value.ToString() : "N/D", VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 1, linha);
                    grid.Children.Add(new Label { Text = enumMesPassado.Current.Value != 0 ? enumMesPassado.Current.Value.ToString() : "N/D", VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 2, linha);
                    grid.Children.Add(new Label { Text = enumMesRetrasado.Current.Value != 0 ? enumMesRetrasado.Current.Value.ToString() : "N/D", VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 3, linha);

                    linha++;
                }

            ScrollView scroll = new ScrollView
            {
                Content = grid,
                Orientation = ScrollOrientation.Both,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            ScrollView mainScroll = new ScrollView
            {
                Content = scroll,
                Orientation = ScrollOrientation.Vertical,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Relatorio_DetalhesPage page = new Relatorio_DetalhesPage(null, null) { Title = R.NOME, Content = mainScroll };

            // The push is queued on the main thread and its Task is not observed, so this method
            // has already returned when the page is shown.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                ((App)Application.Current).PushAsync(page);
                return;
            });
		}

		/// <summary>
		/// Builds a summary of client activity for the configured seller. It shows the total number
		/// of clients, the value from the SQL query below, the distinct clients with orders in each
		/// of the three months, and each of those values divided by the total. The seller, date
		/// bounds and order queries match GeraChumbado_Tipo0.
		/// </summary>
		public static void GeraChumbado_Tipo1(DB.RELAT R)
		{
            Guid vendedorId = ((long)Util.Database.GetConnection().Table<DB.CONFIGURACAO>().First().id_vendedor).ToGuid();

            DateTime mesAtual, mesAnterior, mesRetrasado;
            mesAtual = mesAnterior = DateTime.Today;
            mesAtual = mesAtual.AddDays(-mesAtual.Day + 1);
            mesAnterior = mesAtual.AddMonths(-1);
            mesRetrasado = mesAtual.AddMonths(-2);

            Grid grid = new Grid
            {
                BackgroundColor = Color.Gray,
                RowSpacing = 1.5,
                ColumnSpacing = 1.5,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(1.5)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            // Two columns: caption text on the left and a right-aligned number on the right.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });

            Label lblData = new Label { Text = AppResources.Data, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
            grid.Children.Add(lblData, 0, 0);

            Label lblValor = new Label { Text = AppResources.valor, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
            grid.Children.Add(lblValor, 1, 0);
                

            List<DB.PEDIDO_ANT> pedidos_ant;
            lock (Util.Database.GetConnection())
                pedidos_ant = Util.Database.GetConnection().Table<DB.PEDIDO_ANT>().Where(x => x.DATA >= mesRetrasado && (x.ID_VENDEDOR == Guid.Empty || x.ID_VENDEDOR == vendedorId || x.ID_SUPERVISOR == vendedorId)).ToList();
            List<DB.PEDIDO> pedidos;
            lock (Util.Database.GetConnection())
                pedidos = Util.Database.GetConnection().Table<DB.PEDIDO>().Where(x => x.DATA >= mesRetrasado && (x.ID_VENDEDOR == Guid.Empty || x.ID_VENDEDOR == vendedorId || x.ID_SUPERVISOR == vendedorId)).ToList();

            // Here each dictionary gets keys only for its own month, so its Count is the number of
            // distinct clients with at least one order in that month.
            Dictionary<Guid, int> atual = new Dictionary<Guid, int>();
            Dictionary<Guid, int> mesPassado = new Dictionary<Guid, int>();
            Dictionary<Guid, int> mesRetrasadoDic = new Dictionary<Guid, int>();

            // The query runs four inner SELECTs over pedido_ant and pedido, each with its own
            // date, seller and supervisor parameters. The outer result is ordered descending and
            // limited to one row, at an offset taken from a COUNT divided by 10.
            string query = "SELECT (SUM(pIt.valor))/pIt.qtd as max FROM pedido_ant p INNER JOIN pedido_itm_ant pIt ON p.id_pedido = pIt.id_pedido WHERE p.id_pedido = (SELECT p.id_pedido FROM pedido_ant p WHERE (p.data >= ? AND p.data <= getdate() AND (p.id_vendedor = '00000000-0000-0000-0000-000000000000' OR p.id_vendedor = ? OR p.id_supervisor = ?))) UNION SELECT (SUM(pIt.valor))/pIt.qtd as MAX FROM pedido p INNER JOIN pedido_itm pIt ON p.id_pedido = pIt.id_pedido WHERE p.id_pedido = (SELECT p.id_pedido FROM pedido p WHERE (p.data >= ? AND p.data <= getdate() AND (p.id_vendedor = '00000000-0000-0000-0000-000000000000' OR p.id_vendedor = ? OR p.id_supervisor = ?))) ORDER BY MAX DESC LIMIT 1 OFFSET(SELECT COUNT(p.id_pedido)/10 FROM pedido_ant p INNER JOIN pedido_itm_ant pIt ON p.id_pedido = pIt.id_pedido WHERE p.id_pedido = (SELECT p.id_pedido FROM pedido_ant p WHERE (p.data >= ? AND p.data <= getdate() AND (p.id_vendedor = '00000000-0000-0000-0000-000000000000' OR p.id_vendedor = ? OR p.id_supervisor = ?))) UNION SELECT(SUM(pIt.valor))/ pIt.qtd as MAX FROM pedido p INNER JOIN pedido_itm pIt ON p.id_pedido = pIt.id_pedido WHERE p.id_pedido = (SELECT p.id_pedido FROM pedido p WHERE (p.data >= ? AND p.data <= getdate() AND (p.id_vendedor = '00000000-0000-0000-0000-000000000000' OR p.id_vendedor = ? OR p.id_supervisor = ?))))";

            int max = 0;
            // The twelve positional arguments bind in order as four (mesRetrasado, vendedorId,
            // vendedorId) triples, one per inner SELECT. ExecuteScalar<int> converts the first
            // column of the first row.
            lock (Util.Database.GetConnection())
                max = Util.Database.GetConnection().ExecuteScalar<int>(query, mesRetrasado, vendedorId, vendedorId, mesRetrasado, vendedorId, vendedorId, mesRetrasado, vendedorId, vendedorId, mesRetrasado, vendedorId, vendedorId);

            // A client with three current-month orders and one from the previous month adds 1 to
            // atual.Count and 1 to mesPassado.Count.
            foreach (var n in pedidos_ant)
            {
                if (n.DATA >= mesAtual)
                    if (atual.ContainsKey(n.ID_CLIENTE))
                        atual[n.ID_CLIENTE] += 1;
                    else
                        atual.Add(n.ID_CLIENTE, 1);
                else if (n.DATA >= mesAnterior)
                    if (mesPassado.ContainsKey(n.ID_CLIENTE))
                        mesPassado[n.ID_CLIENTE] += 1;
                    else
                        mesPassado.Add(n.ID_CLIENTE, 1);
                else
                    if (mesRetrasadoDic.ContainsKey(n.ID_CLIENTE))
                        mesRetrasadoDic[n.ID_CLIENTE] += 1;
                    else
                        mesRetrasadoDic.Add(n.ID_CLIENTE, 1);
            }


            foreach (var n in pedidos)
            {
                if (n.DATA >= mesAtual)
                    if (atual.ContainsKey(n.ID_CLIENTE))
                        atual[n.ID_CLIENTE] += 1;
                    else
                        atual.Add(n.ID_CLIENTE, 1);
                else if (n.DATA >= mesAnterior)
                    if (mesPassado.ContainsKey(n.ID_CLIENTE))
                        mesPassado[n.ID_CLIENTE] += 1;
                    else
                        mesPassado.Add(n.ID_CLIENTE, 1);
                else
                    if (mesRetrasadoDic.ContainsKey(n.ID_CLIENTE))
                        mesRetrasadoDic[n.ID_CLIENTE] += 1;
                    else
                        mesRetrasadoDic.Add(n.ID_CLIENTE, 1);
            }


            // Counts every CLIENTE row, not only this seller's clients; it is stored as a double
            // so the ratios below divide in floating point.
            double clientesTotais = 0;
            lock (Util.Database.GetConnection())
                clientesTotais = Util.Database.GetConnection().Table<DB.CLIENTE>().Count();

            // Rows 1 to 9 are fixed: total clients, the query value, the three monthly counts,
            // then the query value and the three monthly counts each divided by the total.
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            grid.Children.Add(new Label { Text = AppResources.totalClientes, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 0, 1);
            grid.Children.Add(new Label { Text = clientesTotais.ToString(), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.End }, 1, 1);

            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            grid.Children.Add(new Label { Text = AppResources.clientesAtivos, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 0, 2);
            // The query value appears under the clientesAtivos caption, both here and as the
            // numerator in row 6.
            grid.Children.Add(new Label { Text = max.ToString(), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.End }, 1, 2);

            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            grid.Children.Add(new Label { Text = string.Concat(" * ", AppResources.mesAtual), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 0, 3);
            grid.Children.Add(new Label { Text = atual.Count.ToString(), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.End }, 1, 3);

            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            grid.Children.Add(new Label { Text = string.Concat(" * ", AppResources.mesPassado), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 0, 4);
            grid.Children.Add(new Label { Text = mesPassado.Count.ToString(), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.End }, 1, 4);

            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            grid.Children.Add(new Label { Text = string.Concat(" * ", AppResources.mesRetrasado), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 0, 5);
            grid.Children.Add(new Label { Text = mesRetrasadoDic.Count.ToString(), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.End }, 1, 5);

            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            grid.Children.Add(new Label { Text = AppResources.clientesAtivos, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 0, 6);
            // Ratios are formatted with cSingleDecimalPlace. An empty CLIENTE table makes the
            // divisor 0, which for doubles yields infinity or NaN instead of an exception.
            grid.Children.Add(new Label { Text = (double.Parse(max.ToString()) / double.Parse(clientesTotais.ToString())).ToString(cSingleDecimalPlace), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.End }, 1, 6);

            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            grid.Children.Add(new Label { Text = string.Concat(" * ", AppResources.mesAtual), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 0, 7);
            // With 12 clients active this month out of 40, this cell holds 12 / 40 = 0.3 before
            // formatting.
            grid.Children.Add(new Label { Text = (double.Parse(atual.Count.ToString()) / double.Parse(clientesTotais.ToString())).ToString(cSingleDecimalPlace), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.End }, 1, 7);

            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            grid.Children.Add(new Label { Text = string.Concat(" * ", AppResources.mesPassado), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 0, 8);
            grid.Children.Add(new Label { Text = (double.Parse(mesPassado.Count.ToString()) / double.Parse(clientesTotais.ToString())).ToString(cSingleDecimalPlace), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.End }, 1, 8);

            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            grid.Children.Add(new Label { Text = string.Concat(" * ", AppResources.mesRetrasado), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White }, 0, 9);
            grid.Children.Add(new Label { Text = (double.Parse(mesRetrasadoDic.Count.ToString()) / double.Parse(clientesTotais.ToString())).ToString(cSingleDecimalPlace), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.End }, 1, 9);

            ScrollView scroll = new ScrollView
            {
                Content = grid,
                Orientation = ScrollOrientation.Both,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            ScrollView mainScroll = new ScrollView
            {
                Content = scroll,
                Orientation = ScrollOrientation.Vertical,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Relatorio_DetalhesPage page = new Relatorio_DetalhesPage(null, null) { Title = R.NOME, Content = mainScroll };

            // As in GeraChumbado_Tipo0, the push is queued on the main thread and not awaited.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                ((App)Application.Current).PushAsync(page);
                return;
            });
		}
		#endregion
	}
}
