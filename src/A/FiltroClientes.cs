/*
 * Runs a modal customer filter dialog and hands the chosen criteria back through a task. The
 * constructor looks up each incoming Guid and the city name in the local SQLite connection while
 * holding its lock. Setting Uf reloads the city list, so the cities offered follow the chosen
 * state. The Ok and Cancel handlers, and the back button through Cancel, pop the modal page and
 * complete the task that Result() returns, either with a dictionary of criteria or with null. The
 * clear command resets every criterion to null.
 */
namespace A
{
	using commerce.Infrastructure;
	using commerce.Infrastructure.SQLite;
	using commerce.Pages;
	using commerce.ViewModels;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Xamarin.Forms;
	using commerce.DB;

	class FiltroClientes : Base
	{
		private ZONA _zona;
		private UF _uf;
		private RAMOATIVIDADE _ramoatividade;
		private CLICONCEITO _conceito;
		private CATCLIENTE _catcliente;
		private HOLDING _holding;
		private commerce.Infrastructure.Tuple<string> _cidade;
		private List<commerce.Infrastructure.Tuple<string>> _cidadesItemsSource;
		private ICommand LIMPARTODOSCommand_cmd;
		/// <summary>
		/// Completed once by Ok or Cancel; callers await its Task through Result() to learn the
		/// outcome.
		/// </summary>
		private TaskCompletionSource<Dictionary<string, object>> _taskResult;

		public ZONA Zona
		{
			get => _zona;
			set => SetProperty(ref _zona, value);
		}
		public UF Uf
		{
			get => _uf;
			set
			{
				// The cities are reloaded only when SetProperty reports a real change, so
				// assigning the same state again does not query again.
				if (SetProperty(ref _uf, value))
				{
					var instance = commerce.Util.Database.GetConnection(false);
					using (instance.Lock())
					{
						// A null state or Guid.Empty lists cities of all states; either query
						// returns at most 100 rows with f_e_e='S', sorted by city name.
						if (value != null && value.UF_ID != Guid.Empty)
							CidadesItemsSource = instance.Query<commerce.Infrastructure.Tuple<string>>(
								@"SELECT cidade AS Item1, cod_ibge AS Item2
                                    FROM CIDADES 
                                    WHERE f_e_e='S' 
                                    AND UF_ID=?
                                    ORDER BY cidade LIMIT 100", Uf.UF_ID);
						else
							CidadesItemsSource = instance.Query<commerce.Infrastructure.Tuple<string>>(
								@"SELECT cidade AS Item1, cod_ibge AS Item2
                                    FROM CIDADES 
                                    WHERE f_e_e='S' 
                                    ORDER BY cidade LIMIT 100");

						// The selected city is kept only if an item of the new list compares equal
						// to it with ==; otherwise List.Find returns null and the selection is
						// cleared.
						Cidade = CidadesItemsSource.Find(aa => { return aa == Cidade; });
						// The CidadesItemsSource setter raises no change notification, so the
						// refreshed list is announced here.
						OnPropertyChanged(nameof(CidadesItemsSource));
						OnPropertyChanged(nameof(Uf));
						OnPropertyChanged(nameof(Cidade));
					}
				}
			}
		}
		public RAMOATIVIDADE RamoAtividade
		{
			get => _ramoatividade;
			set => SetProperty(ref _ramoatividade, value);
		}
		public CLICONCEITO Conceito
		{
			get => _conceito;
			set => SetProperty(ref _conceito, value);
		}
		public CATCLIENTE Catcliente
		{
			get => _catcliente;
			set => SetProperty(ref _catcliente, value);
		}
		public HOLDING Holding
		{
			get => _holding;
			set => SetProperty(ref _holding, value);
		}
		public commerce.Infrastructure.Tuple<string> Cidade
		{
			get => _cidade;
			set => SetProperty(ref _cidade, value);
		}	
		public List<commerce.Infrastructure.Tuple<string>> CidadesItemsSource
		{
			get => _cidadesItemsSource;
			set => _cidadesItemsSource = value;
		}
		public ICommand LIMPARTODOSCommand
		{
			get => LIMPARTODOSCommand_cmd;
			private set => LIMPARTODOSCommand_cmd = value;
		}
		protected override async void Toolbar_OkCommand(object obj)
		{
			if (!AcquireTapLock()) return;
			// Prevents completing the task twice, because SetResult on an already completed
			// TaskCompletionSource throws InvalidOperationException.
			if (_taskResult.Task.Status == TaskStatus.RanToCompletion) return;

			// Unset criteria are sent as Guid.Empty or an empty string, never null. For example,
			// with only a state chosen, UF_ID holds its Guid, every other ID is Guid.Empty and
			// CIDADE is "".
			var parms = new Dictionary<string, object>();
			parms.Add("ZONA_ID", Zona?.ZONA_ID ?? Guid.Empty);
			parms.Add("UF_ID", Uf?.UF_ID ?? Guid.Empty);
			parms.Add("RAMOATIVIDADE_ID", RamoAtividade?.RAMOATIVIDADE_ID ?? Guid.Empty);
			parms.Add("CLICONCEITO_ID", Conceito?.CLICONCEITO_ID ?? Guid.Empty);
			parms.Add("CATCLI_ID", Catcliente?.CATCLI_ID ?? Guid.Empty);
			parms.Add("CIDADE", Cidade?.Item1 ?? string.Empty);
			parms.Add("HOLDING_ID", Holding?.HOLDING_ID ?? Guid.Empty);

			// The page is popped before the result is set, so the awaiting caller resumes after
			// the dialog is gone.
			await CurrentPage.PopModalAsync();
			_taskResult.SetResult(parms);
		}

		protected override async void Toolbar_CancelCommand(object obj)
		{
			if (!AcquireTapLock()) return;
			if (_taskResult.Task.Status == TaskStatus.RanToCompletion) return;

			await CurrentPage.PopModalAsync();
			_taskResult.SetResult(null);
		}

		public void _LIMPARTODOSCommand(object args)
		{
            Zona = null;
            // Clearing Uf also reloads the city list for all states through the Uf setter.
            Uf = null;
            RamoAtividade = null;
            Conceito = null;
            Catcliente = null;
            Holding = null;
            Cidade = null;
        }

        internal override bool? OnBackButtonPressed(object sender, EventArgs e)
        {
            Toolbar_CancelCommand(null); // dispara o CANCEL neste caso
			return true;
		}

		public Task<Dictionary<string, object>> Result()
		{
			return _taskResult.Task;
		}

		public FiltroClientes(Guid zona, Guid uf, Guid ramoativ, Guid conceito, Guid catcli, string cidade, Guid holding)
        {
            _taskResult = new TaskCompletionSource<Dictionary<string, object>>();

            LIMPARTODOSCommand = new Command(_LIMPARTODOSCommand);

			var instance = commerce.Util.Database.GetConnection(false);
            using (instance.Lock())
            {
				if (zona != Guid.Empty)
					Zona = instance.Find<ZONA>(zona);
				if (uf != Guid.Empty)
					Uf = instance.Find<UF>(uf);
				if (ramoativ != Guid.Empty)
					RamoAtividade = instance.Find<RAMOATIVIDADE>(ramoativ);
				if (conceito != Guid.Empty)
					Conceito = instance.Find<CLICONCEITO>(conceito);
				if (catcli != Guid.Empty)
					Catcliente = instance.Find<CATCLIENTE>(catcli);
				if (holding != Guid.Empty)
					Holding = instance.Find<HOLDING>(holding);

                // This is still null here only when no state was given or found; when a state was
                // found, the Uf setter has already filled it.
                if (CidadesItemsSource == null)
				{
                    if (Uf != null)
                        CidadesItemsSource = instance.Query<commerce.Infrastructure.Tuple<string>>(
                            @"SELECT cidade AS Item1, cod_ibge AS Item2
                                FROM CIDADES 
                                WHERE f_e_e='S' 
                                AND UF_ID=?
                                ORDER BY cidade LIMIT 100", Uf.UF_ID);
                    else
                        CidadesItemsSource = instance.Query<commerce.Infrastructure.Tuple<string>>(
                            @"SELECT cidade AS Item1, cod_ibge AS Item2
                                FROM CIDADES 
                                WHERE f_e_e='S' 
                                ORDER BY cidade LIMIT 100");
				}
				
				// The initial city is matched by name against Item1; a name not in the loaded list
				// leaves Cidade null.
				Cidade = CidadesItemsSource.Find(aa => { return aa.Item1 == cidade; });
			}
		}
	}
}
