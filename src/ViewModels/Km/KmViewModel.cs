/*
 * Records a vehicle's odometer readings as sessions. At load it reads the newest KM row to decide
 * whether the user opens a new session (a start reading) or closes the open one (an end reading
 * plus expenses and notes). The OK command checks the entered reading against terminal settings.
 * When the reading is out of range, it shows the authorization code field instead of saving.
 * Otherwise it inserts or updates the row. Shown through Result, the page is modal and completes a
 * TaskCompletionSource through Finish; otherwise it simply pops off the navigation stack.
 */
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using commerce.Common;

namespace commerce.ViewModels.Km
{
	public class KmViewModel : Base
	{
		#region Propeties
		private DateTime _data;
		public DateTime Data
		{
			get { return _data; }
			set { SetProperty(ref _data, value); }
		}


		private int _km;
		public int KmInformado
		{
			get { return _km; }
			set { _km = value; }
		}


		bool _isVisibleKmIni;
		public bool IsVisibleKmIni
		{
			get { return _isVisibleKmIni; }
			set { SetProperty(ref _isVisibleKmIni, value); }
		}


		bool _isVisibleKmFim;
		public bool IsVisibleKmFim
		{
			get { return _isVisibleKmFim; }
			// The computed visibility properties have no setters, so changing this flag raises
			// their change notifications here.
			set { if (SetProperty(ref _isVisibleKmFim, value)) { OnPropertyChanged("IsVisibleOcorrencia"); OnPropertyChanged("IsVisibleAlmoco"); OnPropertyChanged("IsVisibleJanta"); OnPropertyChanged("IsVisibleHotel"); OnPropertyChanged("IsVisiblePedagio"); } }
		}


		bool _isVisibleCodAutorizacao;
		public bool IsVisibleCodAutorizacao
		{
			get { return _isVisibleCodAutorizacao; }
			set { SetProperty(ref _isVisibleCodAutorizacao, value); }
		}


		int _codAutorizacao;
		public int CodigoAutorizacao
		{
			get { return _codAutorizacao; }
			set { _codAutorizacao = value; }
		}

		public bool IsVisibleOcorrencia
		{
			get { return IsVisibleKmFim; }
		}


		string _ocorrencias;
		public string Ocorrencias
		{
			get { return _ocorrencias; }
			set { _ocorrencias = value; }
		}

		public bool IsVisibleAlmoco
		{
			// Shown only when closing a session and the terminal setting is enabled, which
			// defaults to false.
			get { return IsVisibleKmFim && TerminalParams.Instance.getBoolean(Constants.SETTING_VALOR_ALMOCO, false); }
		}

		decimal _vlAlmoco;
		public decimal ValorAlmoco
		{
			get { return _vlAlmoco; }
			set { _vlAlmoco = value; }
		}

		public bool IsVisibleJanta
		{
			get { return IsVisibleKmFim && TerminalParams.Instance.getBoolean(Constants.SETTING_VALOR_JANTA, false); }
		}

		decimal _vlJanta;
		public decimal ValorJanta
		{
			get { return _vlJanta; }
			set { _vlJanta = value; }
		}

		public bool IsVisibleHotel
		{
			get { return IsVisibleKmFim && TerminalParams.Instance.getBoolean(Constants.SETTING_VALOR_HOTEL, false); }
		}

		decimal _vlHotel;
		public decimal ValorHotel
		{
			get { return _vlHotel; }
			set { _vlHotel = value; }
		}

		public bool IsVisiblePedagio
		{
			get { return IsVisibleKmFim && TerminalParams.Instance.getBoolean(Constants.SETTING_VALOR_PEDAGIO, false); }
		}

		decimal _vlPedagio;
		public decimal ValorPedagio
		{
			get { return _vlPedagio; }
			set { _vlPedagio = value; }
		}
		#endregion

		/// <summary>
		/// Holds the newest KM row loaded at initialization, or the row just inserted by the OK
		/// command.
		/// </summary>
		DB.KM _km_;
		bool isModal;
		/// <summary>
		/// True means OK inserts a new start record; false means OK closes _km_.
		/// </summary>
		bool isKmIni = true;
		/// <summary>
		/// Makes Finish run only once, so SetResult is not called twice on the same
		/// TaskCompletionSource, which would throw.
		/// </summary>
		bool finishing;


		public KmViewModel()
		{
			Title = AppResources.Km;
			// Not awaited, so _km_, isKmIni and the visibility flags are set some time after
			// construction.
			Task.Run(Initialization);
		}

		/// <summary>
		/// Completed by Finish with true after a save and false on cancel or back; Result awaits
		/// it.
		/// </summary>
		TaskCompletionSource<bool> taskCompletion = new TaskCompletionSource<bool>();


		#region Override Methods
		protected override async void Toolbar_OkCommand(object args)
		{
			if (AcquireTapLock())
			{
				var autorized = false;

				var con = Util.Database.GetAsyncConnection();

				// A code is checked only when its field is shown and non-zero; a rejected code
				// releases the lock and leaves without a message.
				if (IsVisibleCodAutorizacao && CodigoAutorizacao != 0)
				{
					autorized = await Auth.Autorizado(CodigoAutorizacao);

					if (!autorized)
					{
						ReleaseTapLock();
						return;
					}
				}

				if (isKmIni)
				{
					if (!autorized)
					{
						var KmLimitMax = TerminalParams.Instance.getInt(Constants.SETTING_KM_MAXIMO);
						var KmLimitMin = TerminalParams.Instance.getInt(Constants.SETTING_KM_MINIMO);

						// Applies only when the previous session has a real end date. Example:
						// KMFINAL 1000, minimum 50, maximum 100 give an accepted range of 950 to
						// 1050, so a reading of 1100 shows the code field.
						if (_km_ != null && _km_.DATAFIM > new DateTime(1970, 1, 1) && ((decimal)KmInformado < (_km_.KMFINAL - KmLimitMin) || (decimal)KmInformado > (_km_.KMFINAL + KmLimitMax)))
						{
							IsVisibleCodAutorizacao = true;
							await DisplayAlert(AppResources.Atencao, AppResources.KmIniForaInterval, AppResources.Ok);
							ReleaseTapLock();
							return;
						}
					}

					_km_ = new DB.KM
					{
						DATAINI = DateTime.Now,
						KMINICIAL = (decimal)KmInformado,
						AUTINICIAL = autorized ? 1 : 0
					};
					await con.InsertAsync(_km_);
				}
				else
				{
					if (!autorized && _km_ != null)
					{
						if (_km_.KMINICIAL > (decimal)KmInformado)
						{
							await DisplayAlert(AppResources.Atencao, AppResources.KmFimMenorQueIni, AppResources.Ok);
							ReleaseTapLock();
							return;
						}

						decimal KmMaximo = TerminalParams.Instance.getDecimal(Constants.SETTING_KM_LIMITE);
						// Daily limit is the monthly km limit divided by the day count that
						// diasUteisEntreDatas returns for the first to last day of this month,
						// raised by the margin percent. Example: 4400 km, 22 days and a 10% margin
						// give 200 × 1.1 = 220, so a 230 km trip needs a code.
						var datNow = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
						var datNow2 = datNow.AddMonths(1).AddDays(-1);
						int diasUteis = Util.Util.diasUteisEntreDatas(datNow, datNow2, DayOfWeek.Saturday, true);
						var Margem = 1 + TerminalParams.Instance.getDecimal(Constants.SETTING_KM_MARGEM_LIMITE) / 100;
						var Limite = (KmMaximo / (decimal)diasUteis) * Margem;

						if (((decimal)KmInformado - _km_.KMINICIAL) > Limite)
						{
							IsVisibleCodAutorizacao = true;
							await DisplayAlert(AppResources.Atencao, AppResources.KmForaLimitAceito, AppResources.Ok);
							ReleaseTapLock();
							return;
						}
					}

					// Closing fills the end fields of the same row, including expense values that
					// may be zero when hidden, and updates it.
					_km_.DATAFIM = DateTime.Now;
					_km_.KMFINAL = (decimal)KmInformado;
					_km_.AUTFINAL = autorized ? 1 : 0;
					_km_.VLALMOCO = ValorAlmoco;
					_km_.VLJANTA = ValorJanta;
					_km_.VLHOTEL = ValorHotel;
					_km_.VLPEDAGIO = ValorPedagio;
					_km_.OCORRENCIAS = Ocorrencias;
					await con.UpdateAsync(_km_);
				}

				if (autorized)
				{
					// Runs only after the save succeeded with an authorized code.
					Util.Util.utilizaChaveDeOperacao(CodigoAutorizacao);
				}

				if (isModal)
				{
					Finish(true);
				}
				else
				{
					await Navigation.PopAsync();
				}
				ReleaseTapLock();
				con = null;
			}
		}


		protected override async void Toolbar_CancelCommand(object args)
		{
			if (AcquireTapLock())
			{
				if (isModal)
				{
					Finish(false);
				}
				else
				{
					await Navigation.PopAsync();
				}
				ReleaseTapLock();
			}
		}

		/// <summary>
		/// Returns true to mark the back press as handled when modal; null leaves it to the base
		/// handling.
		/// </summary>
		internal override bool? OnBackButtonPressed(object sender, EventArgs e)
		{
			if (isModal)
			{
				Finish(false);
				
				return true;
			}
			return null;
		}

		async void Finish(bool ret)
		{
			if(!finishing)
			{
				finishing = true;
				await Navigation.PopModalAsync();

			    taskCompletion.SetResult(ret);
			}
		}
		#endregion
		#region Public Methods
		public async Task<bool> Result()
		{
			// Set before the push so OK, cancel and back route through Finish instead of PopAsync.
			isModal = true;
			await Navigation.PushModalAsync(PageName.KmPage, this, true);
			return await taskCompletion.Task;
		}
		#endregion

		#region Private Methods
		private async Task Initialization()
		{
			var con = Util.Database.GetAsyncConnection();

			_km_ =
				await con
				.Table<DB.KM>()
				.OrderByDescending(km => km.DATAINI)
				.FirstOrDefaultAsync();

			// Start mode when no record exists, or when the newest one began before now and has a
			// final reading above zero.
			isKmIni =
				_km_ == null || (_km_.DATAINI < DateTime.Now && _km_.KMFINAL > 0);

			IsVisibleKmIni = isKmIni;
			IsVisibleKmFim = !isKmIni;
			// While closing, Data shows when the open session began.
			Data = _km_?.DATAINI ?? DateTime.Now;

			Title = isKmIni ? AppResources.KmInicio : AppResources.KmFechamento;
		}
		#endregion
	}
}
