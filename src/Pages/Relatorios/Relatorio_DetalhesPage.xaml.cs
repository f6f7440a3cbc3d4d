/*
 * Builds a report screen whose content depends on the numeric type of the report passed in.
 * montaRelatorio switches on that type, reads orders, customers and contacts from the local SQLite
 * connection, groups or sums them in memory, and swaps the page Content for a grid of labels
 * wrapped in a horizontal ScrollView inside a vertical one. selecionaCliente and selecionaFiltro
 * open a modal BuscaPage, store the pick in a field, and rerun montaRelatorio with the report
 * saved in R. The status and date tap handlers share the filter fields status, dataSelected, dtIni
 * and dtFim, so each handler's query respects the filter the other one set. Both handlers then
 * call mudaGridPedidos, which rebuilds the order grid and total inside the content StackLayout.
 * That layout and the cliente field must already be set before either handler runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using aka;
using commerce.DB;
using commerce.Infrastructure.SQLite;
using commerce.Resources;
using commerce.Util;
using Nextdata.Extensions;
using Nextdata.Extensions.Tasks;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Relatorios
{
	public partial class Relatorio_DetalhesPage : ContentPage
	{
		/// <summary>
		/// Assigned in the date-range report from a runtime lookup of the name "DATA" on
		/// PedidoGeral; nothing in this class reads it back.
		/// </summary>
		PropertyInfo piOrderByVetor;

		/// <summary>
		/// Collects every order of one calendar day as parallel lists. Index i of VALOR, SITUACAO,
		/// CODIGO and CLIENTE all describe the same order, so every append must touch all four
		/// lists together. The display loop uses CLIENTE.Count as the length and indexes the other
		/// lists with the same i.
		/// </summary>
		public class PedidoGeral
		{
			public DateTime DATA;
			public List<decimal> VALOR;
			public List<string> SITUACAO;
			public List<string> CODIGO;
			public List<string> CLIENTE;
		}

		/// <summary>
		/// Row shape for the distinct-customer query in the summary report. That query selects only
		/// CLIENTE_ID, so PEDIDOS keeps its default, and only the number of rows returned is used.
		/// </summary>
		public class Item
		{
			public long CLIENTE_ID { get; set; }
			public int PEDIDOS { get; set; }
		}

		public CLIENTE setCliente;

		/// <summary>
		/// Only loads the XAML layout. The report itself is built by a separate call to
		/// montaRelatorio, which sets the title and content.
		/// </summary>
		public Relatorio_DetalhesPage(RELAT r = null, CLIENTE c = null)
		{
			InitializeComponent();
		}


		/// <summary>
		/// Customer whose orders the status and date handlers query. It is set by selecionaCliente
		/// and must be non-null before those handlers run, because their filters read
		/// cliente.CLIENTE_ID.
		/// </summary>
		CLIENTE cliente;
		/// <summary>
		/// Current order-status filter, or null for no status filter. It is written by
		/// SITUACAO_OnTapped and read by DATA_OnTapped, so a date change keeps the chosen status.
		/// </summary>
		TPPEDIDOSTATUS status;
		
		/// <summary>
		/// Last value returned by the picker in selecionaFiltro, kept as a plain object.
		/// </summary>
		object item;

		/// <summary>
		/// True while dtIni and dtFim hold an active date range. It is written by DATA_OnTapped and
		/// read by SITUACAO_OnTapped.
		/// </summary>
		bool dataSelected = false;
		/// <summary>
		/// Outer scroll view that mudaGridPedidos last added to content. It is kept so the next
		/// rebuild can remove exactly this view before adding its replacement.
		/// </summary>
		ScrollView ScrollVerticalgridPedidos;
		/// <summary>
		/// Vertical stack created in the date-range report. mudaGridPedidos removes its old
		/// children from it and adds new ones, so it must exist before that method runs.
		/// </summary>
		StackLayout content;
		/// <summary>
		/// Half-open range used as DATA &gt;= dtIni and DATA &lt; dtFim. dtFim is one day past the
		/// last day picked, so that whole day is included.
		/// </summary>
		DateTime dtIni, dtFim;
		/// <summary>
		/// Order list last shown by mudaGridPedidos. The handlers overwrite it before each rebuild.
		/// </summary>
		List<PEDIDO_ANT> pedidosPorCli;
		Grid gridPedidos;
		/// <summary>
		/// Total label placed under the grid. It is kept so a rebuild can remove it together with
		/// the grid.
		/// </summary>
		Label lbTotal;

		/// <summary>
		/// Holds the argument of the last montaRelatorio call. selecionaCliente and selecionaFiltro
		/// pass it back in to rebuild the same report after a pick.
		/// </summary>
		RELAT R;

		/// <summary>
		/// Builds one report chosen by Re.TIPO and installs it as the page Content. It returns
		/// false only for type 2 and throws for type 8. Types 5 and any unlisted type leave Content
		/// as it was and still return true. Type 3 awaits a modal date picker first; if the picker
		/// yields null, nothing is replaced but the result is still true.
		/// </summary>
		public async Task<bool> montaRelatorio(RELAT Re)
		{
			// Stored before the switch so later picker callbacks can rebuild with the same report
			// even if a branch throws.
			R = Re;
			var dbs = Database.GetConnection();

			Title = R.NOME;

			switch (R.TIPO)
			{
				// Customer activity summary: how many distinct customers ordered in each of the
				// last three calendar months, as counts and as fractions of all customers.
				case 1:
				{
					// The stored seller id is a long. ToGuid turns it into the Guid form used by
					// the seller and supervisor columns of the order tables.
					var piva = Terminal.TerminalParams.Instance.getLong(BaseConstants.VENDEDOR_ID);

					var VENDEDOR_ID = piva.ToGuid();

					DateTime dFim = DateTime.Today;
					// Subtracting Day-1 days gives the first day of the current month at midnight.
					// For example, on the 17th, AddDays(-17 + 1) moves back 16 days to the 1st.
					DateTime d1 = dFim.AddDays(-dFim.Day + 1);
					// d2 is the first day of the previous month and d3 the first day of the month
					// before that. Together with d1 they mark the three month boundaries used to
					// bucket orders.
					DateTime d2 = d1.AddMonths(-1);
					DateTime d3 = d1.AddMonths(-2);


					// The gray background shows through the 1.5 row and column spacing and the
					// padding, which draws the lines between the white and blue cells.
					Grid gridResumoPedidos = new Grid { BackgroundColor = Color.Gray, RowSpacing = 1.5, ColumnSpacing = 1.5, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, Padding = 1.5 };

					// Row 0 is the blue header. Column 0 holds the row caption and column 1 the
					// number.
					gridResumoPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
					gridResumoPedidos.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
					gridResumoPedidos.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });
					Label lbData = new Label { Text = AppResources.Data, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridResumoPedidos.Children.Add(lbData, 0, 0);
					Label lbqtd = new Label { Text = AppResources.valor, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridResumoPedidos.Children.Add(lbqtd, 1, 0);

					// Declared outside the lock so the results remain usable after the lock is
					// released.
					List<PEDIDO_ANT> tmpPedAntCount;
					List<PEDIDO> tmpPedCount;
					int count;
					// The three reads run under the connection lock so they see the tables
					// together.
					using (dbs.Lock())
					{
						// Orders from d3 onward where this seller or supervisor matches. Orders
						// whose seller is Guid.Empty are also included, so orders with no seller
						// count for every seller.
						tmpPedAntCount = dbs.Table<PEDIDO_ANT>().Where(x => (x.DATA >= d3) && ((x.ID_VENDEDOR == Guid.Empty) || (x.ID_VENDEDOR == VENDEDOR_ID) || (x.ID_SUPERVISOR == VENDEDOR_ID))).ToList();
						tmpPedCount = dbs.Table<PEDIDO>().Where(x => (x.DATA >= d3) && ((x.ID_VENDEDOR == Guid.Empty) || (x.ID_VENDEDOR == VENDEDOR_ID) || (x.ID_SUPERVISOR == VENDEDOR_ID))).ToList();

						// GROUP BY CLIENTE_ID collapses contacts to one row per customer, so the
						// row count is the number of distinct customers with a contact for this
						// seller.
						string query = "SELECT CLIENTE_ID FROM CONTATO WHERE ID_VENDEDOR =? GROUP BY CLIENTE_ID";
						count = dbs.Query<Item>(query, VENDEDOR_ID).Count;
					}

					// Each dictionary maps a customer id to its order count in one month. Only
					// .Count is shown later, so the value is the number of distinct customers,
					// however many orders each placed.
					Dictionary<Guid, int> cliAtual = new Dictionary<Guid, int>();
					Dictionary<Guid, int> cliPassado = new Dictionary<Guid, int>();
					Dictionary<Guid, int> cliRetrasado = new Dictionary<Guid, int>();

					foreach (var ped in tmpPedAntCount)
					{
						// The month boundaries are midnight of the 1st, so an order at any time on
						// the 1st falls in that month. Orders before d2 land in the oldest bucket,
						// which the query has already bounded at d3.
						if (ped.DATA >= d1)
						{
							if (cliAtual.ContainsKey(ped.ID_CLIENTE))
							{
								cliAtual[ped.ID_CLIENTE] += 1;
							}
							else
							{
								cliAtual.Add(ped.ID_CLIENTE, 1);
							}
						}
						else if (ped.DATA >= d2)
						{
							if (cliPassado.ContainsKey(ped.ID_CLIENTE))
							{
								cliPassado[ped.ID_CLIENTE] += 1;
							}
							else
							{
								cliPassado.Add(ped.ID_CLIENTE, 1);
							}
						}
						else
						{
							if (cliRetrasado.ContainsKey(ped.ID_CLIENTE))
							{
								cliRetrasado[ped.ID_CLIENTE] += 1;
							}
							else
							{
								cliRetrasado.Add(ped.ID_CLIENTE, 1);
							}
						}

					}

					// Same bucketing for the second table, using the same dictionaries. A customer
					// with orders in both tables in one month is still counted once for that
					// month.
					foreach (var ped in tmpPedCount)
					{
						if (ped.DATA >= d1)
						{
							if (cliAtual.ContainsKey(ped.ID_CLIENTE))
							{
								cliAtual[ped.ID_CLIENTE] += 1;
							}
							else
							{
								cliAtual.Add(ped.ID_CLIENTE, 1);
							}
						}
						else if (ped.DATA >= d2)
						{
							if (cliPassado.ContainsKey(ped.ID_CLIENTE))
							{
								cliPassado[ped.ID_CLIENTE] += 1;
							}
							else
							{
								cliPassado.Add(ped.ID_CLIENTE, 1);
							}
						}
						else
						{
							if (cliRetrasado.ContainsKey(ped.ID_CLIENTE))
							{
								cliRetrasado[ped.ID_CLIENTE] += 1;
							}
							else
							{
								cliRetrasado.Add(ped.ID_CLIENTE, 1);
							}
						}

					}


					// Counts every CLIENTE row, with no seller filter. This value is the
					// denominator for the fractions below.
					var qtTotCli = dbs.Table<CLIENTE>().Count();


					// Each data row adds a RowDefinition and then a caption label in column 0 and
					// a right-aligned value in column 1. Rows 1 and 2 show the totals, rows 3 to 5
					// the monthly counts, and rows 6 to 9 the fractions.
					gridResumoPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val7 = gridResumoPedidos.Children;
					Label label = new Label
					{
						Text = AppResources.totalClientes,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val7.Add(label, 0, 1);
					Grid.IGridList<View> val8 = gridResumoPedidos.Children;
					Label label2 = new Label
					{
						Text = qtTotCli.ToString(),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val8.Add(label2, 1, 1);
					gridResumoPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val9 = gridResumoPedidos.Children;
					Label label3 = new Label
					{
						Text = AppResources.clientesAtivos,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val9.Add(label3, 0, 2);
					Grid.IGridList<View> val10 = gridResumoPedidos.Children;
					Label label4 = new Label
					{
						Text = count.ToString(),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val10.Add(label4, 1, 2);
					gridResumoPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val11 = gridResumoPedidos.Children;
					// Caption is a fixed prefix from Farm.Str followed by the localized month
					// name. The same prefix is reused for the three monthly count rows and the
					// three fraction rows.
					Label label5 = new Label
					{
						Text = Farm.Str(203) + AppResources.mesAtual,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val11.Add(label5, 0, 3);
					Grid.IGridList<View> val12 = gridResumoPedidos.Children;
					Label label6 = new Label
					{
						Text = cliAtual.Count.ToString(),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val12.Add(label6, 1, 3);
					gridResumoPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val13 = gridResumoPedidos.Children;
					Label label7 = new Label
					{
						Text = Farm.Str(203) + AppResources.mesPassado,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val13.Add(label7, 0, 4);
					Grid.IGridList<View> val14 = gridResumoPedidos.Children;
					Label label8 = new Label
					{
						Text = cliPassado.Count.ToString(),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val14.Add(label8, 1, 4);
					gridResumoPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val15 = gridResumoPedidos.Children;
					Label label9 = new Label
					{
						Text = Farm.Str(203) + AppResources.mesRetrasado,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val15.Add(label9, 0, 5);
					Grid.IGridList<View> val16 = gridResumoPedidos.Children;
					Label label10 = new Label
					{
						Text = cliRetrasado.Count.ToString(),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val16.Add(label10, 1, 5);
					gridResumoPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val17 = gridResumoPedidos.Children;
					Label label11 = new Label
					{
						Text = AppResources.clientesAtivos,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val17.Add(label11, 0, 6);
					Grid.IGridList<View> val18 = gridResumoPedidos.Children;
					// double.Parse of each integer's text turns both counts into doubles, so this
					// is not integer division: 12 of 48 prints 0.25, not 0. With no CLIENTE rows
					// the double division gives NaN or Infinity instead of throwing. The number is
					// printed unformatted, in the current culture.
					Label label12 = new Label
					{
						Text = double.Parse(count.ToString()) / double.Parse(qtTotCli.ToString()) + "",
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val18.Add(label12, 1, 6);
					gridResumoPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val19 = gridResumoPedidos.Children;
					Label label13 = new Label
					{
						Text = Farm.Str(203) + AppResources.mesAtual,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val19.Add(label13, 0, 7);
					Grid.IGridList<View> val20 = gridResumoPedidos.Children;
					// Fraction of all customers who ordered in the current month. For example, 6
					// distinct customers out of 48 prints 0.125.
					Label label14 = new Label
					{
						Text = double.Parse(cliAtual.Count.ToString()) / double.Parse(qtTotCli.ToString()) + "",
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val20.Add(label14, 1, 7);
					gridResumoPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val21 = gridResumoPedidos.Children;
					Label label15 = new Label
					{
						Text = Farm.Str(203) + AppResources.mesPassado,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val21.Add(label15, 0, 8);
					Grid.IGridList<View> val22 = gridResumoPedidos.Children;
					Label label16 = new Label
					{
						Text = double.Parse(cliPassado.Count.ToString()) / double.Parse(qtTotCli.ToString()) + "",
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val22.Add(label16, 1, 8);
					gridResumoPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val23 = gridResumoPedidos.Children;
					Label label17 = new Label
					{
						Text = Farm.Str(203) + AppResources.mesRetrasado,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val23.Add(label17, 0, 9);
					Grid.IGridList<View> val24 = gridResumoPedidos.Children;
					Label label18 = new Label
					{
						Text = double.Parse(cliRetrasado.Count.ToString()) / double.Parse(qtTotCli.ToString()) + "",
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val24.Add(label18, 1, 9);
					// The grid goes inside a horizontal scroll view, which goes inside a vertical
					// one, so wide and long tables can both be scrolled. Every branch below wraps
					// its grid the same way.
					ScrollView val25 = new ScrollView
					{
						Content = gridResumoPedidos,
						Orientation = ScrollOrientation.Horizontal,
						BackgroundColor = Color.White,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					ScrollView val26 = new ScrollView
					{
						Content = val25,
						Orientation = ScrollOrientation.Vertical,
						BackgroundColor = Color.White,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					Content = val26;
					break;
				}

				// Signals the caller with false and leaves the page content unchanged.
				case 2:
					return false;

				// Orders in a chosen date range from all three order tables, grouped by calendar
				// day.
				case 3:
				{
					var selecionaData = new SelecionaDataPage();
					// Wrapping the picker in a NavigationPage gives the modal its own navigation
					// bar. Result() is awaited to get the chosen value once the picker finishes.
					await Navigation.PushModalAsync(new NavigationPage(selecionaData));

					object Item = await selecionaData.Result();
					// A null result, such as a cancelled picker, skips the whole rebuild and
					// leaves the previous content in place.
					if (Item != null)
					{
						// This StackLayout is stored in the content field, which mudaGridPedidos
						// later uses. Only this branch creates it.
						content = new StackLayout { BackgroundColor = Color.White, Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

						// Each query has a half-open range bound to start and end plus one day.
						// Picking the 10th through the 12th binds the end as midnight of the 13th,
						// so an order at 23:59 on the 12th is included.
						string sqlPedAnt = "SELECT * FROM PEDIDO_ANT WHERE DATA >= ? AND DATA < ?";
						string sqlPed = "SELECT * FROM PEDIDO WHERE DATA >= ? AND DATA < ?";
						string sqlPedPnd = "SELECT * FROM PEDIDO_PND WHERE DATA >= ? AND DATA < ?";

						piOrderByVetor = typeof(PedidoGeral).GetRuntimeProperty("DATA");

						// The picker's result is cast to a two-element array: index 0 is the first
						// day and index 1 the last day.
						DateTime[] periodo = (DateTime[])Item;
						List<PEDIDO_ANT> pedidosAnt = dbs.Query<PEDIDO_ANT>(sqlPedAnt, periodo[0], periodo[1].AddDays(1));
						List<PEDIDO> pedidos = dbs.Query<PEDIDO>(sqlPed, periodo[0], periodo[1].AddDays(1));
						List<PEDIDO_PND> pedidosPnd = dbs.Query<PEDIDO_PND>(sqlPedPnd, periodo[0], periodo[1].AddDays(1));

						// Keyed by DATA.Date, with the time removed, so all orders of one day
						// share a bucket regardless of which table they came from.
						Dictionary<DateTime, PedidoGeral> pedidosPorData = new Dictionary<DateTime, PedidoGeral>();

						foreach (var ped in pedidosAnt)
						{
							PedidoGeral pg;
							// A bucket is created with all four lists empty the first time a day
							// is seen. Later orders of that day append to it.
							if (!pedidosPorData.TryGetValue(ped.DATA.Date, out pg))
							{
								pg = new PedidoGeral { DATA = ped.DATA.Date, SITUACAO = new List<string>(), CLIENTE = new List<string>(), CODIGO = new List<string>(), VALOR = new List<decimal>() };
								pedidosPorData.Add(ped.DATA.Date, pg);
							}
							// Find returns null when no status row has that key. In that case the
							// localized "outros" text is shown instead. The customer lookup below
							// falls back the same way. Each order costs two extra lookups.
							var situacao = dbs.Find<TPPEDIDOSTATUS>(ped.ID_TPPEDIDOSTATUS);
							pg.SITUACAO.Add(situacao != null ? situacao.DESCRICAO : AppResources.outros);
							var cli = dbs.Find<CLIENTE>(ped.ID_CLIENTE);
							pg.CLIENTE.Add(cli != null ? cli.NOME : AppResources.outros);
							pg.CODIGO.Add(ped.CODIGO);
							pg.VALOR.Add(ped.VALOR_TOTAL);
						}

						// Same grouping for the second table, appended into the same day buckets.
						foreach (var ped in pedidos)
						{
							PedidoGeral pg;
							if (!pedidosPorData.TryGetValue(ped.DATA.Date, out pg))
							{
								pg = new PedidoGeral { DATA = ped.DATA.Date, SITUACAO = new List<string>(), CLIENTE = new List<string>(), CODIGO = new List<string>(), VALOR = new List<decimal>() };
								pedidosPorData.Add(ped.DATA.Date, pg);
							}
							var situacao = dbs.Find<TPPEDIDOSTATUS>(ped.ID_TPPEDIDOSTATUS);
							pg.SITUACAO.Add(situacao != null ? situacao.DESCRICAO : AppResources.outros);
							var cli = dbs.Find<CLIENTE>(ped.ID_CLIENTE);
							pg.CLIENTE.Add(cli != null ? cli.NOME : AppResources.outros);
							pg.CODIGO.Add(ped.CODIGO);
							pg.VALOR.Add(ped.VALOR_TOTAL);
						}

						// Same grouping for the third table. A day may therefore mix orders from
						// all three sources.
						foreach (var ped in pedidosPnd)
						{
							PedidoGeral pg;
							if (!pedidosPorData.TryGetValue(ped.DATA.Date, out pg))
							{
								pg = new PedidoGeral { DATA = ped.DATA.Date, SITUACAO = new List<string>(), CLIENTE = new List<string>(), CODIGO = new List<string>(), VALOR = new List<decimal>() };
								pedidosPorData.Add(ped.DATA.Date, pg);
							}
							var situacao = dbs.Find<TPPEDIDOSTATUS>(ped.ID_TPPEDIDOSTATUS);
							pg.SITUACAO.Add(situacao != null ? situacao.DESCRICAO : AppResources.outros);
							var cli = dbs.Find<CLIENTE>(ped.ID_CLIENTE);
							pg.CLIENTE.Add(cli != null ? cli.NOME : AppResources.outros);
							pg.CODIGO.Add(ped.CODIGO);
							pg.VALOR.Add(ped.VALOR_TOTAL);
						}

						// Five columns: day, value, status, code and customer name, in that order,
						// matching the PedidoGeral lists.
						Grid gridPedidosData = new Grid { BackgroundColor = Color.Gray, RowSpacing = 1.5, ColumnSpacing = 1.5, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, Padding = 1.5 };

						gridPedidosData.RowDefinitions.Add(new RowDefinition { Height = 20 });
						gridPedidosData.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
						gridPedidosData.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
						gridPedidosData.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
						gridPedidosData.ColumnDefinitions.Add(new ColumnDefinition { Width = 75 });
						gridPedidosData.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
						Label lbDataPed = new Label { Text = AppResources.Data, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
						gridPedidosData.Children.Add(lbDataPed, 0, 0);
						Label lbValorPed = new Label { Text = AppResources.valor, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
						gridPedidosData.Children.Add(lbValorPed, 1, 0);
						Label lbSituacaoPed = new Label { Text = AppResources.situacao, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
						gridPedidosData.Children.Add(lbSituacaoPed, 2, 0);
						Label lbCodigoPed = new Label { Text = AppResources.codigo, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
						gridPedidosData.Children.Add(lbCodigoPed, 3, 0);
						Label lbNomePed = new Label { Text = AppResources.nome, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
						gridPedidosData.Children.Add(lbNomePed, 4, 0);

						// Data rows start at 1, below the header, and go up by one for each order
						// across all days.
						int linha = 1;
						// No sort is applied. Rows come out grouped by day, in the order the
						// dictionary yields its keys.
						foreach (var data in pedidosPorData.Keys)
						{
							PedidoGeral pg = pedidosPorData[data];
							// CLIENTE.Count gives the number of orders in the bucket, because the
							// four lists are always appended together.
							for (int i = 0; i < pg.CLIENTE.Count; i++)
							{
								gridPedidosData.RowDefinitions.Add(new RowDefinition { Height = 20 });
								gridPedidosData.Children.Add(new Label
								{
									Text = pg.DATA.ToString(AppResources.formatoDataString),
									VerticalOptions = LayoutOptions.FillAndExpand,
									HorizontalOptions = LayoutOptions.FillAndExpand,
									BackgroundColor = Color.White
								}, 0, linha);
								gridPedidosData.Children.Add(new Label
								{
									Text = pg.VALOR[i].ToString("c"),
									VerticalOptions = LayoutOptions.FillAndExpand,
									HorizontalOptions = LayoutOptions.FillAndExpand,
									BackgroundColor = Color.White
								}, 1, linha);
								gridPedidosData.Children.Add(new Label
								{
									Text = pg.SITUACAO[i],
									VerticalOptions = LayoutOptions.FillAndExpand,
									HorizontalOptions = LayoutOptions.FillAndExpand,
									BackgroundColor = Color.White
								}, 2, linha);
								gridPedidosData.Children.Add(new Label
								{
									Text = pg.CODIGO[i],
									VerticalOptions = LayoutOptions.FillAndExpand,
									HorizontalOptions = LayoutOptions.FillAndExpand,
									BackgroundColor = Color.White
								}, 3, linha);
								gridPedidosData.Children.Add(new Label
								{
									Text = pg.CLIENTE[i],
									VerticalOptions = LayoutOptions.FillAndExpand,
									HorizontalOptions = LayoutOptions.FillAndExpand,
									BackgroundColor = Color.White
								}, 4, linha);
								linha++;
							}
						}

						ScrollView scrollHorizontalData = new ScrollView
						{
							Content = gridPedidosData,
							Orientation = ScrollOrientation.Horizontal,
							BackgroundColor = Color.White,
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand
						};
						ScrollView scrollVerticalData = new ScrollView
						{
							Content = scrollHorizontalData,
							Orientation = ScrollOrientation.Vertical,
							BackgroundColor = Color.White,
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand
						};
						// Replaces the page content with the grid alone. The content StackLayout
						// built above is not attached here.
						Content = scrollVerticalData;
					}

					break;
				}

				// Sales totals: the two previous months as single sums, and the current month
				// split into weeks that start on Sunday.
				case 4:
				{
					Grid gridPedidosSemana = new Grid { BackgroundColor = Color.Gray, RowSpacing = 1.5, ColumnSpacing = 1.5, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, Padding = 1.5 };

					gridPedidosSemana.RowDefinitions.Add(new RowDefinition { Height = 20 });
					gridPedidosSemana.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
					gridPedidosSemana.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
					Label lbPeriodo = new Label { Text = AppResources.periodo, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridPedidosSemana.Children.Add(lbPeriodo, 0, 0);
					Label lbQuant = new Label { Text = AppResources.valor, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridPedidosSemana.Children.Add(lbQuant, 1, 0);

					// d3 is the first day of the current month, d4 the first of the previous month
					// and d5 the first of the month before that.
					DateTime d1 = DateTime.Today;
					DateTime d2 = DateTime.Today;
					DateTime d3 = d1.AddDays(-d2.Day + 1);
					DateTime d4 = d3.AddMonths(-1);
					DateTime d5 = d3.AddMonths(-2);

					DateTime dBase = d3;

					bool getInicioSemana = true;
					// Walks forward from the 1st to the first Sunday on or after it. That Sunday
					// starts the second week bucket; anything earlier in the month is the first
					// bucket.
					while (getInicioSemana)
					{
						if (dBase.DayOfWeek == DayOfWeek.Sunday)
						{
							getInicioSemana = false;
						}
						else
						{
							dBase = dBase.AddDays(1);
						}
					}

					// If the 1st is itself a Sunday, dBase moves on to the following Sunday, so
					// the first bucket is a full week. If the month starts on a Sunday, dBase
					// becomes the 8th and the first bucket covers the 1st to the 7th. If it starts
					// on a Wednesday, dBase is the 5th and the first bucket covers only the 1st to
					// the 4th.
					if (dBase == d3)
					{
						dBase = dBase.AddDays(1);

						getInicioSemana = true;
						while (getInicioSemana)
						{
							if (dBase.DayOfWeek == DayOfWeek.Sunday)
							{
								getInicioSemana = false;
							}
							else
							{
								dBase = dBase.AddDays(1);
							}
						}
					}

					// Decimal accumulators, so currency sums do not pick up binary rounding.
					decimal mesRetrasado = 0;
					decimal mesPassado = 0;
					decimal semana1 = 0;
					decimal semana2 = 0;
					decimal semana3 = 0;
					decimal semana4 = 0;
					decimal semana5 = 0;
					decimal semana6 = 0;

					// Orders from all sellers, from d5 onward, with no upper date bound.
					var tmpPedAntCount = dbs.Table<PEDIDO_ANT>().Where(x => x.DATA >= d5).ToList();
					var tmpPedCount = dbs.Table<PEDIDO>().Where(x => x.DATA >= d5).ToList();

					foreach (var ped in tmpPedAntCount)
					{
						// Week boundaries are dBase plus multiples of 7 days. With dBase on the
						// 5th, the second bucket covers the 5th to the 11th, the third the 12th to
						// the 18th, and so on. Anything on or after dBase plus 28 days goes to the
						// sixth bucket.
						if (ped.DATA >= d3)
						{
							if (ped.DATA < dBase)
							{
								semana1 += ped.VALOR_TOTAL;
							}
							else if (ped.DATA < dBase.AddDays(7))
							{
								semana2 += ped.VALOR_TOTAL;
							}
							else if (ped.DATA < dBase.AddDays(14))
							{
								semana3 += ped.VALOR_TOTAL;
							}
							else if (ped.DATA < dBase.AddDays(21))
							{
								semana4 += ped.VALOR_TOTAL;
							}
							else if (ped.DATA < dBase.AddDays(28))
							{
								semana5 += ped.VALOR_TOTAL;
							}
							else
							{
								semana6 += ped.VALOR_TOTAL;
							}
						}
						else if (ped.DATA >= d4)
						{
							mesPassado += ped.VALOR_TOTAL;
						}
						else
						{
							mesRetrasado += ped.VALOR_TOTAL;
						}
					}
					// Same bucketing for the second table, into the same accumulators.
					foreach (var ped in tmpPedCount)
					{
						if (ped.DATA >= d3)
						{
							if (ped.DATA < dBase)
							{
								semana1 += ped.VALOR_TOTAL;
							}
							else if (ped.DATA < dBase.AddDays(7))
							{
								semana2 += ped.VALOR_TOTAL;
							}
							else if (ped.DATA < dBase.AddDays(14))
							{
								semana3 += ped.VALOR_TOTAL;
							}
							else if (ped.DATA < dBase.AddDays(21))
							{
								semana4 += ped.VALOR_TOTAL;
							}
							else if (ped.DATA < dBase.AddDays(28))
							{
								semana5 += ped.VALOR_TOTAL;
							}
							else
							{
								semana6 += ped.VALOR_TOTAL;
							}
						}
						else if (ped.DATA >= d4)
						{
							mesPassado += ped.VALOR_TOTAL;
						}
						else
						{
							mesRetrasado += ped.VALOR_TOTAL;
						}

					}

					// Fixed rows 1 to 3 hold the month before last, last month, and the current
					// month. The current month's figure is the sum of all six week buckets.
					gridPedidosSemana.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val27 = gridPedidosSemana.Children;
					Label label19 = new Label
					{
						Text = AppResources.mesRetrasado,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val27.Add(label19, 0, 1);
					Grid.IGridList<View> val28 = gridPedidosSemana.Children;
					Label label20 = new Label
					{
						Text = mesRetrasado.ToString("c"),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val28.Add(label20, 1, 1);
					gridPedidosSemana.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val29 = gridPedidosSemana.Children;
					Label label21 = new Label
					{
						Text = AppResources.mesPassado,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val29.Add(label21, 0, 2);
					Grid.IGridList<View> val30 = gridPedidosSemana.Children;
					Label label22 = new Label
					{
						Text = mesPassado.ToString("c"),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val30.Add(label22, 1, 2);
					gridPedidosSemana.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val31 = gridPedidosSemana.Children;
					Label label23 = new Label
					{
						Text = AppResources.mesAtual,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val31.Add(label23, 0, 3);
					Grid.IGridList<View> val32 = gridPedidosSemana.Children;
					Label label24 = new Label
					{
						Text = (semana1 + semana2 + semana3 + semana4 + semana5 + semana6).ToString("c"),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val32.Add(label24, 1, 3);
					// Next free grid row. It only advances when a week row is added, so the rows
					// stay contiguous.
					int iPosSema = 4;
					// Week rows are shown only when their total is above zero. Weeks with no
					// sales, or with a negative total, are left out.
					if (semana1 > 0)
					{
						gridPedidosSemana.RowDefinitions.Add(new RowDefinition { Height = 20 });
						Grid.IGridList<View> val33 = gridPedidosSemana.Children;
						Label label25 = new Label
						{
							Text = Farm.Str(204) + AppResources.semana1,
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White
						};
						val33.Add(label25, 0, iPosSema);
						Grid.IGridList<View> val34 = gridPedidosSemana.Children;
						Label label26 = new Label
						{
							Text = semana1.ToString("c"),
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White,
							HorizontalTextAlignment = TextAlignment.End
						};
						val34.Add(label26, 1, iPosSema);
						iPosSema++;
					}
					if (semana2 > 0)
					{
						gridPedidosSemana.RowDefinitions.Add(new RowDefinition { Height = 20 });
						Grid.IGridList<View> val35 = gridPedidosSemana.Children;
						Label label27 = new Label
						{
							Text = Farm.Str(204) + AppResources.semana2,
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White
						};
						val35.Add(label27, 0, iPosSema);
						Grid.IGridList<View> val36 = gridPedidosSemana.Children;
						Label label28 = new Label
						{
							Text = semana2.ToString("c"),
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White,
							HorizontalTextAlignment = TextAlignment.End
						};
						val36.Add(label28, 1, iPosSema);
						iPosSema++;
					}
					if (semana3 > 0)
					{
						gridPedidosSemana.RowDefinitions.Add(new RowDefinition { Height = 20 });
						Grid.IGridList<View> val37 = gridPedidosSemana.Children;
						Label label29 = new Label
						{
							Text = Farm.Str(204) + AppResources.semana3,
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White
						};
						val37.Add(label29, 0, iPosSema);
						Grid.IGridList<View> val38 = gridPedidosSemana.Children;
						Label label30 = new Label
						{
							Text = semana3.ToString("c"),
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White,
							HorizontalTextAlignment = TextAlignment.End
						};
						val38.Add(label30, 1, iPosSema);
						iPosSema++;
					}
					if (semana4 > 0)
					{
						gridPedidosSemana.RowDefinitions.Add(new RowDefinition { Height = 20 });
						Grid.IGridList<View> val39 = gridPedidosSemana.Children;
						Label label31 = new Label
						{
							Text = Farm.Str(204) + AppResources.semana4,
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White
						};
						val39.Add(label31, 0, iPosSema);
						Grid.IGridList<View> val40 = gridPedidosSemana.Children;
						Label label32 = new Label
						{
							Text = semana4.ToString("c"),
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White,
							HorizontalTextAlignment = TextAlignment.End
						};
						val40.Add(label32, 1, iPosSema);
						iPosSema++;
					}
					if (semana5 > 0)
					{
						gridPedidosSemana.RowDefinitions.Add(new RowDefinition { Height = 20 });
						Grid.IGridList<View> val41 = gridPedidosSemana.Children;
						Label label33 = new Label
						{
							Text = Farm.Str(204) + AppResources.semana5,
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White
						};
						val41.Add(label33, 0, iPosSema);
						Grid.IGridList<View> val42 = gridPedidosSemana.Children;
						Label label34 = new Label
						{
							Text = semana5.ToString("c"),
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White,
							HorizontalTextAlignment = TextAlignment.End
						};
						val42.Add(label34, 1, iPosSema);
						iPosSema++;
					}
					if (semana6 > 0)
					{
						gridPedidosSemana.RowDefinitions.Add(new RowDefinition { Height = 20 });
						Grid.IGridList<View> val43 = gridPedidosSemana.Children;
						Label label35 = new Label
						{
							Text = Farm.Str(204) + AppResources.semana6,
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White
						};
						val43.Add(label35, 0, iPosSema);

						Grid.IGridList<View> val44 = gridPedidosSemana.Children;
						Label label36 = new Label
						{
							Text = semana6.ToString("c"),
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							BackgroundColor = Color.White,
							HorizontalTextAlignment = TextAlignment.End
						};
						val44.Add(label36, 1, iPosSema);
						iPosSema++;
					}
					ScrollView val45 = new ScrollView
					{
						Content = gridPedidosSemana,
						Orientation = ScrollOrientation.Horizontal,
						BackgroundColor = Color.White,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					ScrollView val46 = new ScrollView
					{
						Content = val45,
						Orientation = ScrollOrientation.Vertical,
						BackgroundColor = Color.White,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					Content = val46;

					break;
				}

				// No content is built. The method still returns true with the page unchanged.
				case 5:

					break;

				// Contacts whose birthday falls in the current month, with the contact's name and
				// the linked customer's company name.
				case 6:
				{
					Grid gridAniv = new Grid { BackgroundColor = Color.Gray, RowSpacing = 1.5, ColumnSpacing = 1.5, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, Padding = 1.5 };

					gridAniv.RowDefinitions.Add(new RowDefinition { Height = 20 });
					gridAniv.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
					gridAniv.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
					gridAniv.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
					Label lbData2 = new Label { Text = AppResources.Data, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridAniv.Children.Add(lbData2, 0, 0);
					Label lbNome = new Label { Text = AppResources.nome, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridAniv.Children.Add(lbNome, 1, 0);
					Label lbCliente = new Label { Text = AppResources.cliente2, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridAniv.Children.Add(lbCliente, 2, 0);

					int mesAtual = DateTime.Today.Month;
					// SQLite strftime('%m') yields a two-digit month, so the parameter is
					// formatted with "00": month 5 is sent as "05". The inner join keeps only
					// contacts whose CLIENTE_ID matches an existing customer.
					string sql = "SELECT CONTATO.* FROM CONTATO INNER JOIN CLIENTE ON CLIENTE.CLIENTE_ID = CONTATO.CLIENTE_ID WHERE (strftime('%m', DT_NASC)=? ) ORDER BY DT_NASC";
					List<CONTATO> clientesAniv = dbs.Query<CONTATO>(sql, mesAtual.ToString("00"));
					// Next grid row. It only advances for contacts that are shown, so skipped
					// contacts leave no gaps.
					int cont = 1;
					for (int i = 0; i < clientesAniv.Count; i++)
					{
						var clienteID = clientesAniv[i].ID_CLIENTE;
						// Each contact's customer is looked up again by ID_CLIENTE. Contacts whose
						// customer is not found are skipped.
						var currentCli = dbs.Find<CLIENTE>(clienteID);

						if (currentCli != null)
						{
							gridAniv.RowDefinitions.Add(new RowDefinition { Height = 20 });
							Grid.IGridList<View> val47 = gridAniv.Children;
							Label label37 = new Label
							{
								Text = clientesAniv[i].DT_NASC.Day.ToString(),
								VerticalOptions = LayoutOptions.FillAndExpand,
								HorizontalOptions = LayoutOptions.FillAndExpand,
								BackgroundColor = Color.White
							};
							val47.Add(label37, 0, cont);
							Grid.IGridList<View> val48 = gridAniv.Children;
							Label label38 = new Label
							{
								Text = clientesAniv[i].NOME,
								VerticalOptions = LayoutOptions.FillAndExpand,
								HorizontalOptions = LayoutOptions.FillAndExpand,
								BackgroundColor = Color.White
							};
							val48.Add(label38, 1, cont);
							Grid.IGridList<View> val49 = gridAniv.Children;
							Label label39 = new Label
							{
								Text = currentCli.RSOCIAL,
								VerticalOptions = LayoutOptions.FillAndExpand,
								HorizontalOptions = LayoutOptions.FillAndExpand,
								BackgroundColor = Color.White
							};
							val49.Add(label39, 2, cont);
							cont++;
						}
					}

					ScrollView val50 = new ScrollView
					{
						Content = gridAniv,
						Orientation = ScrollOrientation.Horizontal,
						BackgroundColor = Color.White,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					ScrollView val51 = new ScrollView
					{
						Content = val50,
						Orientation = ScrollOrientation.Vertical,
						BackgroundColor = Color.White,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					Content = val51;
					break;
				}

				// Two commission figures read from system parameters through Farm.Sys(), not from
				// order rows.
				case 7:
				{
					Grid gridComissao = new Grid { BackgroundColor = Color.Gray, RowSpacing = 1.5, ColumnSpacing = 1.5, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, Padding = 1.5 };

					gridComissao.RowDefinitions.Add(new RowDefinition { Height = 20 });
					gridComissao.ColumnDefinitions.Add(new ColumnDefinition { Width = 200 });
					gridComissao.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
					Label lbDescricao = new Label { Text = AppResources.descricao, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridComissao.Children.Add(lbDescricao, 0, 0);

					Label lbValor = new Label { Text = AppResources.valor, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridComissao.Children.Add(lbValor, 1, 0);

					gridComissao.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val52 = gridComissao.Children;
					Label label40 = new Label
					{
						Text = AppResources.comiAcu + Farm.Str(202),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val52.Add(label40, 0, 1);
					Grid.IGridList<View> val53 = gridComissao.Children;
					// The first figure is formatted as currency.
					Label label41 = new Label
					{
						Text = Farm.Sys().getDecimal(BaseConstants.COMISSAO_VENDA).ToString("c"),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val53.Add(label41, 1, 1);
					gridComissao.RowDefinitions.Add(new RowDefinition { Height = 20 });
					Grid.IGridList<View> val54 = gridComissao.Children;
					Label label42 = new Label
					{
						Text = AppResources.comiAcu + Farm.Str(206),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val54.Add(label42, 0, 2);
					Grid.IGridList<View> val55 = gridComissao.Children;
					Label label43 = new Label
					{
						Text = Farm.Sys().getDecimal(BaseConstants.COMISSAO_NOVIDADE).ToString("p"),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						HorizontalTextAlignment = TextAlignment.End
					};
					val55.Add(label43, 1, 2);
					ScrollView val56 = new ScrollView
					{
						Content = gridComissao,
						Orientation = ScrollOrientation.Horizontal,
						BackgroundColor = Color.White,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					ScrollView val57 = new ScrollView
					{
						Content = val56,
						Orientation = ScrollOrientation.Vertical,
						BackgroundColor = Color.White,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					Content = val57;
					break;
				}

				case 8:
					// Because the method is async, this exception is stored in the returned task.
					// It reaches whoever awaits that task instead of being thrown at the call.
					throw new NotImplementedException("Relatório não encontrado!");

				// Lists every PEDIDO_QUEB row with its date, customer name and company name.
				case 9:
				{
					Grid gridQuebra = new Grid { BackgroundColor = Color.Gray, RowSpacing = 1.5, ColumnSpacing = 1.5, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, Padding = 1.5 };

					gridQuebra.RowDefinitions.Add(new RowDefinition { Height = 20 });
					gridQuebra.ColumnDefinitions.Add(new ColumnDefinition { Width = 75 });
					gridQuebra.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
					gridQuebra.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
					Label lbData3 = new Label { Text = AppResources.Data, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridQuebra.Children.Add(lbData3, 0, 0);

					Label lbNome2 = new Label { Text = AppResources.nome, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridQuebra.Children.Add(lbNome2, 1, 0);

					Label lbRSocial = new Label { Text = AppResources.rsocial, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
					gridQuebra.Children.Add(lbRSocial, 2, 0);

					// The whole table is read with no filter or sort. Rows whose customer is not
					// found are skipped, and cont2 advances only for rows that are shown.
					List<PEDIDO_QUEB> quebLista = dbs.Table<PEDIDO_QUEB>().ToList();
					int cont2 = 1;
					for (int i = 0; i < quebLista.Count; i++)
					{
						var clienteID = quebLista[i].ID_CLIENTE;
						var currentCli = dbs.Find<CLIENTE>(clienteID);

						if (currentCli != null)
						{
							gridQuebra.RowDefinitions.Add(new RowDefinition { Height = 20 });
							Grid.IGridList<View> val58 = gridQuebra.Children;
							Label label44 = new Label
							{
								Text = quebLista[i].DATA.ToString(AppResources.formatoDataString),
								VerticalOptions = LayoutOptions.FillAndExpand,
								HorizontalOptions = LayoutOptions.FillAndExpand,
								BackgroundColor = Color.White
							};
							val58.Add(label44, 0, cont2);
							Grid.IGridList<View> val59 = gridQuebra.Children;
							Label label45 = new Label
							{
								Text = currentCli.NOME,
								VerticalOptions = LayoutOptions.FillAndExpand,
								HorizontalOptions = LayoutOptions.FillAndExpand,
								BackgroundColor = Color.White
							};
							val59.Add(label45, 1, cont2);
							Grid.IGridList<View> val60 = gridQuebra.Children;
							Label label46 = new Label
							{
								Text = currentCli.RSOCIAL,
								VerticalOptions = LayoutOptions.FillAndExpand,
								HorizontalOptions = LayoutOptions.FillAndExpand,
								BackgroundColor = Color.White
							};
							val60.Add(label46, 2, cont2);
							cont2++;
						}
					}

					ScrollView val61 = new ScrollView
					{
						Content = gridQuebra,
						Orientation = ScrollOrientation.Horizontal,
						BackgroundColor = Color.White,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					ScrollView val62 = new ScrollView
					{
						Content = val61,
						Orientation = ScrollOrientation.Vertical,
						BackgroundColor = Color.White,
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};
					Content = val62;

					break;
				}
				// Unlisted report types leave the content as it was, and the method returns true.
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Loads every customer, lets the user pick one in a modal search page, stores it in
		/// cliente, and rebuilds the current report. As an async void method, any exception after
		/// the first await is not returned to a caller.
		/// </summary>
		public async void selecionaCliente()
		{
			List<CLIENTE> clientes = null;
			var dbs = Database.GetConnection();
			using (dbs.Lock())
			{
				// The table is copied into a List while the lock is held, so the picker works on
				// that copy after the lock is released.
				clientes = new List<CLIENTE>(dbs.Table<CLIENTE>());
			}
			BuscaPage busca = new BuscaPage(clientes, AppResources.cliente, false, null, AppResources.selecione, false, AppResources.cliente);
			await Navigation.PushModalAsync(new NavigationPage(busca));
			object Item = await busca.Result();
			// The direct cast keeps null as null. Any result that is not a CLIENTE throws
			// InvalidCastException.
			cliente = (CLIENTE)Item;
			// The returned task is not awaited; Forget is called on it instead, and the rebuild
			// runs with the R saved by the last montaRelatorio call.
			montaRelatorio(R).Forget();
		}

		/// <summary>
		/// Resolves an entity type from a class name and lists all its rows in a picker. The type
		/// name is BaseConstants.CLASSEPATH followed by classe.
		/// </summary>
		public async void selecionaFiltro(string classe, string pk, string descricao)
		{
			var tipoClasse = Type.GetType(BaseConstants.CLASSEPATH + classe);

			IList lista = null;

			var dbs = Database.GetConnection();
			using (dbs.Lock())
			{
				// The table name comes from the sqlite-net mapping of that type, not from the
				// caller.
				TableMapping map = dbs.GetMapping(tipoClasse);
				// Identifiers cannot be bound as parameters, so the name is quoted directly.
				// Doubling each embedded double quote keeps it a single identifier: a name a"b
				// becomes "a""b". The query returns objects of the mapped type.
				lista = dbs.Query(map, "select * from \"" + map.TableName.Replace("\"", "\"\"") + "\"").ToList();
			}


			BuscaPage busca = new BuscaPage(lista, descricao, false, null, AppResources.selecione, false, AppResources.cliente);
			await Navigation.PushModalAsync(new NavigationPage(busca));
			object Item = await busca.Result();
			// Stored before the report is rebuilt, so the rebuild can see the new pick.
			item = Item;
			montaRelatorio(R).Forget();
		}

		/// <summary>
		/// Picks an order-status filter and redraws the customer's orders. A null result or the
		/// "outros" entry clears the filter; any other result becomes the filter. Each path
		/// re-queries PEDIDO_ANT for cliente and keeps the date range when dataSelected is true.
		/// </summary>
		public async void SITUACAO_OnTapped(object sender, EventArgs e)
		{
			var dbs = Database.GetConnection();
			List<TPPEDIDOSTATUS> tpPedidoStatus = null;
			using (dbs.Lock())
			{
				tpPedidoStatus = new List<TPPEDIDOSTATUS>(dbs.Table<TPPEDIDOSTATUS>());
			}

			// The true argument and the "tppedidostatus" key differ from the customer picker's
			// call. Besides a status row, the picker may return null or the "outros" string, which
			// are handled below.
			BuscaPage busca = new BuscaPage(tpPedidoStatus, AppResources.tppedidostatus, false, null, AppResources.selecione, true, "tppedidostatus");
			await Navigation.PushModalAsync(new NavigationPage(busca));
			object Item = await busca.Result();

			if (Item == null)
			{
				((TextCell)sender).Detail = AppResources.selecione;
				// Clearing the field also removes the status condition from later date changes in
				// DATA_OnTapped.
				status = null;

				using (dbs.Lock())
				{
					if (dataSelected)
					{
						// dtFim is the day after the chosen last day, so with "<" the range
						// covers every order of that last day.
						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => (x.ID_CLIENTE == cliente.CLIENTE_ID) && (x.DATA >= dtIni) && (x.DATA < dtFim)).ToList();
					}
					else
					{
						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => (x.ID_CLIENTE == cliente.CLIENTE_ID)).ToList();
					}
				}

				// true tells mudaGridPedidos to remove the existing grid and total first. false
				// leaves out the customer column, since every row belongs to the same customer.
				mudaGridPedidos(pedidosPorCli, true, false);
			}
			else if (Item.Equals(AppResources.outros))
			{
				((TextCell)sender).Detail = AppResources.selecione;
				status = null;

				using (dbs.Lock())
				{
					if (dataSelected)
					{
						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => (x.ID_CLIENTE == cliente.CLIENTE_ID) && (x.DATA >= dtIni) && (x.DATA < dtFim)).ToList();
					}
					else
					{
						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => (x.ID_CLIENTE == cliente.CLIENTE_ID)).ToList();
					}
				}

				mudaGridPedidos(pedidosPorCli, true, false);

			}
			else
			{
				((TextCell)sender).Detail = ((TPPEDIDOSTATUS)Item).DESCRICAO;
				// Stored in the field before the query, because the filter below reads
				// status.TPPEDIDOSTATUS_ID.
				status = (TPPEDIDOSTATUS)Item;

				using (dbs.Lock())
				{
					if (dataSelected)
					{

						// Combines the chosen status with the active date range, using the same
						// half-open bounds as the date handler.
						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => (x.ID_CLIENTE == cliente.CLIENTE_ID) && (x.DATA >= dtIni) && (x.DATA < dtFim) && (x.ID_TPPEDIDOSTATUS == status.TPPEDIDOSTATUS_ID)).ToList();
					}
					else
					{
						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => (x.ID_CLIENTE == cliente.CLIENTE_ID) && (x.ID_TPPEDIDOSTATUS == status.TPPEDIDOSTATUS_ID)).ToList();
					}
				}

				mudaGridPedidos(pedidosPorCli, true, false);
			}
		}

		/// <summary>
		/// Picks a date range and redraws the customer's orders. A null result or the "outros"
		/// entry clears the range; an array sets dtIni and dtFim. Each path keeps the status filter
		/// when status is non-null.
		/// </summary>
		public async void DATA_OnTapped(object sender, EventArgs e)
		{
			var dbs = Database.GetConnection();

			var selecionaData = new SelecionaDataPage();
			await Navigation.PushModalAsync(new NavigationPage(selecionaData));
			object Item = await selecionaData.Result();
			if (Item == null)
			{
				((TextCell)sender).Detail = AppResources.selecione;
				using (dbs.Lock())
				{
					if (status != null)
					{

						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => (x.ID_CLIENTE == cliente.CLIENTE_ID) && (x.ID_TPPEDIDOSTATUS == status.TPPEDIDOSTATUS_ID)).ToList();
					}
					else
					{
						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => x.ID_CLIENTE == cliente.CLIENTE_ID).ToList();
					}
				}
				// Cleared after the query so a later status change runs without the date range.
				dataSelected = false;

				mudaGridPedidos(pedidosPorCli, true, false);
			}
			else if (Item.Equals(AppResources.outros))
			{
				((TextCell)sender).Detail = AppResources.selecione;
				using (dbs.Lock())
				{
					if (status != null)
					{

						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => (x.ID_CLIENTE == cliente.CLIENTE_ID) && (x.ID_TPPEDIDOSTATUS == status.TPPEDIDOSTATUS_ID)).ToList();
					}
					else
					{
						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => x.ID_CLIENTE == cliente.CLIENTE_ID).ToList();
					}

				}

				// Same reset for the "outros" choice, which behaves exactly like cancelling.
				dataSelected = false;

				mudaGridPedidos(pedidosPorCli, true, false);
			}
			else
			{
				// The start is used as given. The end is moved one day later to form the exclusive
				// bound: picking the 10th through the 12th gives dtIni as the 10th and dtFim as
				// midnight of the 13th.
				dtIni = ((DateTime[])Item)[0];
				dtFim = ((DateTime[])Item)[1].AddDays(1);

				((TextCell)sender).Detail = dtIni.ToString("d") + AppResources.ResourceManager.GetString("a") + ((DateTime[])Item)[1].ToString("d");
				using (dbs.Lock())
				{
					if (status != null)
					{

						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => (x.ID_CLIENTE == cliente.CLIENTE_ID) && (x.DATA >= dtIni) && (x.DATA < dtFim) && (x.ID_TPPEDIDOSTATUS == status.TPPEDIDOSTATUS_ID)).ToList();
					}
					else
					{
						pedidosPorCli = dbs.Table<PEDIDO_ANT>().Where(x => (x.ID_CLIENTE == cliente.CLIENTE_ID) && (x.DATA >= dtIni) && (x.DATA < dtFim)).ToList();
					}
				}
				// Set after the query. SITUACAO_OnTapped reads it to decide whether to apply dtIni
				// and dtFim.
				dataSelected = true;
				mudaGridPedidos(pedidosPorCli, true, false);
			}
		}

		/// <summary>
		/// Rebuilds the order grid and its total inside the content StackLayout from the given
		/// list. When jaExisteGrid is true, the previous grid and total are removed first. When
		/// usarCliente is true, a fifth column with the customer's name is added.
		/// </summary>
		public void mudaGridPedidos(List<PEDIDO_ANT> source, bool jaExisteGrid, bool usarCliente = false)
		{
			// Stored first so the loop below, and later handlers, use the same list.
			pedidosPorCli = source;

			if (jaExisteGrid)
			{
				// Removing before adding keeps exactly one grid and one total in the stack.
				// Removing a view that is not present leaves the stack unchanged.
				content.Children.Remove(lbTotal);
				content.Children.Remove(ScrollVerticalgridPedidos);
			}


			gridPedidos = new Grid { BackgroundColor = Color.Gray, RowSpacing = 1.5, ColumnSpacing = 1.5, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, Padding = 1.5 };

			gridPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
			gridPedidos.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
			gridPedidos.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
			gridPedidos.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
			gridPedidos.ColumnDefinitions.Add(new ColumnDefinition { Width = 75 });
			Label lbData = new Label { Text = AppResources.Data, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
			gridPedidos.Children.Add(lbData, 0, 0);
			Label lbValor = new Label { Text = AppResources.valor, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
			gridPedidos.Children.Add(lbValor, 1, 0);
			Label lbSituacao = new Label { Text = AppResources.situacao, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
			gridPedidos.Children.Add(lbSituacao, 2, 0);
			Label lbCodigo = new Label { Text = AppResources.codigo, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
			gridPedidos.Children.Add(lbCodigo, 3, 0);

			// The column definition and header for the customer column are added only when
			// requested. The matching cell is added per row inside the loop.
			if (usarCliente)
			{
				gridPedidos.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
				Label lbCliente = new Label { Text = AppResources.nome, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Blue, TextColor = Color.White };
				gridPedidos.Children.Add(lbCliente, 4, 0);
			}

			decimal total = 0;
			// Row i+1 holds order i, because row 0 is the header. An empty list yields only the
			// header and a total of 0.
			for (int i = 0; i < pedidosPorCli.Count; i++)
			{
				gridPedidos.RowDefinitions.Add(new RowDefinition { Height = 20 });
				Grid.IGridList<View> val63 = gridPedidos.Children;
				Label label47 = new Label
				{
					Text = pedidosPorCli[i].DATA.ToString(AppResources.formatoDataString),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.White
				};
				val63.Add(label47, 0, i + 1);
				Grid.IGridList<View> val64 = gridPedidos.Children;
				Label label48 = new Label
				{
					Text = pedidosPorCli[i].VALOR_TOTAL.ToString(Farm.Mon()),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.White
				};
				val64.Add(label48, 1, i + 1);
				Grid.IGridList<View> val65 = gridPedidos.Children;
				Label label49 = new Label
				{
					Text = (string)Database.GetPropertyValueFromId<TPPEDIDOSTATUS>(Farm.StSys().getSqlString(), pedidosPorCli[i].ID_TPPEDIDOSTATUS, true),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.White
				};
				val65.Add(label49, 2, i + 1);
				Grid.IGridList<View> val66 = gridPedidos.Children;
				Label label50 = new Label
				{
					Text = pedidosPorCli[i].CODIGO,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.White
				};
				val66.Add(label50, 3, i + 1);
				// The running total adds every listed order's VALOR_TOTAL, which the label under
				// the grid shows.
				total += pedidosPorCli[i].VALOR_TOTAL;
				if (usarCliente)
				{
					Grid.IGridList<View> val67 = gridPedidos.Children;
					Label label51 = new Label
					{
						Text = (string)Database.GetPropertyValueFromId<CLIENTE>(Farm.StCli().getSqlString(), pedidosPorCli[i].ID_CLIENTE, true),
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White
					};
					val67.Add(label51, 4, i + 1);
				}
			}

			ScrollView val68 = new ScrollView
			{
				Content = gridPedidos,
				Orientation = ScrollOrientation.Horizontal,
				BackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			ScrollView val69 = new ScrollView
			{
				Content = val68,
				Orientation = ScrollOrientation.Vertical,
				BackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// Kept in the field so the next rebuild can remove this view.
			ScrollVerticalgridPedidos = val69;
			// The scroll view is added before the total label, so the total appears below the
			// grid.
			content.Children.Add(ScrollVerticalgridPedidos);
			string str = Farm.Str(201) + total.ToString(Farm.Mon());
			Label val70 = new Label
			{
				Text = str,
				HeightRequest = 20.0,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				BackgroundColor = Color.White
			};
			lbTotal = val70;
			content.Children.Add(lbTotal);
			// Puts the stack back as the page content, since other report branches may have
			// replaced Content with a bare scroll view.
			base.Content = content;
		}
	}
}
