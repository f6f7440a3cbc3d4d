/*
 * Lets the user choose the billing options of one subpedido: payment condition, billing date or
 * billing week/month, installments, payment form and the blocked-for-analysis flag.
 * PedidoOptFaturamentoPage2 reads terminal parameters, choosing budget or order keys. Under a
 * database lock it then filters the payment conditions through a chain of rule tables and builds a
 * cell for each enabled option. The two OnChanged handlers recompute installments and write the
 * picked value into the shared optFaturamento object. OK_OnClick validates dates, condition and
 * minimum installment value, copies every existing cell's selection into optFaturamento and passes
 * it to Subpedido.Atualiza.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using commerce.Controls;
using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;
using Nextdata.Extensions;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static A.S;
using static commerce.Util.Database;
using static commerce.Util.FormUtils;


namespace commerce.Pages.Pedidos
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PedidoOptFaturamentoPage : BasePage
	{
		/// <summary>
		/// Set only by PedidoOptFaturamentoPage2, and every other method reads it, so that call
		/// must come before the handlers or OK_OnClick run.
		/// </summary>
		private PedidoSubpedido Subpedido { get; set; }


		/// <summary>
		/// Options being edited: filled from Subpedido.c() at setup, updated by both OnChanged
		/// handlers and by OK_OnClick, then handed to Subpedido.Atualiza.
		/// </summary>
		private PedidoOpcoesDeFaturamento optFaturamento;
		/// <summary>
		/// Installments drawn by DesenhaParcelas; loaded from the order at setup, replaced by
		/// GetParcelas when condition or payment form changes, and each one is checked against the
		/// minimum in OK_OnClick.
		/// </summary>
		private List<PedidoParcela> Parcelas = new List<PedidoParcela>();


		/// <summary>
		/// Read once in PedidoOptFaturamentoPage2 from the ORCAMENTO_ keys when Instance.Orcamento
		/// is set, else from the PED_/PEDIDO_ keys; they decide which cells exist and which checks
		/// OK_OnClick applies.
		/// </summary>
		private bool mbForma;
		private bool mbCond;
		private bool mbDataFat;
		private bool mbParcelas;
		private bool mbUsarParamCond;
		private bool mbUsarParamForma;
		private bool mbCondTabP;
		private bool mbOptMultiRepres_SelInicio;
		/// <summary>
		/// Fallback minimum installment value, used in OK_OnClick only when no representative of
		/// the order has a PARCELA_MINIMA of at least 0.01.
		/// </summary>
		private decimal mdOptFinanceiro_ParcelaMinima;
		private bool mbOptFinanceiro_CndPLibOrd;
		private bool mbOptFinanceiro_TabPrecoDaCondPgto;
		/// <summary>
		/// With condition ordering on, once Instance.TitVencidos reaches the count in the next
		/// field (when that count is above zero), this value replaces the client condition's ORDEM
		/// as the highest order allowed.
		/// </summary>
		private int muiOptFinanceiro_CondPgtoTitVencidos;
		private int muiOptFinanceiro_QtTitRebaixaCondPgto;
		private bool mbOptFinanceiro_UsaPedIncompleto;

		/// <summary>
		/// Each cell stays null unless its option is enabled; OK_OnClick tests for null to know
		/// which selections to copy.
		/// </summary>
		private TableSection PARCELASSection;
		private PickerCell CONDPGTOPickerCell;
		private PickerCell ANOMESPickerCell;
		private PickerCell SEMANAPickerCell;
		private DateTimePickerCell DATAPickerCell;
		private PickerCell PORTADORPickerCell;
		private SwitCellND PEDIDOBLOQUEADOswitCellNd;


		/// <summary>
		/// Only loads the XAML; Subpedido, the flags and the cells are set by
		/// PedidoOptFaturamentoPage2.
		/// </summary>
		internal PedidoOptFaturamentoPage()
		{
			InitializeComponent();
		}

		internal void PedidoOptFaturamentoPage2(PedidoSubpedido subpedido)
		{
			Subpedido = subpedido;
			InitializeComponent();

			var appParams = TerminalParams.Instance;

			if (Instance.Orcamento)
			{
				mbForma = appParams.getBoolean(TerminalParams.ORCAMENTO_UTILIZAR_FORMA_PGTO, false);
				// Example: UTILIZAR_COND_PGTO true, COND_DE_TABELA_DE_PRECO true and
				// PERMITIR_COND_MANUAL false give false, so no condition picker is built.
				mbCond = (appParams.getBoolean(TerminalParams.ORCAMENTO_UTILIZAR_COND_PGTO, false) &&
										(!appParams.getBoolean(TerminalParams.ORCAMENTO_COND_DE_TABELA_DE_PRECO, false) || appParams.getBoolean(TerminalParams.ORCAMENTO_PERMITIR_COND_MANUAL, false)));
				// The billing date is also used when the subpedido's Faturamento requires it,
				// whatever the parameter says.
				mbDataFat = (appParams.getBoolean(TerminalParams.ORCAMENTO_USAR_DATA_FATURAMENTO, false) || Subpedido.e().Faturamento.UsarDataFaturamento);
				mbParcelas = (appParams.getBoolean(TerminalParams.ORCAMENTO_USAR_PARCELAS, false));
				mbUsarParamCond = appParams.getBoolean(TerminalParams.ORCAMENTO_UTILIZAR_PARAM_COND_PGTO, false);
				mbUsarParamForma = appParams.getBoolean(TerminalParams.ORCAMENTO_UTILIZAR_PARAM_FORMA_PGTO, false);
				mbCondTabP = appParams.getBoolean(TerminalParams.ORCAMENTO_COND_TABELA_PRECO, false);
				mbOptMultiRepres_SelInicio = appParams.getBoolean(TerminalParams.OPT_MULTI_REPRES_SEL_INICIO, false);
				mdOptFinanceiro_ParcelaMinima = appParams.getDecimal(TerminalParams.PED_PARCELA_MINIMA);
				mbOptFinanceiro_CndPLibOrd = appParams.getBoolean(TerminalParams.ORCAMENTO_COND_PERMITIDA_LIBERADA_POR_ORDEM, false);
				mbOptFinanceiro_TabPrecoDaCondPgto = appParams.getBoolean(TerminalParams.ORCAMENTO_COND_DE_TABELA_DE_PRECO, false);
				mbOptFinanceiro_UsaPedIncompleto = appParams.getBoolean(TerminalParams.ORCAMENTO_MOSTRAR_PED_INCOMPLETO, false);
			}
			else
			{
				mbForma = appParams.getBoolean(TerminalParams.PED_UTILIZAR_FORMA_PGTO, false);
				mbCond = (appParams.getBoolean(TerminalParams.PED_UTILIZAR_COND_PGTO, false) &&
										(!appParams.getBoolean(TerminalParams.PED_COND_DE_TABELA_DE_PRECO, false) || appParams.getBoolean(TerminalParams.PEDIDO_PERMITIR_COND_MANUAL, false)));
				mbDataFat = (appParams.getBoolean(TerminalParams.PED_USAR_DATA_FATURAMENTO, false) || Subpedido.e().Faturamento.UsarDataFaturamento);
				mbParcelas = (appParams.getBoolean(TerminalParams.PED_USAR_PARCELAS, false));
				mbUsarParamCond = appParams.getBoolean(TerminalParams.PED_UTILIZAR_PARAM_COND_PGTO, false);
				mbUsarParamForma = appParams.getBoolean(TerminalParams.PED_UTILIZAR_PARAM_FORMA_PGTO, false);
				mbCondTabP = appParams.getBoolean(TerminalParams.PED_COND_TABELA_PRECO, false);
				mbOptMultiRepres_SelInicio = appParams.getBoolean(TerminalParams.OPT_MULTI_REPRES_SEL_INICIO, false);
				mdOptFinanceiro_ParcelaMinima = appParams.getDecimal(TerminalParams.PEDIDO_PARCELA_MINIMA);
				mbOptFinanceiro_CndPLibOrd = appParams.getBoolean(TerminalParams.PEDIDO_COND_PERMITIDA_LIBERADA_POR_ORDEM, false);
				mbOptFinanceiro_TabPrecoDaCondPgto = appParams.getBoolean(TerminalParams.PED_COND_DE_TABELA_DE_PRECO, false);
				mbOptFinanceiro_UsaPedIncompleto = appParams.getBoolean(TerminalParams.PED_MOSTRAR_PED_INCOMPLETO, false);
			}

			// These two keys are shared by budgets and orders, so they are read outside the
			// branch.
			muiOptFinanceiro_CondPgtoTitVencidos = appParams.getInt(TerminalParams.OPT_FINANCEIRO_COND_PGTO_TIT_VENCIDOS);
			muiOptFinanceiro_QtTitRebaixaCondPgto = appParams.getInt(TerminalParams.OPT_FINANCEIRO_QT_TIT_REBAIXA_COND_PGTO);

			optFaturamento = Subpedido.c();

			var opcEntrega = Instance.OpcoesDeEntrega;

			var db = Database.GetConnection(false);

			// All rule-table reads and cell construction below happen while this lock is held.
			using (db.Lock(Monitors.PedidoOptFaturamentoPage_PedidoOptFaturamentoPage2))
			{
				if (mbCond)
				{
					List<TABP_CPGTO> tcs = null;
					// tcs stays null without mbCondTabP; it is read only under mbCondTabP, at the
					// price-table rule.
					if (mbCondTabP)
					{
						// usa cond. da tabela
						tcs = db.Table<TABP_CPGTO>().Where(i => i.ID_TABPRECO == Instance.IDTabPreco).ToList();
					}

					// True when REPRES_CPGTO has any row, but forced back to false below without
					// mbCondTabP, so the representative rule only ever applies with price-table
					// conditions.
					bool temRepresCpgtoNaTabela = (db.Table<REPRES_CPGTO>().Count() > 0);

					// Each rule table below is restricted to the current price table with
					// mbCondTabP, otherwise all its rows are used.
					var rpgs = mbCondTabP
						? db.Table<REPRES_CPGTO>().Where(i => i.ID_TABPRECO == Instance.IDTabPreco).ToList()
						: db.Table<REPRES_CPGTO>().ToList();

					if (!mbCondTabP)
						temRepresCpgtoNaTabela = false;


					var prgesps = mbCondTabP
						? db.Table<PRDGE_CPGTO>().Where(i => i.ID_TABPRECO == Instance.IDTabPreco).ToList()
						: db.Table<PRDGE_CPGTO>().ToList();

					var prgs = mbCondTabP
					  ? db.Table<PRDG_CPGTO>().Where(i => i.ID_TABPRECO == Instance.IDTabPreco).ToList()
					  : db.Table<PRDG_CPGTO>().ToList();


					var prgs_mblqs = mbCondTabP
						? db.Table<PRDGBCPGTO>().Where(i => i.ID_TABPRECO == Instance.IDTabPreco).ToList()
						: db.Table<PRDGBCPGTO>().ToList();


					var idtabpreco = Instance.IDTabPreco;

					var idCliente = Instance.Cliente.CLIENTE_ID;
					// Client and UF rules are always restricted to the current price table,
					// whatever mbCondTabP is.
					var condsCliente = db.Table<CLI_CNDPGTO>().Where(i => i.ID_TABPRECO == Instance.IDTabPreco && i.ID_CLIENTE == Instance.Cliente.CLIENTE_ID).ToList();
					var condsUf = db.Table<UF_CPGTO>().Where(i => i.ID_TABPRECO == Instance.IDTabPreco && i.ID_UF == Instance.Cliente.ID_UF).ToList();

					// Loaded only for budgets; left null for orders, which skips both ORC_CPGTO
					// rules in the loop.
					List<ORC_CPGTO> ocps = null;
					if (Instance.Orcamento)
					{
						ocps = db.Table<ORC_CPGTO>().Where(i => i.ID_TABPRECO == Instance.IDTabPreco).ToList();
					}


					// With representative selection at start, only conditions whose ID_REPRES
					// equals Subpedido.d() are listed; the DESCRICAO order becomes the picker
					// order.
					var conds = mbOptMultiRepres_SelInicio ?
						db.Table<COND_PGTO>().Where(i => i.ID_REPRES == Subpedido.d()).OrderBy(x => x.DESCRICAO).ToList() :
						db.Table<COND_PGTO>().OrderBy(x => x.DESCRICAO).ToList();

					if (Instance.Orcamento)
					{
						// Budgets drop every condition that requires a payment gateway.
						conds = conds.Where(x => !x.REQUERGATEWAYPAGAMENTO).ToList();
					}
					// Highest ORDEM allowed; stays 0 when ordering is off and the client condition
					// is not found. Example: client condition ORDEM 5, rebaixa count 3,
					// TitVencidos 4 and CondPgtoTitVencidos 2 give 2.
					var ordemMaior = 0;
					if (mbOptFinanceiro_CndPLibOrd)
					{
						var cpOrc = db.Find<COND_PGTO>(A.S.Instance.Cliente.ID_COND_PGTO);
						if (cpOrc != null)
							ordemMaior = cpOrc.ORDEM;

						if (muiOptFinanceiro_QtTitRebaixaCondPgto > 0 &&
							Instance.TitVencidos >= muiOptFinanceiro_QtTitRebaixaCondPgto)
						{
							ordemMaior = muiOptFinanceiro_CondPgtoTitVencidos;
						}
					}

					var condsValidas = new List<COND_PGTO>();

					var vlrBruto = Subpedido.C().TotalBruto;
					// A condition must pass three gates (budget-only flag, VALIDADE date, VALORMIN
					// unless COND_PGTO_SEM_VLR_MIN), then a rule chain where most rules run only
					// while it is still invalid; the UF rule can set either way, and the block and
					// order rules can only revoke.
					foreach (var cond in conds)
					{
						if (!cond.SOMENTEORC || A.S.Instance.Orcamento)
						{
							if (cond.VALIDADE.IsDateValid(true))
							{
								if (vlrBruto >= cond.VALORMIN || appParams.getBoolean(TerminalParams.COND_PGTO_SEM_VLR_MIN, false))
								{
									// Starts valid only when no filtering mode is active: no
									// price-table conditions, no representative rules and no order
									// limit.
									var valida = !mbCondTabP && !temRepresCpgtoNaTabela && !mbOptFinanceiro_CndPLibOrd;

									// A budget rule row for a product group present in the order
									// with HABILITADA false drops the condition at once, before
									// any later rule could validate it.
									if (ocps != null)
									{
										var ocp = ocps.Find(i => i.ID_COND_PGTO == cond.COND_PGTO_ID &&
											(i.ID_ESTOQUELOC == Guid.Empty || i.ID_ESTOQUELOC == Subpedido.E()) &&
											(i.ID_PRODGRUPO != Guid.Empty && Subpedido.b().QuantidadeDoGrupo(i.ID_PRODGRUPO) > 0));

										if (ocp != null)
										{
											if (!ocp.HABILITADA)
												continue;
										}
									}

									if (!valida)
									{
										if (mbOptFinanceiro_CndPLibOrd)
										{
											// With ordering on, a condition whose ORDEM does not
											// exceed ordemMaior becomes valid.
											if (ordemMaior >= cond.ORDEM)
												valida = true;
										}
									}

									if (!valida && mbCondTabP)
									{
										valida = tcs.Find(i => i.ID_COND_PGTO == cond.COND_PGTO_ID) != null;
									}


									// This second budget match only takes rows whose group
									// quantity in the order is below 0.01; a match validates.
									if (!valida && ocps != null)
									{
										var ocp = ocps.Find(i => i.ID_COND_PGTO == cond.COND_PGTO_ID &&
											(i.ID_ESTOQUELOC == Guid.Empty || i.ID_ESTOQUELOC == Subpedido.E()) &&
											(i.ID_PRODGRUPO != Guid.Empty && Subpedido.b().QuantidadeDoGrupo(i.ID_PRODGRUPO) < 0.01M));

										valida = (ocp != null);
									}

									// Valid when a row's QUANT is at most the quantity
									// QuantidadeDaRepres returns for that row's representative.
									if (!valida && temRepresCpgtoNaTabela && mbCondTabP)
									{
										valida = rpgs.Find(i => i.ID_COND_PGTO == cond.COND_PGTO_ID &&
																	 (i.ID_ESTOQUELOC == Guid.Empty || i.ID_ESTOQUELOC == Subpedido.E()) &&
																	 i.QUANT <= Subpedido.b().QuantidadeDaRepres(i.ID_REPRES)) != null;
									}

									if (!valida && prgesps.Count > 0)
									{
										// usa cond. da tabela e existe regra na tabela
										valida = prgesps.Find(i => i.ID_COND_PGTO == cond.COND_PGTO_ID &&
											(i.ID_ESTOQUELOC == Guid.Empty || i.ID_ESTOQUELOC == Subpedido.E()) &&
											i.QUANT <= Subpedido.b().QuantidadeDoGrupoEspecial(i.ID_PRODGRPESP)) != null;
									}

									bool ignoraOrdem = false;
									// Besides validating, a matching group row can set
									// ignoraOrdem, which exempts the condition from the order
									// limit below.
									if (!valida && prgs.Count > 0)
									{
										// usa cond. da tabela e existe regra na tabela
										var prg = prgs.Find(i => i.ID_COND_PGTO == cond.COND_PGTO_ID && (i.ID_ESTOQUELOC == Guid.Empty || i.ID_ESTOQUELOC == Subpedido.E()) &&
											i.QUANT <= Subpedido.b().QuantidadeDoGrupo(i.ID_PRODGRUPO));

										valida = prg != null;

										if (prg != null)
											ignoraOrdem = prg.IGNORAORDEM;
									}

									if (!valida)
									{
										// verifica condicoes de pagamento definidas para o cliente
										valida = condsCliente.Find(i => i.ID_COND_PGTO == cond.COND_PGTO_ID && i.ID_PRODGRUPO != Guid.Empty && Subpedido.b().QuantidadeDoGrupo(i.ID_PRODGRUPO) > 0) != null;
									}

									// Runs even when the condition is already valid: a matching UF
									// row sets valida to its HABILITADA, so it can enable or
									// disable.
									if (condsUf.Count > 0)
									{
										// verifica se existe alguma condicao definida para a UF do cliente
										var cond_uf = condsUf.Find(i => i.ID_COND_PGTO == cond.COND_PGTO_ID &&
										(i.ID_ESTOQUELOC == Guid.Empty || i.ID_ESTOQUELOC == Subpedido.E()));

										if (cond_uf != null)
										{
											valida = cond_uf.HABILITADA;
										}
									}

									// Revokes a valid condition when a row's VLRMBLQ is below the
									// order's total for that product group; example: VLRMBLQ 1000
									// and a group total of 1200 reject it.
									if (valida && prgs_mblqs.Any() && prgs_mblqs.Find(i => i.ID_COND_PGTO == cond.COND_PGTO_ID &&
										(i.ID_ESTOQUELOC == Guid.Empty || i.ID_ESTOQUELOC == Subpedido.E()) &&
										i.ID_PRODGRUPO != Guid.Empty && i.VLRMBLQ < Subpedido.C().TotalPorProdGrupo(i.ID_PRODGRUPO)) != null)
									{
										valida = false;
									}

									// Applies to conditions validated by any rule, so with
									// ordering on an ORDEM above ordemMaior is rejected unless the
									// group rule set ignoraOrdem.
									if (valida && mbOptFinanceiro_CndPLibOrd && !ignoraOrdem && cond.ORDEM > ordemMaior)
									{
										valida = false;
									}

									if (valida)
										condsValidas.Add(cond);
								}
							}
						}
					}

					// With no valid condition a text cell is built whose tap shows the none-found
					// alert; CONDPGTOPickerCell then stays null.
					if (condsValidas.Count == 0)
					{
						var sec1 = new TextCell();
						sec1.Text = AppResources.CondicaoDePagamento;
						sec1.Tapped += (sender, e) =>
						{
							DisplayAlert(AppResources.Atencao, AppResources.NenhumaCondPgtoEncontrada, AppResources.Ok);
						};
					}
					else
					{
						CONDPGTOPickerCell = new PickerCell
						{
							Text = AppResources.CondicaoDePagamento,
							ShowNone = false,
							DisplayMember = Constants.DESCRICAO,
						};

						CONDPGTOPickerCell.OnChanged += CONDPGTOPickerCell_OnChanged;
						// Only the filtered conditions can be picked; the stored condition is
						// offered as the initial selection.
						CONDPGTOPickerCell.ItemsSource = condsValidas;
						CONDPGTOPickerCell.SelectedValue = optFaturamento.Condicao;
					}
				}

				// Billing date mode shows either the installment list or a single date picker;
				// otherwise the week or month pickers are built when
				// Faturamento.UsarSemanaFaturamento is nonzero.
				if (mbDataFat)
				{
					if (mbParcelas)
					{
						PARCELASSection = new TableSection(AppResources.Parcelamento);
						// Only installments whose Subpedido matches this subpedido's SUBPEDIDO are
						// shown.
						Parcelas.AddRange(Instance.ParcelasPedido().Where(p => p.Subpedido == Subpedido.SUBPEDIDO));
						DesenhaParcelas();
					}
					else
					{
						DATAPickerCell = new DateTimePickerCell
						{
							Text = AppResources.Data,
						};
					}
				}
				else
				{
					if (Subpedido.e().Faturamento.UsarSemanaFaturamento != 0)
					{
						// ds is a bit mask of offered weeks: bits 1, 2, 4, 8 and 16 are weeks of
						// each month, while 256, 512 and 1024 add fixed entries for the current
						// month.
						var ds = Subpedido.e().Faturamento.UsarSemanaFaturamento;

						var usa_param = false;

						// nmeses becomes the largest FATPROG_NMESES of the order's groups whose
						// minimum the order reaches. With no such group it stays -1 and then becomes
						// 0, which means a single month in the week loop.
						int nmeses = -1;
						foreach (var pg in db.Table<PRODGRUPO>().ToList())
						{
							if (Subpedido.b().QuantidadeDoGrupo(pg.PRODGRUPO_ID) > 0)
							{
								if (pg.FATPROG_USAR != 0)
								{
									usa_param = true;
								}
								else
								{
									// Each present group without FATPROG_USAR masks ds with its
									// USARSEMANAFAT, so only weeks allowed by all such groups
									// remain.
									ds &= pg.USARSEMANAFAT;
								}

								// Compares the smallest TotalBruto among the items of Instance.H()
								// with the group's FATPROG_VLMIN.
								if (Instance.H().Min(p => p.C().TotalBruto) >= pg.FATPROG_VLMIN)
								{
									if (nmeses < pg.FATPROG_NMESES)
									{
										nmeses = pg.FATPROG_NMESES;
									}
								}
							}
						}

						if (nmeses == -1)
							nmeses = 0;

						// Any present group with FATPROG_USAR switches to a month picker with
						// nmeses entries from the current month, valued year*100+month; nmeses 2
						// offers this month and the next, while nmeses 0 gives an empty list.
						if (usa_param)
						{
							var il = new List<Infrastructure.Tuple<int, string>>();

							for (int i = 0; i < nmeses; i++)
							{
								var dt = DateTime.Today.AddMonths(i);

								il.Add(new Infrastructure.Tuple<int, string>(dt.Year * 100 + dt.Month, string.Format(AppResources.MesAnoFormat, dt)));
							}



							ANOMESPickerCell = new PickerCell
							{
								Text = AppResources.AnoMesDeFaturamento,
								ShowNone = false,
								DisplayMember = Constants.TEXTO,
							};

							ANOMESPickerCell.ItemsSource = il;
						}
						else
						{
							// prm starts at the first day of the current month; smay is the upper
							// limit: the first of next month when nmeses is 0, else today plus
							// nmeses months.
							var prm = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

							DateTime smay;
							if (nmeses == 0)
							{
								smay = prm.AddMonths(1);
							}
							else
							{
								smay = DateTime.Today.AddMonths(nmeses);
							}

							var il = new List<Infrastructure.Tuple<int, uint, string>>();

							// These three entries are added without any date check and are keyed
							// to the current month.
							if ((ds & 256) != 0)
								il.Add(new Infrastructure.Tuple<int, uint, string>(prm.Year * 100 + prm.Month, 256, AppResources.Semana1));

							if ((ds & 512) != 0)
								il.Add(new Infrastructure.Tuple<int, uint, string>(prm.Year * 100 + prm.Month, 512, AppResources.Semana2));

							if ((ds & 1024) != 0)
								il.Add(new Infrastructure.Tuple<int, uint, string>(prm.Year * 100 + prm.Month, 1024, AppResources.Semana3));

							// Covers nmeses+1 months; week k of a month is offered when day 1+7k
							// lies between today and smay. Example: with today the 10th, week 1
							// (day 8) is skipped and week 2 (day 15) is offered.
							for (int ui = 0; ui <= nmeses; ui++)
							{
								var dt = prm;

								prm = prm.AddDays(7);
								if (prm >= DateTime.Today && prm <= smay && ((ds & 1) != 0))
								{
									il.Add(new Infrastructure.Tuple<int, uint, string>(dt.Year * 100 + dt.Month, 1, string.Format(AppResources.Semana1, dt)));
								}
								prm = prm.AddDays(7);
								if (prm >= DateTime.Today && prm <= smay && ((ds & 2) != 0))
								{
									il.Add(new Infrastructure.Tuple<int, uint, string>(dt.Year * 100 + dt.Month, 2, string.Format(AppResources.Semana2, dt)));
								}

								prm = prm.AddDays(7);
								if (prm >= DateTime.Today && prm <= smay && ((ds & 4) != 0))
								{
									il.Add(new Infrastructure.Tuple<int, uint, string>(dt.Year * 100 + dt.Month, 4, string.Format(AppResources.Semana3, dt)));
								}

								prm = prm.AddDays(7);
								if (prm >= DateTime.Today && prm <= smay && ((ds & 8) != 0))
								{
									il.Add(new Infrastructure.Tuple<int, uint, string>(dt.Year * 100 + dt.Month, 8, string.Format(AppResources.Semana4, dt)));
								}

								prm = prm.AddDays(7);
								if (prm >= DateTime.Today && prm <= smay && ((ds & 16) != 0))
								{
									il.Add(new Infrastructure.Tuple<int, uint, string>(dt.Year * 100 + dt.Month, 16, string.Format(AppResources.Semana5, dt)));
								}

								// Restarts at the first day of the next month, since the five
								// 7-day steps go past it.
								prm = dt.AddMonths(1);
							}

							SEMANAPickerCell = new PickerCell
							{
								Text = AppResources.SemanaDeFaturamento,
								ShowNone = false,
								DisplayMember = Constants.AN,
							};

							SEMANAPickerCell.ItemsSource = il;

							// Preselects the entry with the stored AnoMes and Semana; if none
							// matches the selection is null, which OK_OnClick rejects.
							var sel = il.Find(i => i.Item1 == optFaturamento.AnoMes && i.Item2 == optFaturamento.Semana);

							SEMANAPickerCell.SelectedValue = sel;
						}
					}
				}

				if (mbForma)
				{
					PORTADORPickerCell = new PickerCell
					{
						Text = AppResources.FormaDePagamento,
						ShowNone = false,
						DisplayMember = Constants.DESCRICAO,
					};

					PORTADORPickerCell.OnChanged += PORTADORPickerCell_OnChanged;
					// Every PORTADOR row is offered, ordered by description.
					PORTADORPickerCell.ItemsSource = db.Table<PORTADOR>().OrderBy(x => x.DESCRICAO).ToList();
					PORTADORPickerCell.SelectedValue = optFaturamento.Portador;
				}

				if (mbOptFinanceiro_UsaPedIncompleto)
				{
					PEDIDOBLOQUEADOswitCellNd = new SwitCellND
					{
						Text = AppResources.PedidoBloqueadoAnalise,
						On = optFaturamento.PedIncompleto,
					};
				}
			}
		}

		private void PORTADORPickerCell_OnChanged(object sender, EventArgs<object> e)
		{
			// optFaturamento.Portador is assigned only at the end, so CalculaTotais below receives
			// the value stored before this change.
			PORTADOR prt = PORTADORPickerCell.SelectedValue as PORTADOR;

			if (mbDataFat && mbParcelas)
			{
				decimal vlrBruto = 0;
				// Only the first item of Instance.H() is used; when there is none, Parcelas is
				// left as it was but still redrawn.
				var sp = Instance.H().FirstOrDefault();
				if (sp != null)
				{
					// Of all the out values only the last one, the gross total, is kept.
					sp.C().CalculaTotais(optFaturamento.Condicao, optFaturamento.Portador, A.S.Instance.OpcoesDeTransporte.Frete, out decimal _, out _, out _, out _, out _, out _, out _, out _, out _, out vlrBruto);

					Parcelas = new PedidoParcelas(sp.SUBPEDIDO).GetParcelas(optFaturamento.Condicao, vlrBruto, true);
				}
				DesenhaParcelas();
			}

			optFaturamento.Portador = prt;
		}

		private void CONDPGTOPickerCell_OnChanged(object sender, EventArgs<object> e)
		{
			// Cleared first so that a null selection leaves no stale installments on screen.
			if (PARCELASSection != null)
				PARCELASSection.Clear();

			COND_PGTO cp = CONDPGTOPickerCell.SelectedValue as COND_PGTO;
			if (cp != null)
			{
				if (mbDataFat && mbParcelas)
				{
					decimal vlrBruto = 0;
					var sp = Instance.H().FirstOrDefault();
					if (sp != null)
					{
						sp.C().CalculaTotais(optFaturamento.Condicao, optFaturamento.Portador, A.S.Instance.OpcoesDeTransporte.Frete, out decimal _, out _, out _, out _, out _, out _, out _, out _, out _, out vlrBruto);

						Parcelas = new PedidoParcelas(sp.SUBPEDIDO).GetParcelas(cp, vlrBruto, true);
					}

					// The billing date follows the first installment, or today when GetParcelas
					// returns none.
					if (Parcelas.Count > 0)
						optFaturamento.Data = Parcelas[0].Data;
					else
					{
						optFaturamento.Data = DateTime.Today;
					}
					DesenhaParcelas();
				}
			}

			optFaturamento.Condicao = cp;
		}

		/// <summary>
		/// Rebuilds PARCELASSection from Parcelas; it exists only in billing-date mode with
		/// installments, which is also the only case in which the handlers call this method.
		/// </summary>
		private void DesenhaParcelas()
		{
			var mostrarValorAlt = TerminalParams.Instance.getBoolean(TerminalParams.PED_PARCELAS_NO_CHECKOUT, false);
			var mostrarDataAlt = TerminalParams.Instance.getBoolean(TerminalParams.PED_UTILIZAR_ALTERAR_PARCELAS, false);

			PARCELASSection.Clear();

			foreach (var parc in Parcelas)
            {
                // Two parameters pick the cell: neither gives read-only text, value only an entry
                // cell, date only a date picker, both a text cell with disclosure.
                if (!mostrarValorAlt && !mostrarDataAlt)
                {
                    var sec1 = new TextDetailViewCell
                    {
                        Text = string.Format("{0:d}", parc.Data),
                        Detail = string.Format(AppResources.MtPedParcela, parc.Valor),
                    };

                    PARCELASSection.Add(sec1);
                }
                else if (mostrarValorAlt && !mostrarDataAlt)
                {
                    var sec1 = new Controls.EntryCell
                    {
                        Label = string.Format("{0:d}", parc.Data),
                        Text = string.Format(AppResources.MtPedParcela, parc.Valor),
                    };

                    PARCELASSection.Add(sec1);
                }
                else if (!mostrarValorAlt & mostrarDataAlt)
                {
                    var sec1 = new DateTimePickerCell
                    {
                        Text = string.Format(AppResources.MtPedParcela, parc.Valor),
                        Date = parc.Data,
                    };

                    PARCELASSection.Add(sec1);
                }
                else
                {
                    var sec1 = new TextDetailViewCell
                    {
                        Text = string.Format("{0:d}", parc.Data),
                        Detail = string.Format(AppResources.MtPedParcela, parc.Valor),
						ShowDisclousure = true,
                    };

                    PARCELASSection.Add(sec1);
                }
            }
        }

        /// <summary>
        /// Each failing check shows an alert, releases the tap lock and returns, so nothing is
        /// saved; the order is week selected, date in range, condition, date not past, installment
        /// minimum.
        /// </summary>
        async public void OK_OnClick(object sender, EventArgs e)
		{
			if (AcquireTapLock())
			{
			var db = Database.GetConnection(false);

			using (db.Lock(Monitors.PedidoOptFaturamentoPage_OK_OnClick))
			{
				// A week picker with no entry chosen means the stored week was not among the
				// offered ones.
				if (SEMANAPickerCell != null && SEMANAPickerCell.SelectedValue == null)
				{
					await DisplayAlert(AppResources.Atencao, AppResources.DataFatForaIntPerm, AppResources.Ok);
					ReleaseTapLock();
					return;
				}

				// The picked date must lie within the Faturamento DataInicio to DataFim range,
				// inclusive.
				if (Subpedido.e().Faturamento.UsarDataFaturamento && DATAPickerCell != null && (DATAPickerCell.Date < Subpedido.e().Faturamento.DataInicio || DATAPickerCell.Date > Subpedido.e().Faturamento.DataFim))
				{
					await DisplayAlert(AppResources.Atencao, AppResources.DataFatForaIntPerm, AppResources.Ok);
					ReleaseTapLock();
					return;
				}




				// Rejecting NPARC 0 here also keeps the division by NPARC below from dividing by
				// zero.
				if (optFaturamento.Condicao == null || optFaturamento.Condicao.NPARC == 0)
				{
					await DisplayAlert(AppResources.Atencao, AppResources.PedValorDaParcInf, AppResources.Ok);
					ReleaseTapLock();
					return;
				}

				if (DATAPickerCell != null && DATAPickerCell.Date < DateTime.Today)
				{
					await DisplayAlert(AppResources.Atencao, AppResources.DataFatForaIntPerm, AppResources.Ok);
					ReleaseTapLock();
					return;
				}


				// ParcelaMbl becomes the highest PARCELA_MINIMA among the distinct representatives
				// of Instance.g().
				var represIds = Instance.g().Select(p => p.ID_REPRES).Distinct();
				var represesVrMbq = db.Table<REPRES>().Where(i => represIds.Contains(i.REPRES_ID));
				var ParcelaMbl = 0m;
				foreach (var reprparcmbq in represesVrMbq)
				{
					if (ParcelaMbl < reprparcmbq.PARCELA_MINIMA)
					{
						ParcelaMbl = reprparcmbq.PARCELA_MINIMA;
					}
				}
				if (ParcelaMbl < 0.01M)
				{
					ParcelaMbl = mdOptFinanceiro_ParcelaMinima;
				}


				if (mbParcelas)
				{
					foreach (PedidoParcela parc in Parcelas)
					{
						// A value must exceed the minimum by at least 0.00009; with minimum 50, an
						// installment of 50.00 is rejected.
						if (parc.Valor < (ParcelaMbl + 0.00009M))
						{
							await DisplayAlert(AppResources.Atencao, AppResources.PedValorDaParcInf, AppResources.Ok);
							ReleaseTapLock();
							return;
						}
					}
				}
				else
				{
					// Without an installment list the average installment is checked: gross 900
					// over 3 installments is 300, which fails a minimum of 350.
					Subpedido.C().CalculaTotais(optFaturamento.Condicao, optFaturamento.Portador, A.S.Instance.OpcoesDeTransporte.Frete, out decimal _, out _, out _, out _, out _, out _, out _, out _, out _, out decimal vlrBruto);

					if ((vlrBruto / optFaturamento.Condicao.NPARC) < (ParcelaMbl + 0.00009M))
					{
						await DisplayAlert(AppResources.Atencao, string.Format(AppResources.PedValorDaParcInf, ParcelaMbl), AppResources.Ok);
						ReleaseTapLock();
						return;
					}
				}

				// When exactly one price-table row links the chosen condition and it names a
				// payment form, that form is stored; the copy from PORTADORPickerCell below
				// overwrites it when that cell exists.
				if (mbOptFinanceiro_TabPrecoDaCondPgto && CONDPGTOPickerCell != null && CONDPGTOPickerCell.SelectedValue != null)
				{
					COND_PGTO cp = CONDPGTOPickerCell.SelectedValue as COND_PGTO;
					// ao trocar a cond de pgto seta o parametros de portador da tabela
					var tcs = db.Table<TABP_CPGTO>().Where(i => i.ID_COND_PGTO == cp.COND_PGTO_ID && i.ID_TABPRECO == Instance.IDTabPreco).ToList();
					if (tcs.Count == 1)
					{
						// seta params do protador configurado na tabela
						if (tcs[0].ID_PORTADOR != Guid.Empty)
						{
							optFaturamento.Portador = db.Find<PORTADOR>(tcs[0].ID_PORTADOR);
						}
					}
				}

				// Only a warning: saving continues after the alert.
				if (mbCond && optFaturamento.Condicao != null &&
				   (optFaturamento.Condicao.VALORMIN > Subpedido.C().TotalBruto))
				{
					await DisplayAlert(AppResources.Atencao
										   , string.Format(AppResources.PedValorMinParaNaoAting, optFaturamento.Condicao.VALORMIN.ToString("C"), AppResources.condPagto.ToLower())
										   , AppResources.Ok);
				}

				if (PEDIDOBLOQUEADOswitCellNd != null)
				{
					var ped_incomp = PEDIDOBLOQUEADOswitCellNd.On;
					// The flag is stored whichever way it is set; the alert is shown only when it
					// is on.
					optFaturamento.PedIncompleto = ped_incomp;

					if(ped_incomp)
					{
						await DisplayAlert(AppResources.Atencao, AppResources.PedidoBloqueadoSolicitacao, AppResources.Ok);
					}
				}

				// Copies from each existing cell, overriding values written earlier by the
				// handlers.
				if (CONDPGTOPickerCell != null)
				{
					optFaturamento.Condicao = (COND_PGTO)CONDPGTOPickerCell.SelectedValue;
				}

				if (PORTADORPickerCell != null)
				{
					optFaturamento.Portador = (PORTADOR)PORTADORPickerCell.SelectedValue;
				}

				if (DATAPickerCell != null)
				{
					optFaturamento.Data = DATAPickerCell.Date;
				}

				if (ANOMESPickerCell != null)
				{
					// With no month selected (an empty list), the options keep the month they had.
					Infrastructure.Tuple<int, string> anomes = (Infrastructure.Tuple<int, string>)ANOMESPickerCell.SelectedValue;
					if (anomes != null)
						optFaturamento.AnoMes = anomes.Item1;
				}

				if (SEMANAPickerCell != null)
				{
					// Not null here, since an empty week selection was rejected at the start.
					Infrastructure.Tuple<int, uint, string> anomes = (Infrastructure.Tuple<int, uint, string>)SEMANAPickerCell.SelectedValue;

						optFaturamento.AnoMes = anomes.Item1;

						optFaturamento.Semana = anomes.Item2;
				}

				// Subpedido.Atualiza receives optFaturamento with every selection copied in.
				Subpedido.Atualiza(optFaturamento);
				}
				}
		}
	}
}
