/*
 * Backs a modal dialog where quantities of one product are entered per size of a product grade,
 * and reports through a task whether it was confirmed. The constructor reads the value precision
 * and the stock-check options, loads per-size stock into mvEstoque and builds one CustomGrade row
 * per size number from uiOCInicial to uiOCFinal, labelled from the PRODGRADE record's DESC_n
 * columns. gravaQuantidades copies 20 decimals into the rows as text and leQuantidades parses them
 * back, both through mvQuantidades indexed by size number. OK completes the task with true after
 * the multiple and stock checks pass, while Cancel or the back button completes it with false.
 */
using commerce.Terminal;
using A;
using SysConfigKeys = commerce.Terminal.TerminalParams;
namespace commerce.ViewModels.Pedidos
{
    using commerce.Infrastructure.Mvvm;
    using commerce.Infrastructure.SQLite;
    using commerce.Resources;
    using S = A.S;
    using commerce.Util;
	using System;
	using System.Collections.ObjectModel;
	using System.Linq;
    using System.Reflection;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Xamarin.Forms;

	/// <summary>
	/// Size-grade dialog view model; tcs is completed at most once, because every path that sets
	/// its result first takes the tap lock.
	/// </summary>
	public class PedidoListaPrecos_Grade : Base
	{
		// taskCompletionSource is used to allow waiting for the dialog to close
		// and return the result.
		protected TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        /// <summary>
        /// Numeric format shared by the stock text, the multiple in the alert and the quantities
        /// written by gravaQuantidades.
        /// </summary>
        protected string msFormatDec;

        /// <summary>
        /// When true, no rows are built and both OK checks are skipped.
        /// </summary>
        protected bool mbGradeFechada;
		protected int muiMultiplo;
		/// <summary>
		/// Indexed by size number 1..20; index 0 is never used, which is why the arrays hold 21
		/// entries.
		/// </summary>
		protected decimal[] mvQuantidades;
        protected decimal[] mvEstoque;
        protected int muiOCInicial;
        protected int muiOCFinal;
        protected string msUnidadeMedida;
        protected bool mbOptEstoque_ConferirEstoque;
        protected bool mbOptEstoque_AlertarEstoque;

		/// <summary>
		/// Constructor
		/// </summary>
		public PedidoListaPrecos_Grade (Guid uiIDProdGrade, int uiOCInicial, int uiOCFinal, int uiMultiplo, String sUnidadeMedida, Guid uiProdutoID, Boolean bGradeFechada = false)
		{
			Cancelar_ToolCommand = new Command(_CancelarCommand);
			Ok_ToolCommand = new Command(_OkCommand);
			// initFields must run before setInfo, because setInfo formats mvEstoque with
			// msFormatDec.
			initFields(uiOCInicial, uiOCFinal, uiMultiplo, sUnidadeMedida, uiProdutoID, bGradeFechada);
			setInfo(uiIDProdGrade, uiOCInicial, uiOCFinal, uiMultiplo, sUnidadeMedida, uiProdutoID, bGradeFechada);
		}

        void initFields(int uiOCInicial, int uiOCFinal, int uiMultiplo, String sUnidadeMedida, Guid uiProdutoID, Boolean bGradeFechada)
        {
            mvQuantidades = new decimal[21];
            mvEstoque = new decimal[21];
            int iPrecisao = TerminalParams.Instance.getInt(SysConfigKeys.PRECISAO_VALORES);
            msFormatDec = Constant.Z;
            // The pattern is padded to precision plus 3 characters, so with a precision of 2 "#0."
            // becomes "#0.00" and 3 is shown as "3.00".
            msFormatDec = ConfigurationKeys.SIMPLE_FORMAT_DEC.PadRight(iPrecisao + 3, '0');
            mbGradeFechada = bGradeFechada;
            muiMultiplo = uiMultiplo;
            muiOCInicial = uiOCInicial;
            muiOCFinal = uiOCFinal;
            msUnidadeMedida = sUnidadeMedida;

            // A budget (Orcamento) reads its own pair of stock options instead of the order
            // options; both default to false when not configured.
            if (!S.Instance.Orcamento)
            {
                mbOptEstoque_ConferirEstoque = TerminalParams.Instance.getBoolean(SysConfigKeys.OPT_ESTOQUE_CONFERIR, false);
                mbOptEstoque_AlertarEstoque = TerminalParams.Instance.getBoolean(SysConfigKeys.OPT_ESTOQUE_ALERTAR, false);
            }
            else
            {
                mbOptEstoque_ConferirEstoque = TerminalParams.Instance.getBoolean(SysConfigKeys.OPT_ESTOQUE_ORCAMENTO_CONFERIR, false);
                mbOptEstoque_AlertarEstoque = TerminalParams.Instance.getBoolean(SysConfigKeys.OPT_ESTOQUE_ORCAMENTO_ALERTAR, false);
            }

            // mvEstoque is passed by ref and is later read by size number in setInfo and
            // _OkCommand.
            S.Instance.DB.leEstoqueGrade(uiProdutoID, ref mvEstoque);
        }

		void setInfo(Guid uiIDProdGrade, int uiOCInicial, int uiOCFinal, int uiMultiplo, String sUnidadeMedida, Guid uiProdutoID, Boolean bGradeFechada = false)
		{
			DB.PRODGRADE Grade;

			var connection = Database.GetConnection(false);
			// The lookup runs while holding the connection lock returned by Lock().
			using (connection.Lock())
			{
				Grade = connection.Find<DB.PRODGRADE>(uiIDProdGrade);
			}

			// When no PRODGRADE matches the id, the title stays at its default and GRADES is never
			// created.
			if (Grade != null)
			{
				// set title
				_Title = AppResources.grade + Constant.SPACE + Grade.DESCRICAO;

				// set values
				if (!bGradeFechada)
				{
					// _Title was set on the field, not through TITLE, so no change notification is
					// raised for it during construction.
					GRADES = new ObservableCollection<CustomGrade>();

					// uiOCInicial and uiOCFinal must lie within 0..20, since each i indexes
					// mvEstoque, which has 21 entries.
					for (int i = uiOCInicial; i <= uiOCFinal; i++)
					{
						var oItem = new CustomGrade ();
						String NomeTam = String.Format(Constant.ND3, i);

                        // obter Tam
                        var propInfo = typeof(DB.PRODGRADE).GetRuntimeProperty(NomeTam);
                        // For i = 3 the property looked up is DESC_3; a missing property or an
                        // empty value falls back to the ND text.
                        String szTam = (propInfo == null || (String)propInfo.GetValue(Grade) == Constant.Z) ? AppResources.ND : (String)propInfo.GetValue(Grade);
                        

                        // Each row shows the size name and its stock in the shared format, and IDX
                        // keeps the size number to match rows with the arrays.
                        oItem.DESCRICAO = AppResources.descricao + Constant.SPACE + szTam + Constant.COMMA_SPACE + AppResources.estoque + Constant.SPACE + mvEstoque[i].ToString (msFormatDec);
                        oItem.IDX = i;

						GRADES.Add(oItem);
					}
				}
			}
		}

		// Cancelar
		public ICommand Cancelar_ToolCommand { get; set; }

		/// <summary>
		/// Completes the task with false after starting the pop; the pop is not awaited. It takes
		/// the tap lock, so a second Cancel, or OK after it, pops no other page.
		/// </summary>
		public void _CancelarCommand()
		{
			// Without the lock, a repeated tap would pop a second page and call SetResult again,
			// which throws on a completed task.
			if (!AcquireTapLock())
				return;

			// pop modal
			Application.Current.MainPage.Navigation.PopModalAsync();

			// Reject the Task
			tcs.SetResult(false);
		}

		/// <summary>
		/// Hardware back/close path: the task is completed only when the tap lock is obtained, so a
		/// second trigger, or one after Cancel or OK, does not try to set the result again.
		/// </summary>
		internal override bool? OnBackButtonPressed(object sender, EventArgs e)
		{
			// The base handler runs whether or not the lock was taken, and its result is returned
			// unchanged.
			if (AcquireTapLock()) {
				// Reject the Task
				tcs.SetResult(false);
			}

			return base.OnBackButtonPressed(sender, e);
		}


		// Ok
		public ICommand Ok_ToolCommand { get; set; }

        public async void _OkCommand()
        {
			// Only the total over all sizes must be a multiple, not each size on its own.
			if (!mbGradeFechada && muiMultiplo > 1)
			{
				// verificar multiplo
				decimal iMultiplo = 0;
				foreach (CustomGrade item in GRADES)
				{
					decimal iValor;
					// Entries are read as leQuantidades reads them, so the formatted quantities
					// gravaQuantidades fills in count; blank or text entries count as zero.
					if (Decimal.TryParse(item.QNT, out iValor))
						iMultiplo += iValor;
				}

				// With a multiple of 6, entries 4 and 8 total 12 and pass, while 4 and 5 total 9
				// and show the alert and keep the dialog open.
				if (iMultiplo % muiMultiplo != 0)
				{
                    String szMultiplo = Constant.Z;
                    szMultiplo = muiMultiplo.ToString(msFormatDec);

                    await Application.Current.MainPage.DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS6,szMultiplo, msUnidadeMedida), AppResources.Ok);

					return;
				}
			}

            // Each size is checked on its own: a positive quantity above that size's stock stops
            // the OK with an alert.
            if (!mbGradeFechada && mbOptEstoque_ConferirEstoque)
            {
                for (int i = 1; i <= 20; i++)
                {
                    CustomGrade oItem = GRADES.FirstOrDefault(d => d.IDX == i);
                    
                    if (oItem != null)
                    {
                        decimal QNT;
                        QNT = Decimal.Zero;
                        // An entry that fails to parse counts as zero, so it never fails the stock
                        // check.
                        Decimal.TryParse(oItem.QNT, out QNT);

                        if (QNT > Decimal.Zero)
                        {
                            if (QNT > mvEstoque[i])
                            {
                                await Application.Current.MainPage.DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS4, AppResources.Ok);
                                return;
                            }

                        }
                    }
                }

            }


            // The tap lock is taken once the checks pass, so a second tap while the pop runs pops
            // no other page.
            if (!AcquireTapLock())
                return;

            // pop modal
            await Application.Current.MainPage.Navigation.PopModalAsync();

			// Ok
			tcs.SetResult(true);
		}

        public void leQuantidades(out decimal QNT_1, out decimal QNT_2, out decimal QNT_3, out decimal QNT_4, out decimal QNT_5, out decimal QNT_6, out decimal QNT_7, out decimal QNT_8, out decimal QNT_9, out decimal QNT_10,
                                       out decimal QNT_11, out decimal QNT_12, out decimal QNT_13, out decimal QNT_14, out decimal QNT_15, out decimal QNT_16, out decimal QNT_17, out decimal QNT_18, out decimal QNT_19, out decimal QNT_20)
        {
            // Every out parameter starts at zero so each one has a value before the copies below.
            QNT_1 = QNT_2 = QNT_3 = QNT_4 = QNT_5 = QNT_6 = QNT_7 = QNT_8 = QNT_9 = QNT_10 = QNT_11 = QNT_12 = QNT_13 = QNT_14 = QNT_15 = QNT_16 = QNT_17 = QNT_18 = QNT_19 = QNT_20 = Decimal.Zero;

            // Sizes with no row keep whatever mvQuantidades already held, either the value from
            // gravaQuantidades or zero from construction.
            for (int i = 1; i <= 20; i++)
            {
                CustomGrade oItem = GRADES.FirstOrDefault(d => d.IDX == i);

                if (oItem != null)
                {
                    decimal QNT;
                    QNT = Decimal.Zero;
                    Decimal.TryParse(oItem.QNT, out QNT);
                    // Parsing and the formatting in gravaQuantidades both use the current culture,
                    // so formatted values read back unchanged.
                    mvQuantidades[i] = QNT;

                }
            }

            // Index 0 is never read or written; the 20 out parameters map to sizes 1..20 in order.
            QNT_1 = mvQuantidades[1];
            QNT_2 = mvQuantidades[2];
            QNT_3 = mvQuantidades[3];
            QNT_4 = mvQuantidades[4];
            QNT_5 = mvQuantidades[5];
            QNT_6 = mvQuantidades[6];
            QNT_7 = mvQuantidades[7];
            QNT_8 = mvQuantidades[8];
            QNT_9 = mvQuantidades[9];
            QNT_10 = mvQuantidades[10];
            QNT_11 = mvQuantidades[11];
            QNT_12 = mvQuantidades[12];
            QNT_13 = mvQuantidades[13];
            QNT_14 = mvQuantidades[14];
            QNT_15 = mvQuantidades[15];
            QNT_16 = mvQuantidades[16];
            QNT_17 = mvQuantidades[17];
            QNT_18 = mvQuantidades[18];
            QNT_19 = mvQuantidades[19];
            QNT_20 = mvQuantidades[20];

        }

        public void gravaQuantidades(decimal QNT_1, decimal QNT_2, decimal QNT_3, decimal QNT_4, decimal QNT_5, decimal QNT_6, decimal QNT_7, decimal QNT_8, decimal QNT_9, decimal QNT_10, 
                                       decimal QNT_11, decimal QNT_12, decimal QNT_13, decimal QNT_14 , decimal QNT_15, decimal QNT_16, decimal QNT_17, decimal QNT_18, decimal QNT_19, decimal QNT_20)
        {
            // The values are stored even for sizes with no row, so leQuantidades later returns
            // them unchanged.
            mvQuantidades[1] = QNT_1;
            mvQuantidades[2] = QNT_2;
            mvQuantidades[3] = QNT_3;
            mvQuantidades[4] = QNT_4;
            mvQuantidades[5] = QNT_5;
            mvQuantidades[6] = QNT_6;
            mvQuantidades[7] = QNT_7;
            mvQuantidades[8] = QNT_8;
            mvQuantidades[9] = QNT_9;
            mvQuantidades[10] = QNT_10;
            mvQuantidades[11] = QNT_11;
            mvQuantidades[12] = QNT_12;
            mvQuantidades[13] = QNT_13;
            mvQuantidades[14] = QNT_14;
            mvQuantidades[15] = QNT_15;
            mvQuantidades[16] = QNT_16;
            mvQuantidades[17] = QNT_17;
            mvQuantidades[18] = QNT_18;
            mvQuantidades[19] = QNT_19;
            mvQuantidades[20] = QNT_20;
      
        // Only sizes that have a row are written back to the entry text.
        for (int i = 1; i <= 20; i++)
            {
                CustomGrade oItem = GRADES.FirstOrDefault(d => d.IDX == i);
                if (oItem != null)
                {
                    // Zero and negative amounts leave the entry blank instead of showing "0.00".
                    if (mvQuantidades[i] > Decimal.Zero)
                    {
                        oItem.QNT = mvQuantidades[i].ToString(msFormatDec);
                    }
                    else
                    {
                        oItem.QNT = Constant.Z;
                    }
                }
            }
        }

		// Title
		public string TITLE
		{
			get { return _Title; }
			set
			{
				SetProperty(ref _Title, value, ConfigurationKeys.P);
				RaisePropertyChanged(ConfigurationKeys.P);
			}
		}
        /// <summary>
        /// Starts at the ND text and is replaced in setInfo once the grade record is found.
        /// </summary>
        public string _Title = AppResources.ND;

        public ObservableCollection<CustomGrade> GRADES
        {
            get { return grades; }
            set
            {
                SetProperty(ref grades, value, ConfigurationKeys.GRAD);
                RaisePropertyChanged(ConfigurationKeys.GRAD);
            }
        }



        /// <summary>
        /// One editable row per size: DESCRICAO is the label, QNT the raw entry text and IDX the
        /// size number used to index the arrays.
        /// </summary>
        public class CustomGrade
        {
            #region PROPERTIES
            public string DESCRICAO
            {
                get { return des; }
                set { des = value; }
            }

            public string QNT
            {
                get { return qeu; }
                set { qeu = value; }
            }

            public Int32 IDX
            {
                get { return idx; }
                set { idx = value; }
            }

            private string des;
            private string qeu;
            private Int32 idx;
            #endregion PROPERTIES

        }

        // Grades
        ObservableCollection<CustomGrade> grades;


        /// <summary>
        /// Text pieces used to build the labels, the DESC_n property names and blank entries.
        /// </summary>
        static class Constant
        {
            public const string Z = "";
            public const string SPACE = " ";
            public const string COMMA_SPACE = ", ";
            /// <summary>
            /// Name of the PRODGRADE size column of a size number.
            /// </summary>
            public const string ND3 = "DESC_{0}";
        }

        /// <summary>
        /// Format pattern and the property names passed with change notifications.
        /// </summary>
        static class ConfigurationKeys
        {
            /// <summary>
            /// Start of the quantity pattern, padded with zeros to the configured precision.
            /// </summary>
            public const string SIMPLE_FORMAT_DEC = "#0.";
            /// <summary>
            /// Resolves to "TITLE", so the notification names the bound property.
            /// </summary>
            public const string P = nameof(TITLE);
            public const string GRAD = nameof(GRADES);
        }

        /// <summary>
        /// Returns Async Task
        /// </summary>
        /// <returns>Task returning Result</returns>
        public Task<bool> Result()
		{
			// Return async task
			return tcs.Task;
		}
	}
}
