/*
 * Shows a modal order filter and hands the caller's awaiting task a Filtro built from the user's
 * choices. Result pushes the page, and then waits on completitionSource. Each command or back
 * press calls SetResult, which pops the modal and then completes that source. A previous Filtro
 * passed to the constructor seeds the dates and the ids that the lazily loaded pickers preselect.
 */
using commerce.Common;
namespace commerce.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using commerce.Util;
	using commerce.DB;
	using Xamarin.Forms;
	using commerce.ViewModels;

	using commerce.Controls;

	internal class PedidosFiltroViewModel : Base
	{
		/// <summary>
		/// Filter values passed in and out: each Guid is Guid.Empty when no row was selected, and
		/// the Today, Week and Month commands leave both billing dates null.
		/// </summary>
		internal class Filtro
		{
			Guid situacao;
			public Guid Situacao
			{
				get { return situacao; }
				set { situacao = value; }
			}
			Guid cliente;
			public Guid Cliente
			{
				get { return cliente; }
				set { cliente = value; }
			}
			Guid holding;
			public Guid Holding
			{
				get { return holding; }
				set { holding = value; }
			}
			DateTime? dataIni = null;
			public DateTime? DataIni
			{
				get { return dataIni; }
				set { dataIni = value; }
			}
			DateTime? dataFim = null;
			public DateTime? DataFim
			{
				get { return dataFim; }
				set { dataFim = value; }
			}
			DateTime? dataFatIni = null;
			public DateTime? DataFatIni
			{
				get { return dataFatIni; }
				set { dataFatIni = value; }
			}
			DateTime? dataFatFim = null;
			public DateTime? DataFatFim
			{
				get { return dataFatFim; }
				set { dataFatFim = value; }
			}
		}

		/// <summary>
		/// Completed exactly once by SetResult, so an instance serves a single Result call.
		/// </summary>
		TaskCompletionSource<Filtro> completitionSource;
		/// <summary>
		/// Set before the modal pop is awaited, so a second tap during the pop cannot start another
		/// result.
		/// </summary>
		bool resultadoIniciado;

		/// <summary>
		/// Id from the previous filter, to be matched when the status list loads; Guid.Empty skips
		/// preselection.
		/// </summary>
		Guid _tppedidostatus_id;

		public List<TPPEDIDOSTATUS> SituacaoItemsource => Property.
		Get(
			async () =>
			{
				// Loads every status row, then preselects the one whose id matches; if none
				// matches, the selection becomes null.
				var itemsource = await Database.GetAsyncConnection(false).Table<TPPEDIDOSTATUS>().ToListAsync();

				if (_tppedidostatus_id != Guid.Empty)
				{
					SituacaoSelectedItem = itemsource.FirstOrDefault(_ =>
					{
						return _.TPPEDIDOSTATUS_ID == _tppedidostatus_id;
					});
				}

				return itemsource;
			}
		);

		TPPEDIDOSTATUS situacaoSelectedItem;
		public TPPEDIDOSTATUS SituacaoSelectedItem
		{
			get { return situacaoSelectedItem; }
			set { SetProperty(ref situacaoSelectedItem, value); }
		}

		Guid _cliente_id;

		public List<CLIENTE> ClienteItemsource => Property.
		Get(
			async () =>
			{
				var itemsource = await Database.GetAsyncConnection(false).Table<CLIENTE>().ToListAsync();

				if (_cliente_id != Guid.Empty)
				{
					ClienteSelectedItem = itemsource.FirstOrDefault(_ =>
					{
						return _.CLIENTE_ID == _cliente_id;
					});
				}

				return itemsource;
			}
		);

		CLIENTE clienteSelectedItem;
		public CLIENTE ClienteSelectedItem
		{
			get { return clienteSelectedItem; }
			set { SetProperty(ref clienteSelectedItem, value); }
		}

		Guid _holding_id;

		public List<HOLDING> HoldingItemsource => Property.
		Get(
			async () =>
			{
				var itemsource = await Database.GetAsyncConnection(false).Table<HOLDING>().ToListAsync();

				if (_holding_id != Guid.Empty)
				{
					HoldingSelectedItem = itemsource.FirstOrDefault(_ =>
					{
						return _.HOLDING_ID == _holding_id;
					});
				}

				return itemsource;
			}
		);

		HOLDING holdingSelectedItem;
		public HOLDING HoldingSelectedItem
		{
			get { return holdingSelectedItem; }
			set { SetProperty(ref holdingSelectedItem, value); }
		}

		/// <summary>
		/// The constructor always overwrites these MinValue/MaxValue initial values with the
		/// current month.
		/// </summary>
		DateTime dataIni = DateTime.MinValue;
		public DateTime DataIni
		{
			get { return dataIni; }
			set { SetProperty(ref dataIni, value); }
		}
		DateTime dataFim = DateTime.MaxValue;
		public DateTime DataFim
		{
			get { return dataFim; }
			set { SetProperty(ref dataFim, value); }
		}

		DateTime dataFatIni = DateTime.MinValue;
		public DateTime DataFatIni
		{
			get { return dataFatIni; }
			set { SetProperty(ref dataFatIni, value); }
		}
		DateTime dataFatFim = DateTime.MaxValue;
		public DateTime DataFatFim
		{
			get { return dataFatFim; }
			set { SetProperty(ref dataFatFim, value); }
		}

		public Command PedidosDeHojeCommand
		{
			get;
			set;
		}
		void PedidosDeHojeCommand_Execute()
		{
			// The tap lock keeps a double tap from building two results; it is released after
			// SetResult starts the pop.
			if (AcquireTapLock() == false)
				return;

			SetResult(new Filtro()
			{
				Situacao = SituacaoSelectedItem?.TPPEDIDOSTATUS_ID ?? Guid.Empty,
				Cliente = ClienteSelectedItem?.CLIENTE_ID ?? Guid.Empty,
				Holding = HoldingSelectedItem?.HOLDING_ID ?? Guid.Empty,
				DataIni = DateTime.Today,
				DataFim = DateTime.Today,
				DataFatIni = null,
				DataFatFim = null
			});

			ReleaseTapLock();
		}

		public Command PedidosDaSemanaCommand
		{
			get;
			set;
		}
		void PedidosDaSemanaCommand_Execute()
		{
			if (AcquireTapLock() == false)
				return;

			// Spread is the distance from the culture's first weekday to Saturday, plus one: 7
			// when the week starts on Sunday, and 6 when it starts on Monday.
			int spread = DayOfWeek.Saturday - System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 1;
			// Days since the week began. With a Monday start, a Wednesday (3) gives (6+3)%7=2 and
			// a Sunday (0) gives 6; with a Sunday start it equals DayOfWeek.
			int domOffs = (spread + (int)DateTime.Today.DayOfWeek) % 7;
			// Start of the current week; DataFim adds six days to cover seven days inclusive.
			DateTime hoje = DateTime.Today.AddDays(-1 * domOffs).Date;

			SetResult(new Filtro()
			{
				Situacao = SituacaoSelectedItem?.TPPEDIDOSTATUS_ID ?? Guid.Empty,
				Cliente = ClienteSelectedItem?.CLIENTE_ID ?? Guid.Empty,
				Holding = HoldingSelectedItem?.HOLDING_ID ?? Guid.Empty,
				DataIni = hoje,
				DataFim = hoje.AddDays(6),
				DataFatIni = null,
				DataFatFim = null
			});

			ReleaseTapLock();
		}

		public Command PedidosDoMesCommand
		{
			get;
			set;
		}
		/// <summary>
		/// Computed once in the constructor, so a page left open past midnight at month end keeps
		/// the old month.
		/// </summary>
		DateTime primeiroDiaDoMes;
		DateTime ultimoDiaDoMes;
		void PedidosDoMesCommand_Execute()
		{
			if (AcquireTapLock() == false)
				return;

			SetResult(new Filtro()
			{
				Situacao = SituacaoSelectedItem?.TPPEDIDOSTATUS_ID ?? Guid.Empty,
				Cliente = ClienteSelectedItem?.CLIENTE_ID ?? Guid.Empty,
				Holding = HoldingSelectedItem?.HOLDING_ID ?? Guid.Empty,
				DataIni = primeiroDiaDoMes,
				DataFim = ultimoDiaDoMes,
				DataFatIni = null,
				DataFatFim = null
			});

			ReleaseTapLock();
		}

		internal PedidosFiltroViewModel(Filtro result)
		{
			primeiroDiaDoMes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
			// The first day of next month minus one day. For example, in February of a leap year,
			// March 1 minus one day gives the 29th.
			ultimoDiaDoMes = primeiroDiaDoMes.AddMonths(1).AddDays(-1).Date;

			DataIni = primeiroDiaDoMes;
			DataFim = ultimoDiaDoMes;

			DataFatIni = primeiroDiaDoMes;
			DataFatFim = ultimoDiaDoMes;

			// Only dates with values replace the month defaults, and a null Filtro keeps the
			// current month for both ranges.
			if (result != null)
			{
				_tppedidostatus_id = result.Situacao;
				_cliente_id = result.Cliente;
				_holding_id = result.Holding;

				if (result.DataIni.HasValue)
				{
					DataIni = result.DataIni.Value;
				}
				if (result.DataFim.HasValue)
				{
					DataFim = result.DataFim.Value;
				}

				if (result.DataFatIni.HasValue)
				{
					DataFatIni = result.DataFatIni.Value;
				}
				if (result.DataFatFim.HasValue)
				{
					DataFatFim = result.DataFatFim.Value;
				}
			}
			Title = commerce.Resources.AppResources.FiltroDePedidos;

			// Created before the commands so that any command that fires always has a source to
			// complete.
			completitionSource = new TaskCompletionSource<Filtro>();

			PedidosDeHojeCommand = new Command(PedidosDeHojeCommand_Execute);
			PedidosDaSemanaCommand = new Command(PedidosDaSemanaCommand_Execute);
			PedidosDoMesCommand = new Command(PedidosDoMesCommand_Execute);
		}

		protected override async void Toolbar_OkCommand(object notUsed)
		{
			if (AcquireTapLock() == false)
				return;

			// Date drops any time part the pickers may carry, so each range is sent as whole days.
			SetResult(new Filtro()
			{
				Situacao = SituacaoSelectedItem?.TPPEDIDOSTATUS_ID ?? Guid.Empty,
				Cliente = ClienteSelectedItem?.CLIENTE_ID ?? Guid.Empty,
				Holding = HoldingSelectedItem?.HOLDING_ID ?? Guid.Empty,
				DataIni = DataIni.Date,
				DataFim = DataFim.Date,
				DataFatIni = DataFatIni.Date,
				DataFatFim = DataFatFim.Date
			});

			ReleaseTapLock();
		}
		protected override void Toolbar_CancelCommand(object notUsed)
		{
			// Cancel completes with null, meaning no filter was chosen.
			if (AcquireTapLock())
			{
				SetResult(null);
			}
		}

		internal override bool? OnBackButtonPressed(object sender, EventArgs e)
		{
			// Null tells the awaiting caller the filter was dismissed; SetResult's guard makes
			// this a no-op if a result is already in progress.
			SetResult(null);
			return true;
		}

		async void SetResult(Filtro ret)
		{
			// Guards against a second result: once a result has started, a later tap or back press
			// neither pops the modal again nor calls SetResult on the completed source, which
			// would throw.
			if (resultadoIniciado || completitionSource.Task.Status == TaskStatus.RanToCompletion)
				return;
			resultadoIniciado = true;

			// Popping first means the awaiter of Result resumes only after the modal has closed.
			await GetNavigation().PopModalAsync();
			completitionSource.SetResult(ret);
		}

		/// <summary>
		/// Pushes this view model's page as a modal and returns whatever SetResult later supplies,
		/// including null on cancel or back.
		/// </summary>
		public async Task<Filtro> Result()
		{
			await GetNavigation().PushModalAsync(
				PageName.PedidosFiltroPage,
				this,
				true
			);
			return await completitionSource.Task;
		}
	}
}
