/*
 * Builds Xamarin.Forms pages from a PageName value and shows them by pushing, pushing modally or
 * replacing the application's main page. The three public show methods all funnel into RunAsync
 * with an operation code of 1, 2 or 3. RunAsync creates the page, binds a Base-derived parameter
 * as its binding context, then navigates through Application.Current.MainPage. Replacing the main
 * page stores a weak page reference and a TaskCompletionSource in fields, so the Appearing handler
 * can complete the returned task. The pop methods act on the current main page's stacks, and a
 * small selector maps carousel items 1 to 3 to three templates.
 */
using commerce.Pages.Clientes;
using commerce.Pages.Clientes.Pendentes;
using commerce.Pages.Km;
using commerce.Pages.Pedidos;
using commerce.Pages.Pedidos.Kits;
using commerce.Pages.Produtos;
using commerce.Pages.Relatorios;
using commerce.Pages.Rotas;
using commerce.Pages.Sistema;
using commerce.ViewModels;
using commerce.ViewModels.Produtos;
using commerce.ViewModels.Services;
using System;
using System.Threading.Tasks;
using aka;
using Xamarin.Forms;
using commerce.Terminal;
using commerce.Common;

namespace commerce.Pages
{
	class NavigationServices : INavigationService
	{
		/// <summary>
		/// Re-read from TerminalParams on every access. Only the three pop methods use it, because
		/// inside RunAsync the parameter of the same name hides this property.
		/// </summary>
		bool animated { get { return TerminalParams.Instance.getBoolean(bje.RA(), true); } }

		/// <summary>
		/// Shared by RunAsync operation 3 and SetMainPageAsync_Appearing. Each main-page
		/// replacement overwrites it with a fresh source whose task the caller awaits.
		/// </summary>
		TaskCompletionSource<bool> tsc_MainPage;
		/// <summary>
		/// Weak, so the service does not keep a replaced main page alive just to unsubscribe from
		/// it later.
		/// </summary>
		WeakReference<Page> wr_MainPage;

		/// <summary>
		/// op 1 pushes, op 2 pushes modally and op 3 replaces the main page; any other op throws
		/// after the page is already built. param serves either as a constructor argument (the Guid
		/// cases) or as a binding context (Base values).
		/// </summary>
		Task RunAsync(int op, PageName pageName, object param = null, bool showTitle = true, bool animated = true)
		{
			Page p = null;

			switch (pageName)
			{
				case PageName.StartupPage:							p = new StartupPage();										break;

				case PageName.PedidoKitFixoPage:						p = new Pedido_KitFixoPage();								break;
				case PageName.PedidoKitProdutosPage:					p = new Pedido_KitProdutosPage();							break;
				case PageName.PedidoKitDetalhesPage:					p = new Pedido_KitDetalhesPage();							break;
				case PageName.PedidoConfirmaModifItensPage:			p = new PedidoConfirmaModifItensPage();						break;
				case PageName.PedidoConfirmacaoCliente:				p = new PedidoConfirmacaoClientePage();						break;
				case PageName.PedidoDescGrupoProdPage:				p = new PedidoDescGrupoProdPage();							break;
				case PageName.PedidosPage:							p = new PedidosPage();										break;
				case PageName.PedidosFiltroPage:						p = new PedidosFiltroPage();								break;
				case PageName.PedidoNegPage:							p = new PedidoNegPage();									break;
				case PageName.PedidoNegFotoDetPage:					p = new PedidoNegFotoDetPage();								break;
				case PageName.PedidoFechamentoPage:					p = new PedidoFechamentoPage();								break;
				case PageName.PedidoOptFaturamentoPage:				p = new PedidoOptFaturamentoPage();							break;
				case PageName.PedidoSubpedidosPage:					p = new PedidoSubpedidosPage();								break;
				case PageName.PedidoFechamentoTotaisPage:			p = new PedidoFechamentoTotaisPage();						break;
				// Phones get the P variant; every other idiom, such as tablet or desktop, gets the
				// T variant.
				case PageName.PrincipalPage:							p = Device.Idiom == TargetIdiom.Phone ? (Page)new PrincipalPageP() : (Page)new PrincipalPageT();		break;
				case PageName.ProdutosPage:							p = new ProdutosPage();										break;
				case PageName.ProdutosFiltroPage:					p = new ProdutosFiltroPage();								break;
				case PageName.ProdutosFiltroPage_Precos:				p = new ProdutosFiltroPage_Precos();						break;
				case PageName.ClientesPage:							p = new ClientesPage(ClientesTabTrigger.ExibeClientes);		break;
				case PageName.Pendentes_ClienteEditListPage:			p = new ClienteEditListPage();								break;
				case PageName.Pendentes_ClienteEditPage:				p = new ClienteEditPage();									break;
				case PageName.ClienteDetalhesPage:					p = new Cliente_DetalhesPage();								break;
				case PageName.ClienteTitulosPage:					p = new Cliente_TitulosPage();								break;
				case PageName.ClientesFiltroPage:					p = new Clientes_FiltroPage();								break;
				case PageName.ClienteEdit_FotoDet:					p = new ClienteEdit_FotoDet();								break;
				case PageName.RelatoriosPage:						p = new RelatoriosPage();									break;
				case PageName.AnalisesPage:							p = new AnalisesPage();										break;
				case PageName.OpcoesPage:							p = new OpcoesPage();										break;
				case PageName.LoginPage:								p = new LoginPage();										break;
				case PageName.NoticiasPage:							p = new NoticiasPage();										break;
				case PageName.Noticias_FiltroPage:					p = new Noticias_FiltroPage();								break;
				case PageName.MensagensPage:							p = new MensagensPage();									break;
				case PageName.BuscaPage:								p = new BuscaPageEx();										break;
				case PageName.MensagensDetPage:						p = new MensagensDetPage();									break;
				case PageName.MensagensEditPage:						p = new MensagensEditPage();								break;
				// Builds the same page type as PedidosPage, so any difference for quotes can come
				// only from the param bound below.
				case PageName.OrcamentosPage:						p = new PedidosPage();										break;
				case PageName.Orcamentos_AprovaPage:					p = new Orcamentos_AprovaPage();							break;
				case PageName.PedidoListaPrecosPage:					p = Device.Idiom == TargetIdiom.Phone ? (Page)new PedidoListaPrecosPageP() : (Page)new PedidoListaPrecosPageT();		break;
				case PageName.PedidoIncPreFiltro:					p = new PedidoIncPreFiltroPage();							break;
				case PageName.PedidoListaPrecos_GradePage:			p = new PedidoListaPrecos_GradePage();						break;
				case PageName.PedidoListaPrecosDetalhesPage:			p = new PedidoListaPrecosDetalhesPage();					break;
				case PageName.PedidoTabPage:							p = new PedidoTabPage();									break;
				case PageName.Pedidos_DetalhesPage:					p = new Pedidos_DetalhesPage();								break;
				// The cast unboxes param, so it must be a boxed Guid: null throws
				// NullReferenceException and another type throws InvalidCastException. A Guid is
				// not Base, so it is never bound as context.
				case PageName.ProdutoTabPage:						p = new ProdutoTabPage((Guid)param);						break;
				case PageName.Produto_FotoDetailPage:				p = new Produto_FotoDetailPage((Guid)param);				break;
				case PageName.Promocoes:
					p = new PromocoesPage();
					// A default Promocoes context is set only when no param is given. A Base param
					// would instead be bound at the step below.
					if (param == null) ((Page)p).BindingContext = new Promocoes();
					break;
				case PageName.ProdutoTabPrecosPage:					p = new ProdutoTabPrecosPage();								break;
				case PageName.ProdutoEmbalagem:						p = new Produto_EmbalagemPage();							break;
				case PageName.ProdutoFavorito:						p = new ProdutosFavoritos();								break;
				case PageName.ProdutoListaFavorito:					p = new ProdutosListagemFavoritos();						break;
				case PageName.RotaTabPage:							p = new RotaTabPage();										break;
				case PageName.ZonaTabPage:							p = new ZonaTabPage();										break;
				case PageName.KmPage:								p = new KmPage();											break;
				case PageName.RotaSeleciontaPage:					p = new Rota_SelectActionPage();							break;
				case PageName.RotasSolicitaCliente:					p = new Rota_SolicitaClientePage();							break;
				case PageName.RelatorioDetalhesPage:					p = new Relatorio_DetalhesPage();							break;
				case PageName.RelatorioDataGrid:						p = new Relatorio_DataGrid();								break;
				case PageName.RelatorioGraficoBarras:				p = new Relatorio_GraficoBarras();							break;
				case PageName.RelatorioGraficoBarrasSeries:			p = new Relatorio_GraficoBarrasSeries();					break;
				case PageName.RelatorioBuscaPedidoPage:				p = new Relatorio_BuscaPedidoPage();						break;
				case PageName.RelatorioBuscaPedidoFiltroPage:		p = new Relatorio_BuscaPedidoFiltroPage();					break;
				case PageName.RelatorioClientesPositivados:			p = new Relatorio_ClientesPositivados();					break;
				case PageName.DashboardDetail:						p = new DashboardDetailPage();								break;
				case PageName.SincronismoPage:						p = new SincronismoPage();									break;
				case PageName.SincronismoSituacaoRedePage:			p = new SincronismoSituacaoRedePage();						break;
				case PageName.ChaveDeAcesso:							p = new ChaveDeAcessoPage();								break;
				case PageName.BrowserPage:							p = new BrowserPage();										break;
				case PageName.Legendas:								p = new Legendas();											break;

				// Any PageName without a case lands here, with the page name appended to the
				// message.
				default:	throw new NotImplementedException(bje.Ra() + pageName);
			}

			// Runs after construction, so it overrides any context a page constructor set. Values
			// that are neither Base nor used by a constructor are ignored.
			if (param is Base) ((BindableObject) p).BindingContext = param;

			switch (op)
			{
				// Pushes onto the main page's navigation stack, so the main page needs a stack
				// that supports pushing, such as a NavigationPage.
				case 1:	return Application.Current.MainPage.Navigation.PushAsync(p, animated);
				// With showTitle the modal page is wrapped in its own NavigationPage, giving it a
				// title bar and a stack of its own.
				case 2:	return Application.Current.MainPage.Navigation.PushModalAsync(showTitle ? (Page)new NavigationPage(p) : p, animated);
				case 3:
				{
					// Both fields are set and the handler attached before the page is assigned, so
					// an Appearing raised during assignment already finds them.
					wr_MainPage = new WeakReference<Page>(p);
					tsc_MainPage = new TaskCompletionSource<bool>();
					p.Appearing += SetMainPageAsync_Appearing;

					if (Application.Current.MainPage == null)
					{
						// The very first main page is assigned at once on the calling thread and
						// is never wrapped, whatever showTitle says.
						Application.Current.MainPage = p;
					}
					else
					{
						// Later replacements are queued to the UI thread, so the method returns
						// before the swap takes place.
						Device.BeginInvokeOnMainThread(() => {
							if (showTitle) Application.Current.MainPage = (Page)new NavigationPage(p);
							else Application.Current.MainPage = p;
						});
					}

					// Completes on the page's first Appearing, not when the assignment finishes.
					return tsc_MainPage.Task;
				}

				default:	throw new NotImplementedException();
			}
		}

		void SetMainPageAsync_Appearing(object sender, EventArgs e)
		{
			// Unsubscribing stops later appearances from reaching SetResult, which would throw on
			// an already completed source. If the page has been collected, unsubscribing is
			// skipped.
			if (wr_MainPage.TryGetTarget(out Page p)) p.Appearing -= SetMainPageAsync_Appearing;
			tsc_MainPage.SetResult(true);
		}

		/// <summary>
		/// None of the three show methods passes animated, so RunAsync always uses its default of
		/// true and pushes always animate.
		/// </summary>
		public Task PushAsync(								PageName pageName, object param = null, bool showTitle = true) { return RunAsync(1, pageName, param, showTitle); }
		public Task PushModalAsync(							PageName pageName, object param = null, bool showTitle = true) { return RunAsync(2, pageName, param, showTitle); }
		public Task SetMainPageAsync(						PageName pageName, object param = null, bool showTitle = true) { return RunAsync(3, pageName, param, showTitle); }

		/// <summary>
		/// Pops use the stored animation setting through the property, unlike pushes.
		/// </summary>
		Task INavigationService.PopAsync()		{ return Application.Current.MainPage.Navigation.PopAsync(animated); }
		Task INavigationService.PopModalAsync() { return Application.Current.MainPage.Navigation.PopModalAsync(animated); }
		Task INavigationService.PopToRootAsync(){ return Application.Current.MainPage.Navigation.PopToRootAsync(animated); }
	}

	public class CarouselTemplateSelector : DataTemplateSelector
	{
		public DataTemplate Page1 { get ; set; }
		public DataTemplate Page2 { get; set; }
		public DataTemplate Page3 { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// Unboxing requires item to be a boxed int, otherwise InvalidCastException is thrown.
			// For example, item 2 returns Page2, while 0 or 4 throws ArgumentOutOfRangeException.
			switch ((int) item)
			{
				case 1: return Page1;
				case 2: return Page2;
				case 3: return Page3;
				default: throw new ArgumentOutOfRangeException();
			}
		}
	}
}
