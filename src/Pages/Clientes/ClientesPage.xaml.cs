/*
 * Lists customer rows from the local database, filtered by search-bar text, by the filter dialog's
 * values and by the draft number, and sorted by a column that the user can choose and save. The
 * constructor reads configuration into the static visibility flags and the starting sort column.
 * GetDataSource then builds WHERE fragments and a matching argument list on a background task
 * under a lock, and assigns the result to the list's ItemsSource on the main thread. The search
 * bar, the filter dialog and the sort menu each change page state and call GetDataSource again.
 * After Result is called the page works as a picker: a row tap, Cancel or Back completes one
 * shared TaskCompletionSource with the chosen customer or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using commerce.Controls;
using static commerce.Controls.ListView;
using ViewCell = Xamarin.Forms.ViewCell;
using commerce.Controls.Xaml;
using commerce.DB;
using commerce.Helpers;
using commerce.Infrastructure;
using commerce.Resources;
using commerce.ViewModels.Clientes;
using commerce.ViewModels.Clientes.Pendentes;
using commerce.ViewModels.Services;
using commerce.ViewModels.Sistema;
using commerce.Util;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Text.RegularExpressions;
using commerce.Common;

namespace commerce.Pages.Clientes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientesPage : BasePage
	{
        #region Visibilidade de campos

        /// <summary>
        /// These static flags are shared by every instance of the page. Within this page only the
        /// three color flags are assigned, in inicializaParametros. GetDataSource and the sort menu
        /// read the others to decide which columns the search text matches and which sort options
        /// are offered.
        /// </summary>
        public static bool NOMEIsVisible = true;
		public static bool RSOCIALIsVisible = true;
		public static bool CODIGOIsVisible = true;
		public static bool CNPJIsVisible = true;
		public static bool BAIRROIsVisible = true;
		public static bool CIDADEIsVisible = true;
		public static bool ZONAIsVisible = true;
		public static bool ENDERECOIsVisible = true;
		public static bool CORBoxSLIsVisible = true;
		public static bool COR1IsVisible = true;
		public static bool COR2IsVisible = true;
	    public static bool ESTADOIsVisible = true;
	    public static bool HOLDINGIsVisible = true;

        #endregion

        public Dictionary<string, Guid> dic;

	    /// <summary>
	    /// The field itself is never reassigned. Each query therefore starts from this empty list
	    /// rather than from the previous result.
	    /// </summary>
	    private DbReadOnlyList<CLIENTE> dataSource = new DbReadOnlyList<CLIENTE>();
        private INavigationService _navigation;

        /// <summary>
        /// Created once per page, so repeated Result calls hand out the same task. SetResult
        /// completes it at most once.
        /// </summary>
        private TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
	    private bool orderByDescendente;
	    /// <summary>
	    /// This is only the starting value. inicializaParametros may replace it, first from
	    /// configuration and then from the user's saved choice.
	    /// </summary>
	    private string orderByColumn = TEXTOS.RSOCIAL;
	    /// <summary>
	    /// Holds the raw search-bar text. It is null until the user types, and null or empty text
	    /// adds no text condition.
	    /// </summary>
	    private string where;
	    /// <summary>
	    /// Holds the filter dialog's result, keyed by column name. It stays null until the dialog
	    /// first returns and is replaced whole each time.
	    /// </summary>
	    private Dictionary<string, object> advWhere;
	    /// <summary>
	    /// Appended unchanged to every WHERE clause, so only rows matching this draft value are
	    /// listed; the default is 0.
	    /// </summary>
	    private int Rascunho;
	    /// <summary>
	    /// Background queries started by quick successive keystrokes run one after another rather
	    /// than at once. Whichever query posts its ItemsSource assignment last decides what is
	    /// shown.
	    /// </summary>
	    private readonly object lockGetDataSource = new object();

	    /// <summary>
	    /// Set to true by Result. It makes a row tap return the row instead of opening it, and it
	    /// adds the Detalhes context action to each cell.
	    /// </summary>
	    public bool ModalPage { get; set; }
        
        /// <summary>
        /// Callers clear this before the page appears to have OnAppearing drop the add-customer
        /// toolbar item.
        /// </summary>
        public bool IsVisibleNovo;

        /// <summary>
        /// inicializaParametros runs first so the flags and sort column are ready before the XAML
        /// is built and before the first query. GetDataSource and GetRowHeight both touch
        /// CLIENTESListView, so they must follow InitializeComponent.
        /// </summary>
        public ClientesPage(int Rascunho = 0)
		{
            IsVisibleNovo = true;
            this.Rascunho = Rascunho;
			inicializaParametros();

			InitializeComponent();
			GetDataSource();
			GetRowHeight();
        }

        /// <summary>
        /// Hides the search bar when scrolling starts and brings it back when scrolling ends. Fade
        /// and slide run together with a 250 ms delay, so each await lasts at least 250 ms.
        /// </summary>
        private void Handle_Scrolled(object sender, commerce.Infrastructure.EventArgs<ListViewScrollDirection> e)
        {
            if(e.Value == ListViewScrollDirection.Begin)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var t1 = CLIENTESSearchBar.FadeTo(0, 250);
                    var t2 = CLIENTESSearchBar.TranslateTo(0, -70, 250);
                    var t3 = Task.Delay(250);

                    await Task.WhenAll(t1, t2, t3);
                    // The bar is hidden only after the animation ends, so it stays visible while
                    // it slides up 70 units and fades.
                    CLIENTESSearchBar.IsVisible = false;
                });
            }
            else if(e.Value == ListViewScrollDirection.End)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The bar is made visible before animating, otherwise the fade-in and slide
                    // back to 0 could not be seen.
                    CLIENTESSearchBar.IsVisible = true;
                    var t1 = CLIENTESSearchBar.FadeTo(100, 250);
                    var t2 = CLIENTESSearchBar.TranslateTo(0, 0, 250);
                    var t3 = Task.Delay(250);

                    await Task.WhenAll(t1, t2, t3);
                });
            }
        }

        /// <summary>
        /// Reads the configured boolean array b. Its indexes line up with the column array below:
        /// index 0 code, 1 razão social, 2 name, and so on up to 9.
        /// </summary>
        private void inicializaParametros()
        {
            _navigation = DependencyService.Get<INavigationService>();
            AppConfig config = AppConfig.Instance;


            ConfigBooleanArray b = config.getBooleanArray(PARAMETROS.STRING_73);

            // Sums the same ten settings whose non-zero values add legend entries in
            // MontarLegenda. Because this is a sum, a single setting of 2 takes the same branch as
            // two settings of 1.
            int cont = (config.getInt(TEXTOS.FIELD_7)
                + config.getInt(PARAMETROS.STRING_5)
                + config.getInt(TEXTOS.FIELD_8)
                + config.getInt(PARAMETROS.STRING_6)
                + config.getInt(TEXTOS.FIELD_9)
                + config.getInt(PARAMETROS.STRING_7)
                + config.getInt(TEXTOS.FIELD_10)
                + config.getInt(PARAMETROS.STRING_8)
                + config.getInt(TEXTOS.FIELD_11)
                + config.getInt(PARAMETROS.STRING_9));

            // With no color settings, all color markers are hidden. With a total of 1, only the
            // first color can show, controlled by b[7]. With 2 or more, b[7] and b[8] control each
            // color, and the box shows if either is set. Example: cont = 2, b[7] false and b[8]
            // true gives box shown, COR1 hidden and COR2 shown.
            if (cont == 0) {
                CORBoxSLIsVisible = false;
                COR1IsVisible = false;
                COR2IsVisible = false;
            }
            else if (cont == 1)
            {
                CORBoxSLIsVisible = b[7];
                COR1IsVisible = b[7];
                COR2IsVisible = false;
            }
            else {
                CORBoxSLIsVisible = b[7] || b[8];
                COR1IsVisible = b[7];
                COR2IsVisible = b[8];
            }

            // When the razão social column (index 1) is off but the index-4 column is on, the
            // default sort moves to that index-4 column.
            if(!b[1] && b[4])
                orderByColumn = TEXTOS.STRING_1;


            // The configured filter mode indexes both b and the column array. The array is used
            // only when b enables that index. Example: orderBy 3 with b[3] true sorts by CNPJ.
            int orderBy = config.getInt(TEXTOS.CLIENTES_FilterMode);
            if(b[orderBy])
            {
                orderByColumn = new string[]
                {
                    TEXTOS.CODIGO,
                    TEXTOS.RSOCIAL,
                    TEXTOS.NOME,
                    TEXTOS.CNPJ,
                    TEXTOS.STRING_1,
                    TEXTOS.ENDERECO,
                    TEXTOS.BAIRRO,
                    String.Empty,
                    String.Empty,
                    PARAMETROS.STRING_30
                }[orderBy];
            }

            // A saved column, written by OrdenarToolbarItem_OnClicked, overrides the
            // configuration. The saved direction is read only when a column was saved and
            // otherwise stays ascending.
            string saved = UserConfig.Instance.getString(TEXTOS.CLIENTES_OrderByColumn);
            if(!String.IsNullOrEmpty(saved))
            {
                orderByColumn = saved;
                orderByDescendente = UserConfig.Instance.getBoolean(TEXTOS.CLIENTES_OrderByDesc, false);
            }
        }

		protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance. The item is found by its text, and once it has been
            // removed r is null and nothing happens.
            if(!IsVisibleNovo)
            {
                var r = ToolbarItems.FirstOrDefault(x => x.Text == TEXTOS.ADICIONAR_CLIENTE);
                if(r != null)
                    ToolbarItems.Remove(r);
            }
        }


        /// <summary>
        /// Starts the query on a background task and returns at once. Each WHERE fragment pushes
        /// its arguments into args in the same order as its placeholders. The fragments are then
        /// joined and passed to Query together with args.ToArray(), so the positional arguments
        /// line up.
        /// </summary>
        private void GetDataSource()
        {
            Task.Factory.StartNew(() =>
            {
                lock (lockGetDataSource)
                {
                    var ds = dataSource;
                    
                    string tablename = TEXTOS.TABLE_NAME;
                    string query = TEXTOS.QUERY;
                    // This local list hides the field of the same name, so the search text is
                    // reached as this.where below.
                    List<string> where = new List<string>();
                    string orderBy = String.Empty;
                    var args = new List<object>();
                    if (advWhere != null)
                    {
                        foreach (var item in advWhere)
                        {
                            // A Guid value counts only when it is not Guid.Empty, which is the
                            // value the filter dialog is prefilled with for "no filter". Keys not
                            // listed in the switch are ignored.
                            if (item.Value is Guid && ((Guid)item.Value) != Guid.Empty)
                            {
                                switch (item.Key)
                                {
                                    // The group, holding, STRING_4 and zone keys all build the
                                    // same column-equals fragment from the key name. State and
                                    // corporate each use their own filter fragment. Every case
                                    // adds exactly one argument.
                                    case TEXTOS.TGRUPOCLIENTE:
                                        where.Add(TEXTOS.STRING_2 + item.Key + TEXTOS.STRING_3);
                                        args.Add(item.Value);
                                        break;
                                    case TEXTOS.HOLDING_ID:
                                    case TEXTOS.STRING_4:
                                    case TEXTOS.ZONA_ID:
                                        where.Add(TEXTOS.STRING_2 + item.Key + TEXTOS.STRING_3);
                                        args.Add(item.Value);
                                        break;
                                    case TEXTOS.STATE_ID:
                                        where.Add(TEXTOS.STATE_ID_FILTER);
                                        args.Add(item.Value);
                                        break;
                                    case TEXTOS.WHERE_CORPORATIVO:
                                        where.Add(TEXTOS.PESSOA_IDS_FILTER);
                                        args.Add(item.Value);
                                        break;
                                }

                            }

                            // An empty CNPJ or city string likewise adds no condition.
                            if (item.Value is string && !string.IsNullOrEmpty((string) item.Value))
                            {
                                switch (item.Key)
                                {
                                    case TEXTOS.CIDADE:
                                    case TEXTOS.CNPJ:
                                        where.Add(TEXTOS.STRING_2 + item.Key + TEXTOS.STMPT);
                                        args.Add(item.Value);
                                        break;
                                }
                            }
                        }
                    }

                    // Each visible column adds one alternative, and each alternative gets its own
                    // copy of the search text as an argument. The alternatives are then wrapped
                    // into a single condition.
                    if(!String.IsNullOrEmpty(this.where))
                    {
                        List<string> filter = new List<string>();
                        if(NOMEIsVisible)
                        {
                            // Text of two or more characters uses the NOMES_FILTER fragment and a
                            // single character uses NOME_FILTER. Example: "a" picks NOME_FILTER
                            // and "ab" picks NOMES_FILTER. The razão social branch splits the same
                            // way.
                            if(this.where.Length > 1)
                            {
                                filter.Add(TEXTOS.NOMES_FILTER);
                                args.Add(this.where);
                            }
                            else
                            {
                                filter.Add(TEXTOS.NOME_FILTER);
                                args.Add(this.where);
                            }
                        }
                        if(RSOCIALIsVisible)
                        {
                            if(this.where.Length > 1)
                            {
                                filter.Add(TEXTOS.RSOCIALS_FILTER);
                                args.Add(this.where);
                            }
                            else
                            {
                                filter.Add(TEXTOS.RSOCIAL_FILTER);
                                args.Add(this.where);
                            }
                        }
                        if(CODIGOIsVisible)
                        {
                            filter.Add(TEXTOS.CODIGO_FILTER);
                            args.Add(this.where);
                        }
                        if(CNPJIsVisible)
                        {
                            filter.Add(TEXTOS.CNPJ_FILTER);
                            args.Add(this.where);
                        }
                        if(ENDERECOIsVisible)
                        {
                            filter.Add(TEXTOS.ENDERECOS_FILTER);
                            args.Add(this.where);
                        }
                        if(BAIRROIsVisible)
                        {
                            filter.Add(TEXTOS.BAIRRO_Filter);
                            args.Add(this.where);
                        }
                        if(CIDADEIsVisible)
                        {
                            filter.Add(TEXTOS.CIDADE_Filter);
                            args.Add(this.where);
                        }
                        if (ZONAIsVisible)
                        {
                            // Dots become commas before the text is matched case-insensitively
                            // against the ZONA_Filter pattern, and only the first match is used.
                            string zones = this.where.Replace(".", ",");
                            string r = TEXTOS.ZONA_Filter;
                           
                            MatchCollection matches = Regex.Matches(zones, r, RegexOptions.IgnoreCase);
                            if (matches.Count > 0)
                            {
                                Match match = matches[0];
                                string query_regex = String.Empty;
                                // Each named group is padded to four digits and comma-joined, and
                                // a group is read only if the one before it matched. Example:
                                // groups "1", "23", "5" give "0001,0023,0005". The last group is
                                // appended without padding or a comma.
                                if (match.Groups[TEXTOS.HMMM].Success)
                                {
                                    query_regex += match.Groups[TEXTOS.HMMM].Value.PadLeft(4, '0');
                                    if (match.Groups[TEXTOS.ZONA1_STRING].Success)
                                    {
                                        query_regex += "," + match.Groups[TEXTOS.ZONA1_STRING].Value.PadLeft(4, '0');
                                        if (match.Groups[TEXTOS.ZONA_REGION_STRING].Success)
                                        {
                                            query_regex += "," + match.Groups[TEXTOS.ZONA_REGION_STRING].Value.PadLeft(4, '0');
                                            if (match.Groups[TEXTOS.ZONA_GROUP_STRING].Success)
                                            {
                                                query_regex += match.Groups[TEXTOS.ZONA_GROUP_STRING].Value;
                                            }
                                        }
                                    }
                                }
                                
                            
                                // Once any match exists the zone term is added, even when the
                                // first group failed and query_regex is still empty.
                                filter.Add(TEXTOS.ZONA_ID_FILTER);
                                args.Add(query_regex);
                            }
                            
                        }

			            // If no searchable column is visible, the search text adds no condition at
			            // all.
			            if (filter.Count > 0)
			            {
                            where.Add(TEXTOS.STRING_6 + string.Join(TEXTOS.STRING_7, filter) + TEXTOS.STRING_8);
			            }
                    }

                    where.Add(TEXTOS.STRING_10 + Rascunho);

                    // The direction suffix is appended straight to the column name to form the
                    // order-by text.
                    orderBy = orderByColumn;
                    if (orderByDescendente)
                    {
                        orderBy += TEXTOS.DESC;
                    }

                    // The draft condition is always added, so the join never sees an empty list.
                    // The result is assigned on the main thread because ItemsSource belongs to the
                    // UI.
                    ds = ds.Query(tablename, query, string.Join(TEXTOS.STMPT_NO, where), orderBy, String.Empty, String.Empty, args.ToArray());
                    Device.BeginInvokeOnMainThread(
                            () => CLIENTESListView.ItemsSource = ds);
                }
                
        });
        }

        /// <summary>
        /// The tap lock keeps a double tap from opening two pages. In normal mode the lock is
        /// released once the detail page has been pushed. In picker mode the tapped row goes to
        /// SetResult, which closes the page.
        /// </summary>
        private async void CLIENTESListView_HandleItemTapped(object sender, ItemTappedEventArgs e)
		{
            if (AcquireTapLock() == false)
                return;


			if (ModalPage == false)
            {
                await Navigation.PushAsync(new ClienteTabPage(((CLIENTE)e.Item).CLIENTE_ID));
                ReleaseTapLock();
            }
            else
            {
                SetResult((CLIENTE)e.Item);
            }

		}

	    /// <summary>
	    /// Returns early once the task has completed, so a second tap or Back press cannot pop the
	    /// page a second time. The page is popped only when it, or a NavigationPage showing it, is
	    /// the top modal. The result is set after the pop, so the awaiting caller resumes with the
	    /// page already gone.
	    /// </summary>
	    private async void SetResult(CLIENTE cliente)
	    {
            
		    if (tcs.Task.Status == TaskStatus.RanToCompletion)
			    return;
		    
            if (Navigation.ModalStack.Count > 0)
		    {
		        if (Navigation.ModalStack.Last() == this ||
		            (Navigation.ModalStack.Last() is NavigationPage &&
		             (Navigation.ModalStack.Last() as NavigationPage).CurrentPage == this))
		        {
		            await Navigation.PopModalAsync();
		        }

		        tcs.TrySetResult(cliente);
		    }
		    else
		    {
		        tcs.TrySetResult(cliente);
		    }
		}

		/// <summary>
		/// In picker mode Back cancels with a null result and returns true to suppress the default
		/// navigation. If another tap holds the lock, the press is still consumed but does nothing.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			if (ModalPage)
			{
                if (AcquireTapLock())
                {
				    SetResult(null);
                    ReleaseTapLock();
                }
                return true;
			}
			return base.OnBackButtonPressed();
		}

		/// <summary>
		/// Switches the page into picker mode. It removes the pending and new-customer toolbar
		/// items and shows a cancel command that returns null.
		/// </summary>
		public Task<object> Result()
		{
			ModalPage = true;

			ToolbarItems.Remove(PendentesToolbarItem);
			ToolbarItems.Remove(NovoClienteToolbarItem);
			ShowCancelCommand = true;
			CancelCommand.Clicked += CancelarClicked;

			return tcs.Task;
		}

		void CancelarClicked(object sender, System.EventArgs e)
		{
			SetResult(null);
		}

		/// <summary>
		/// Every change in the text starts a new background query.
		/// </summary>
		void BUSCASBar_TextChanged(object sender, TextChangedEventArgs e)
		{
		    where = e.NewTextValue;
            GetDataSource();
        }

        /// <summary>
        /// CommandParameter must be a Guid or the cast throws. The edit page's result is awaited
        /// but its value is not used, and this handler takes no tap lock.
        /// </summary>
        public async void CLIENTESListview_Editar(object sender, System.EventArgs e)
        {
            MenuItem selected = (MenuItem)sender;
            var nav = DependencyService.Get<INavigationService>();
            var page = new ClienteEdit((Guid)selected.CommandParameter, false);
            await nav.PushModalAsync(PageName.Pendentes_ClienteEditPage, page, true);
            await page.Result();
        }
        /// <summary>
        /// Only shows an alert that joins the command parameter with a text constant.
        /// </summary>
        public void OnDelete(object sender, System.EventArgs e)
        {
            MenuItem selected = (MenuItem)sender;
            DisplayAlert(TEXTOS.TITLE, selected.CommandParameter + TEXTOS.STRING_11, TEXTOS.BOTAO_OK);
        }

        /// <summary>
        /// A color of zero means "no color" and adds no entry. The int is reinterpreted as an
        /// unsigned ARGB value. Example: -65536 becomes 0xFFFF0000, opaque red.
        /// </summary>
        private void AdicionaInfoLegenda(ref List<LegendaVM.Legenda> l, int hexCor, string titulo)
        {
            if (hexCor != 0)
                l.Add(new LegendaVM.Legenda() { COR = Color.FromUint((uint)hexCor), TITULO = titulo });
        }

	    /// <summary>
	    /// Checks the same ten settings summed in inicializaParametros, in a fixed order A to J.
	    /// Each non-zero setting contributes its own color and title.
	    /// </summary>
	    private List<LegendaVM.Legenda> MontarLegenda()
	    {
	        List<LegendaVM.Legenda> l = new List<LegendaVM.Legenda>();

	        if (AppConfig.Instance.getInt(TEXTOS.FIELD_7) != 0)
	            AdicionaInfoLegenda(ref l, AppConfig.Instance.getInt(TEXTOS.FILTER_BY_COLOR_A), TEXTOS.FILTER_BY_TEXTOS_A);

	        if (AppConfig.Instance.getInt(PARAMETROS.STRING_5) != 0)
	            AdicionaInfoLegenda(ref l, AppConfig.Instance.getInt(TEXTOS.FILTER_BY_COLOR_B), TEXTOS.FILTER_BY_TEXTOS_B);

	        if (AppConfig.Instance.getInt(TEXTOS.FIELD_8) != 0)
	            AdicionaInfoLegenda(ref l, AppConfig.Instance.getInt(TEXTOS.FILTER_BY_COLOR_C), TEXTOS.FILTER_BY_TEXTOS_C);

	        if (AppConfig.Instance.getInt(PARAMETROS.STRING_6) != 0)
	            AdicionaInfoLegenda(ref l, AppConfig.Instance.getInt(TEXTOS.FILTER_BY_COLOR_D), TEXTOS.FILTER_BY_TEXTOS_D);

	        if (AppConfig.Instance.getInt(TEXTOS.FIELD_9) != 0)
	            AdicionaInfoLegenda(ref l, AppConfig.Instance.getInt(TEXTOS.FILTER_BY_COLOR_E), TEXTOS.FILTER_BY_TEXTOS_E);

	        if (AppConfig.Instance.getInt(PARAMETROS.STRING_7) != 0)
	            AdicionaInfoLegenda(ref l, AppConfig.Instance.getInt(TEXTOS.FILTER_BY_COLOR_F), TEXTOS.FILTER_BY_TEXTOS_F);

	        if (AppConfig.Instance.getInt(TEXTOS.FIELD_10) != 0)
	            AdicionaInfoLegenda(ref l, AppConfig.Instance.getInt(TEXTOS.FILTER_BY_COLOR_G), TEXTOS.FILTER_BY_TEXTOS_G);

	        if (AppConfig.Instance.getInt(PARAMETROS.STRING_8) != 0)
	            AdicionaInfoLegenda(ref l, AppConfig.Instance.getInt(TEXTOS.FILTER_BY_COLOR_H), TEXTOS.FILTER_BY_TEXTOS_H);

	        if (AppConfig.Instance.getInt(TEXTOS.FIELD_11) != 0)
	            AdicionaInfoLegenda(ref l, AppConfig.Instance.getInt(TEXTOS.FILTER_BY_COLOR_I), TEXTOS.FILTER_BY_TEXTOS_I);

	        if (AppConfig.Instance.getInt(PARAMETROS.STRING_9) != 0)
	            AdicionaInfoLegenda(ref l, AppConfig.Instance.getInt(TEXTOS.FILTER_BY_COLOR_J), TEXTOS.FILTER_BY_TEXTOS_J);

            return l;
	    }

		/// <summary>
		/// Prefills the dialog with the current filter values, or Guid.Empty and an empty string
		/// when there are none. The tap lock is held until the dialog returns. The returned
		/// dictionary then replaces advWhere whole and the list is reloaded.
		/// </summary>
		async void FiltroToolbarItem_OnClicked(object sender, System.EventArgs e)
		{
			if (AcquireTapLock() == false)
				return;

            // The casts assume the filter page stores Guid values under these keys and a string
            // under the city key.
            Guid estadoId = advWhere != null && advWhere.ContainsKey(TEXTOS.STATE_ID) ? (Guid)advWhere[TEXTOS.STATE_ID] : Guid.Empty;
            Guid tipoClienteId = advWhere != null && advWhere.ContainsKey(TEXTOS.TGRUPOCLIENTE) ? (Guid)advWhere[TEXTOS.TGRUPOCLIENTE] : Guid.Empty;
            Guid holdingId = advWhere != null && advWhere.ContainsKey(TEXTOS.HOLDING_ID) ? (Guid)advWhere[TEXTOS.HOLDING_ID] : Guid.Empty;
            Guid ramoAtividadeId =
			    advWhere != null && advWhere.ContainsKey(TEXTOS.STRING_4)
			        ? (Guid)advWhere[TEXTOS.STRING_4]
			        : Guid.Empty;
            Guid zonaId = advWhere != null && advWhere.ContainsKey(TEXTOS.ZONA_ID) ? (Guid)advWhere[TEXTOS.ZONA_ID] : Guid.Empty;
            string cnpj = advWhere != null && advWhere.ContainsKey(TEXTOS.CIDADE) ? (string) advWhere[TEXTOS.CIDADE] : String.Empty;
            Guid corporativoId = advWhere != null && advWhere.ContainsKey(TEXTOS.WHERE_CORPORATIVO) ? (Guid)advWhere[TEXTOS.WHERE_CORPORATIVO] : Guid.Empty;

            var m = DependencyService.Get<INavigationService>();
            var page = new A.FiltroClientes(zonaId, estadoId, ramoAtividadeId, corporativoId, tipoClienteId, cnpj, holdingId);
            await m.PushModalAsync(PageName.ClientesFiltroPage, page, true);
            advWhere = await page.Result();
            GetDataSource();

            ReleaseTapLock();
            return;
		}

		/// <summary>
		/// Offers an ascending and a descending option for each visible column. The labels are the
		/// dictionary keys and the column identifiers are the values. The lock is released as soon
		/// as the sheet closes.
		/// </summary>
		async void OrdenarToolbarItem_OnClicked(object sender, System.EventArgs e)
		{
            if (AcquireTapLock() == false)
                return;

            var optOrdenamento = new Dictionary<string, string>();
            if (CODIGOIsVisible)
            {
                optOrdenamento.Add(AppResources.codigo + PARAMETROS.STRING_10, TEXTOS.Tcode);
                optOrdenamento.Add(AppResources.codigo + PARAMETROS.STRING_11, TEXTOS.STRING_12);
            }
            if (NOMEIsVisible)
            {
                optOrdenamento.Add(AppResources.nome + PARAMETROS.STRING_10, TEXTOS.Tname);
                optOrdenamento.Add(AppResources.nome + PARAMETROS.STRING_11, TEXTOS.STRING_13);
            }
            if (RSOCIALIsVisible)
            {
                optOrdenamento.Add(AppResources.rsocial + PARAMETROS.STRING_10, TEXTOS.Trsocial);
                optOrdenamento.Add(AppResources.rsocial + PARAMETROS.STRING_11, TEXTOS.STRING_14);
            }
            if (ENDERECOIsVisible)
            {
                optOrdenamento.Add(AppResources.endereco + PARAMETROS.STRING_10, TEXTOS.Tendereco);
                optOrdenamento.Add(AppResources.endereco + PARAMETROS.STRING_11, TEXTOS.STRING_15);
            }

            string opt = await DisplayActionSheet(AppResources.Ordenamento, AppResources.Cancelar, null, optOrdenamento.Keys.ToArray());
            ReleaseTapLock();
            // A null result, which is a dismissal, or Cancel leaves the sort unchanged.
            if (opt == null || opt == AppResources.Cancelar)
                return;

            // A value ending in the ASC marker sorts ascending once the STRING_10 suffix is
            // removed. Any other value removes STRING_11 and sorts descending.
            if (optOrdenamento[opt].EndsWith(TEXTOS.ASC))
            {
                orderByColumn = optOrdenamento[opt].Replace(PARAMETROS.STRING_10, String.Empty);
                orderByDescendente = false;
            }
            else
            {
                orderByColumn = optOrdenamento[opt].Replace(PARAMETROS.STRING_11, String.Empty);
                orderByDescendente = true;
            }

            // Both values are saved so that the next ClientesPage restores them in
            // inicializaParametros.
            UserConfig.Instance.setParam(TEXTOS.CLIENTES_OrderByColumn, orderByColumn);
            UserConfig.Instance.setParam(TEXTOS.CLIENTES_OrderByDesc, orderByDescendente);
            GetDataSource();
            return;
		}

		async void LegendasToolbarItem_OnClicked(object sender, System.EventArgs e)
		{
		    // The legend is rebuilt from configuration on each click. This handler takes no tap
		    // lock.
		    LegendaVM model = new LegendaVM(MontarLegenda(), true, false, false);
		    await _navigation.PushModalAsync(PageName.Legendas, model, true);
        }

		async void PendentesToolbarItem_OnClicked(object sender, System.EventArgs e)
		{
            if (AcquireTapLock() == false)
                return;

            var nav = DependencyService.Get<INavigationService>();
			// Pushed onto the navigation stack rather than shown modally. The lock is held until
			// the push completes.
			var page = new ClienteEditList();
            await nav.PushAsync(PageName.Pendentes_ClienteEditListPage, page, true);

            ReleaseTapLock();

            return;
		}

		/// <summary>
		/// Runs whenever a cell gets a new binding context. In picker mode it adds a Detalhes
		/// action bound to the customer ID, so the customer can be viewed without being selected.
		/// </summary>
		private void ViewCell_OnBindingContextChanged(object sender, System.EventArgs e)
		{
			ViewCell cell = sender as ViewCell;
			if (cell == null)
				return;

			if (ModalPage)
			{
				var tbDetalhes = new MenuItem() { Text = AppResources.Detalhes, Icon = TEXTOS.STRING_16 };
                tbDetalhes.SetBinding(MenuItem.CommandParameterProperty, TEXTOS.CLIENTES_ID_BINDING);
				tbDetalhes.Clicked += TbDetalhesOnClicked;

				cell.ContextActions.Add(tbDetalhes);
			}

            // When the configuration flag is off, the Editar action is found by its text and
            // removed from the cell.
            if (!AppConfig.Instance.getBoolean(PARAMETROS.STRING_32))
            {
                MenuItem r = cell.ContextActions.FirstOrDefault(x => x.Text == AppResources.Editar);
                if (r != null)
                    cell.ContextActions.Remove(r);
            }
		}

		/// <summary>
		/// Opens the detail page over the picker without completing the picker's result.
		/// </summary>
		async void TbDetalhesOnClicked(object sender, System.EventArgs eventArgs)
		{
            if (AcquireTapLock() == false)
                return;

			MenuItem tb = (MenuItem)sender;
			var id = (Guid)tb.CommandParameter;
			await Navigation.PushAsync(new ClienteTabPage(id));

            ReleaseTapLock();
		}

		/// <summary>
		/// Guid.Empty together with true asks ClienteEdit for a new customer. The lock is held
		/// until the edit page's Result completes.
		/// </summary>
		async void NovoCliente_OnClicked(object sender, System.EventArgs e)
		{
            if (AcquireTapLock() == false)
                return;

            var nav = DependencyService.Get<INavigationService>();
			var page = new ClienteEdit(Guid.Empty, true);
			await nav.PushModalAsync(PageName.Pendentes_ClienteEditPage, page, true);
			await page.Result();

            ReleaseTapLock();
        }

		/// <summary>
		/// Starts from 20 and adds one measured line height for each enabled group of fields. The
		/// two groups at b[1] and b[5]/b[6]/b[3] also add the grid row spacing. Example: with only
		/// b[0] and b[1] on, a 19-unit line and spacing 6, the height is 20 + 19 + 6 + 19 = 64.
		/// </summary>
		private void GetRowHeight()
		{
			int altura = 20;

			var b = AppConfig.Instance.getBooleanArray(PARAMETROS.STRING_73);

			int espacamentoVertical = (int)(new Grid()).RowSpacing;

			if (b[0] || b[9] || b[2])
			{
				Label l = new Label()
				{
					Text = TEXTOS.O,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
				};
				// The 4000 width keeps the sample text on one line, so the measured height is a
				// single line.
				var size = DependencyService.Get<TextMeter>().MeasureTextSize(l.Text, 4000, l.FontSize, l.FontFamily);
				altura += (int)size.Height;
			}

			if (b[1])
			{
				Label l = new Label() { Text = TEXTOS.O, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
				var size = DependencyService.Get<TextMeter>().MeasureTextSize(l.Text, 4000, l.FontSize, l.FontFamily);
				altura += espacamentoVertical + (int)size.Height;
			}

			if (b[4])
			{
				Label l = new Label() { Text = TEXTOS.O, FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
				var size = DependencyService.Get<TextMeter>().MeasureTextSize(l.Text, 4000, l.FontSize, l.FontFamily);
				altura += (int)size.Height;
			}

			if (b[5] || b[6] || b[3])
			{
				Label l = new Label()
				{
					Text = TEXTOS.O,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
				};
				var size = DependencyService.Get<TextMeter>().MeasureTextSize(l.Text, 4000, l.FontSize, l.FontFamily);
				altura += espacamentoVertical + (int)size.Height;
			}

			CLIENTESListView.RowHeight = altura;
		}
	}
}
