/*
 * Chooses a report view model from a RELAT record and lets a caller await the moment the report is
 * closed. GetRelatorio picks the concrete class from whether RELAT_ID is empty and from TIPO, and
 * sets Tipo, whose text Page parses as a page name. Result marks the report as awaited, can start
 * a countdown that blocks closing until it ends, and returns the task that CloseRelatorio
 * completes when the Ok command or the back button closes the report. WaitingSelectedItem,
 * Fechando and RelatorioResult are shared by all of these.
 */
using commerce.DB;
using commerce.Helpers;
using commerce.Pages.Clientes;
using commerce.ViewModels.Relatorios.Internos;
using commerce.ViewModels.Relatorios.Servidor;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace commerce.ViewModels.Relatorios
{
	public class BaseRelatorio : Base
	{
		public enum TipoRelatorios
		{
			RelatorioClientesPositivados,
			RelatorioBuscaPedidoPage,
			RelatorioDataGrid,
			RelatorioGraficoBarras,
			RelatorioGraficoBarrasSeries
		}


		internal TipoRelatorios Tipo { get; set; }

		/// <summary>
		/// The page that shows the report: each TipoRelatorios names its page.
		/// </summary>
		internal Common.PageName Page => (Common.PageName)Enum.Parse(typeof(Common.PageName), Tipo.ToString());

		/// <summary>
		/// Gates closing: Result sets it false while a countdown runs, and the countdown sets it
		/// back to true.
		/// </summary>
		bool WaitingSelectedItem = true;
		/// <summary>
		/// One per instance, so every call to Result returns the same task, completed once by
		/// CloseRelatorio.
		/// </summary>
		TaskCompletionSource<object> RelatorioResult = new TaskCompletionSource<object>();


		/// <summary>
		/// Returns null when TIPO matches no case in the empty-id branch, or when no client is
		/// chosen in case 2.
		/// </summary>
		public static async Task<BaseRelatorio> GetRelatorio(RELAT relat, Guid idFiltro = default)
		{
			BaseRelatorio Relatorio = null;

			// An empty id selects the reports built into the app; otherwise unknown TIPO values
			// throw instead of returning null.
			if (relat.RELAT_ID == Guid.Empty)
			{
				switch (relat.TIPO)
				{
					case 0:
						{
							Relatorio = new RelClientesPositivados()
							{
								Tipo = TipoRelatorios.RelatorioClientesPositivados
							};
							break;
						}
					case 2:
						{
							// Opens the client list modally and waits for its selection before
							// building the order history.
							var TelaProspect = new ClientesPage(0) { IsVisibleNovo = false };
							await ((App)Application.Current).PushModalAsync(new NavigationPage(TelaProspect));

							var ProspectionSelected = await TelaProspect.Result() as CLIENTE;

							if (ProspectionSelected != null)
							{
								Relatorio = new RelHistoricoDePedidos(ProspectionSelected.CLIENTE_ID)
								{
									Tipo = TipoRelatorios.RelatorioBuscaPedidoPage
								};
							}
							else
							{
								Relatorio = null;
							}

							break;
						}
					case 3:
						{
							Relatorio = new RelHistoricoDePedidos(Guid.Empty)
							{
								Tipo = TipoRelatorios.RelatorioBuscaPedidoPage,
							};

							((RelHistoricoDePedidos)Relatorio).Filtro.DataIni = DateTime.Today.AddDays(-DateTime.Today.Day + 1);
							((RelHistoricoDePedidos)Relatorio).Filtro.DataFatIni = DateTime.Today.AddDays(-DateTime.Today.Day + 1);
							break;
						}
					case 8:
						{
							Relatorio = new RelFlexAcumulado()
							{
								Tipo = TipoRelatorios.RelatorioDataGrid,
							};
							break;
						}
					case 10:
						{
							Relatorio = new RelSituacaoFinanceira()
							{
								Tipo = TipoRelatorios.RelatorioDataGrid,
							};
							break;
						}
				}
			}
			else
			{
				switch (relat.TIPO)
				{
					case 0:
						{
							Relatorio = new RelatorioTipo0(relat, Guid.Empty)
							{
								Tipo = TipoRelatorios.RelatorioDataGrid,
							};
							break;
						}
					case 1:
						{
							Relatorio = new RelatorioTipo1(relat)
							{
								Tipo = TipoRelatorios.RelatorioGraficoBarras,
							};
							break;
						}
					case 3:
						{
							throw new NotImplementedException("TipoRelatorios.Reservado");
						}
					case 4:
						{
							// Same class as case 0, but passes idFiltro instead of an empty id.
							Relatorio = new RelatorioTipo0(relat, idFiltro)
							{
								Tipo = TipoRelatorios.RelatorioDataGrid,
							};
							break;
						}
					case 5:
						{
							throw new NotImplementedException("TipoRelatorios.RelatorioBuscaPedidosFora");
						}
					case 6:
						{
							Relatorio = new RelatorioTipo2(relat, idFiltro)
							{
								Tipo = TipoRelatorios.RelatorioGraficoBarrasSeries,
							};
							break;
						}
					default:
						{
							throw new NotImplementedException("TipoRelatorios inexistente nesta versão do software: " + relat.TIPO);
						}
				}
			}

			return Relatorio;
		}


		int timerCount;
		/// <summary>
		/// In milliseconds, as set by Result.
		/// </summary>
		public int Timer
		{
			get { return timerCount; }
		}

		double timerCount2;
		public double Timer2
		{
			get { return timerCount2; }
			set { SetProperty(ref timerCount2, value); }
		}

		async void IncrementTimer()
		{
			try
			{
				// Steps once per second; with timer 3, timerCount is 3000 and Timer2 becomes 1/3,
				// 2/3, then 1.
				for (double count = 0; count < timerCount; count += 1000)
				{
					await Task.Delay(1000);

					Timer2 = (count + 1000) / Timer;
				}

				WaitingSelectedItem = true;
			}
			catch
			{
			}
		}


		/// <summary>
		/// Ignored while a countdown is running.
		/// </summary>
		protected override void Toolbar_OkCommand(object args)
		{
			if (WaitingSelectedItem)
			{
				CloseRelatorio(null);
			}
		}

		/// <summary>
		/// Once Result has been called, the back press is always consumed (true), even during a
		/// countdown; otherwise null.
		/// </summary>
		internal override bool? OnBackButtonPressed(object sender, EventArgs e)
		{
			if (showTaskResult)
			{
				if (WaitingSelectedItem)
				{
					CloseRelatorio(null);
				}

				return true;
			}

			return null;
		}

		bool Fechando = false;

		async void CloseRelatorio(object cliente)
		{
			// Fechando allows only one PopModalAsync even if this is called twice, and
			// TrySetResult keeps the first value.
			if (RelatorioResult.Task.Status != TaskStatus.RanToCompletion && !Fechando)
			{
				Fechando = true;
				await PopModalAsync();
			}

			RelatorioResult.TrySetResult(cliente);
		}

		bool showTaskResult = false;

		public Task<object> Result(int timer = 0)
		{
			// Turns on the back-button handling in OnBackButtonPressed.
			showTaskResult = true;

			if (timer > 0)
			{
				// Seconds are turned into milliseconds for the countdown loop.
				timerCount = timer * 1000;
				WaitingSelectedItem = false;

				IncrementTimer();

				// Polls once a second and re-enables closing once the countdown has reached 1.
				Task.Run(async () =>
				{
					while (Timer2 < 1)
					{
						await Task.Delay(1000);
					}

					WaitingSelectedItem = true;
				});
			}

			return RelatorioResult?.Task;
		}

	}

}
