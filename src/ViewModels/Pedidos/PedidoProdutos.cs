/*
 * A view model for the screen that lists the items of the order or quote being edited. Every value
 * it shows is read from S.Instance and from terminal settings when a binding asks for it. After
 * any change, AtualizaBindings recalculates totals, raises change notifications and rebuilds
 * DataSource, showing each promotional kit as a single row. Most command handlers first await
 * VerificaBloqueio, which can dispose S.Instance and switch to the main page. They also take a tap
 * lock from Base and release it on their normal path. During an import, S.Instance.IsBusy tells
 * OnAppearing to skip its rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using commerce.Pages.Pedidos;
using commerce.Resources;
using commerce.Util;
using commerce.Terminal;
using commerce.ViewModels.Services;
using commerce.ViewModels.Sistema;
using Xamarin.Forms;
using static commerce.Resources.Valores;
using A;
using commerce.Common;
using Nextdata.Extensions;

namespace commerce.ViewModels.Pedidos
{
    /// <summary>
    /// Binds the order items screen: totals, visibility flags, the item list and the menu, add,
    /// edit, remove and finish commands.
    /// </summary>
    public class PedidoProdutos : Base
    {
        public Command MenuCommand { get; set; }

        public Command AddCommand { get; set; }
        public Command RemoveCommnad { get; set; }
        public Command EditCommand { get; set; }
        public Command FinalizarCommand { get; set; }

        /// <summary>
        /// Recomputed on every read by getCliente; AtualizaBindings raises its name through
        /// discrPed so the header follows client changes.
        /// </summary>
        public string ClienteTitulo => getCliente();
        /// <summary>
        /// Always true, so the total is shown whatever the settings say.
        /// </summary>
        public bool TotalIsVisible => true;
        /// <summary>
        /// Every visibility flag below reads its setting on each get and falls back to false when
        /// the setting is absent.
        /// </summary>
        public bool FlexIsVisible => TerminalParams.Instance.getBoolean("flexvendedor", false);
        public string Flex => $"{S.Instance.Totais.Total_Flex}";
        public bool QuantidadeIsVisible => TerminalParams.Instance.getBoolean(conferenciaQtd, false);
        /// <summary>
        /// Formats the summed quantity of all items with EstoqueToString; the null second argument
        /// is passed through as it stands.
        /// </summary>
        public string Quantidade => $"{Util.Util.EstoqueToString(S.Instance.Itens().QuantidadeTotal(), null)}";
        public string Total => $"{S.Instance.Totais.Subtotal}";
        public bool ComissaoIsVisible => TerminalParams.Instance.getBoolean(convCom, false);
        public string Comissao => $"{S.Instance.Totais.Total_Comissao}";
        public bool TotalSTIsVisible => TerminalParams.Instance.getBoolean("tela_orcamento_subtotalst", false);
        public string TotalST => $"{S.Instance.Totais.SubtotalST}";
        public bool TotalIPIIsVisible => TerminalParams.Instance.getBoolean("tela_orcamento_total_ipi", false);
        public string TotalIPI => $"{S.Instance.Totais.Total_IPI}";

        /// <summary>
        /// Backs Selected; edit and remove both act on this row and do nothing while it is null.
        /// </summary>
        PedidoProduto itemSelected;

        public PedidoProduto Selected
        {
            get => itemSelected;
            set => SetProperty(ref itemSelected, value);
        }

        /// <summary>
        /// Replaced with a new collection by AtualizaBindings instead of being changed item by
        /// item.
        /// </summary>
        ObservableCollection<PedidoProduto> produtos;

        public ObservableCollection<PedidoProduto> DataSource
        {
            get => produtos;
            set => SetProperty(ref produtos, value);
        }

        /// <summary>
        /// Only wires the commands; nothing is loaded until OnAppearing or another caller runs
        /// AtualizaBindings.
        /// </summary>
        public PedidoProdutos()
        {
            MenuCommand = new Command(whenMenuTapped);
            AddCommand = new Command(whenAddTapped);
            EditCommand = new Command(whenEditarProdutotapped);
            RemoveCommnad = new Command(_RemoveCommnad);
            FinalizarCommand = new Command(whenFinalizarPedidoTapped);
        }

        /// <summary>
        /// Read on each call, so a settings change takes effect at once in the menu, edit, remove
        /// and list grouping.
        /// </summary>
        bool isKitProm() => TerminalParams.Instance.getBoolean("utilizakitprom_ped", false);

        /// <summary>
        /// The tap lock is taken before the block check and released at the end on both paths, so a
        /// blocked screen still frees it.
        /// </summary>
        async void whenMenuTapped()
        {
            if (!AcquireTapLock())
                return;

            if (!(await VerificaBloqueio()))
            {
                var sheet = new ActionSheetConfig()
                {
                    Title = AppResources.menu,
                    UseBottomSheet = false
                };

                // Positional flags: indexes 0, 1 and 3 to 9 are read here, each enabling one menu
                // entry.
                var conf = TerminalParams.Instance.getBooleanArray("menu_pedido");

                if (conf[0])
                    sheet.Add(AppResources.cliDet, DetalheCliente);

                if (conf[1])
                    sheet.Add(AppResources.vendHist, RelatorioVendas);

                if (conf[4])
                    sheet.Add(AppResources.qntPGrup, async () => await ((App)Application.Current).PushAsync(new Pedido_GrupoQuantPage()));

                if (conf[6])
                    sheet.Add(AppResources.totOper, async () => await ((App)Application.Current).PushAsync(new Pedido_TotaisOperacaoPage()));

                if (conf[7])
                    sheet.Add(AppResources.mixBaisc, async () => await ((App)Application.Current).PushAsync(new Pedido_MixBasicoPage()));

                if (conf[8])
                    sheet.Add(AppResources.pedAuto, AbreListaPrecos);

                // The same flag at index 9 enables both the import entry and the backup entry
                // below.
                if (conf[9])
                    sheet.Add(AppResources.ImportaPedido, ImportarPedido);

                if (conf[9])
                    sheet.Add(AppResources.BackupSistema, BackupSistema);

                if (isKitProm())
                    sheet.Add(AppResources.kitPromo, whenKitPromTapped);

                //se for pedido
                if (!S.Instance.Orcamento && conf[5]) //convert_ped_orc
                    sheet.Add(string.Concat(AppResources.convertePara, " ", TerminalParams.Instance.getString(vlOrc)), ConverteParaOrcamento);

                // Changing the price table needs the use_tabpreco setting and an order that has a
                // price table.
                if (TerminalParams.Instance.getBoolean("use_tabpreco", false) && !S.Instance.PedidoSemTabelaDePreco())
                    sheet.Add(AppResources.trocaTabP, TrocaTabelaDePrecos);

                // The legend entry has no flag and is always present.
                sheet.Add(AppResources.Legendas, _LegendasCommand);

                if (conf[3])
                {
                    // An order uses the fixed exit label; a quote joins sairDo with the configured
                    // quote name.
                    string pedOrOrc = !S.Instance.Orcamento ? AppResources.sairDoPed : string.Format("{0} {1}", AppResources.sairDo, TerminalParams.Instance.getString(vlOrc));

                    sheet.Add(pedOrOrc, whenCancelTapped);
                }

                sheet.SetCancel(AppResources.Cancelar);

                dialogServices.ActionSheet(sheet);
            }

            ReleaseTapLock();
        }

        /// <summary>
        /// The loading overlay is disposed by the using block when Executar finishes, including
        /// when it throws.
        /// </summary>
        async void BackupSistema()
        {
            using (UserDialogs.Instance.Loading(AppResources.AguardeElipsis))
                await Backup.Executar();
        }

        /// <summary>
        /// With an id, picks the matching kit from the loaded list; without one, the user picks
        /// from a search page. A cancel or a non-KITPROM result leaves kitProm null and nothing
        /// happens.
        /// </summary>
        internal async Task AccessKitPromUser(Guid? idKitProm = null)
        {
            var kitsProm = await S.Instance.Kits().Kits();
            var kitProm = (idKitProm != null) ? kitsProm.FirstOrDefault(d => d.KITPROM_ID == idKitProm) : (await new Sistema.BuscaPage(kitsProm, nameof(KITPROM.DESCRICAO))
            {
                Title = AppResources.kitPromo
            }.Result()) as KITPROM;

            if (kitProm != null)
            {
                // Type 4 kits open the fixed kit page; every other type opens the kit products
                // page. Both are awaited until closed so the rebuild sees their changes.
                if (kitProm.TIPO == 4)
                {
                    var kitFixoPage = new PedidoKitFixo(kitProm);
                    await PushAsync(PageName.PedidoKitFixoPage, kitFixoPage);

                    await kitFixoPage.Result();
                }
                else
                {
                    var kitProdutosPage = new PedidoKitProdutos(kitProm);
                    await PushAsync(PageName.PedidoKitProdutosPage, kitProdutosPage);

                    await kitProdutosPage.Result();
                }

                AtualizaBindings();

            }

        }

        private void RelatorioVendas()
        {
            // Opens the order history for the current client; the push is started and not awaited.
            var page = new Relatorios.Internos.RelHistoricoDePedidos(S.Instance.Cliente.CLIENTE_ID);

            PushAsync(PageName.RelatorioBuscaPedidoPage, page, true);
        }

        private void AbreListaPrecos()
        {
            // Skips opening the price list when one of the two price list pages is already on top
            // of the navigation stack. Passes true here, while whenAddTapped passes false.
            if (!(Application.Current.MainPage.Navigation.NavigationStack.Last() is PedidoListaPrecosPageT || Application.Current.MainPage.Navigation.NavigationStack.Last() is PedidoListaPrecosPageP))
                S.Instance.abreListaPrecos(true);
        }

        async void ImportarPedido()
        {
            // A PedidosViewModel in pick mode is shown modally; a null Result means no order was
            // chosen and nothing changes.
            PedidosViewModel model = new PedidosViewModel(null);
            model.EscolhePedidoImportar();
            await PushModalAsync(PageName.PedidosPage, model);

            var ped = await model.Result();
            if (ped != null)
            {
                // IsBusy stays true for the whole import so OnAppearing does not rebuild the list
                // while pages return over this one. Every exit path must set it back to false.
                S.Instance.IsBusy = true;

                //verifica se vai usar o estoqueLoc do cliente
                if (TerminalParams.Instance.getBoolean(!S.Instance.Orcamento ? "usarestocloccli" : "CLIENTE_NV_estoqueloc", false))
                {
                    var connection = Database.GetAsyncConnection(false);

                    DB.PEDIDO pedido = null;

                    // PedidoPalm orders come from PEDIDO and PedidoAnt orders from PEDIDO_ANT; any
                    // other type leaves pedido null and the location empty.
                    switch (ped.TIPO_PEDIDO)
                    {
                        case TipoPedido.PedidoPalm:
                            pedido = await connection.FindAsync<DB.PEDIDO>(ped.ID_PEDIDO);
                            break;
                        case TipoPedido.PedidoAnt:
                            pedido = await connection.FindAsync<DB.PEDIDO_ANT>(ped.ID_PEDIDO);
                            break;
                    }

                    // A missing order or a null location both become Guid.Empty, meaning no
                    // location was found yet.
                    var selEstoqueLoc = pedido?.ID_ESTOQUELOC ?? Guid.Empty;

                    //tenta buscar em um dos itens
                    if (selEstoqueLoc == Guid.Empty)
                    {
                        // Falls back to the first item of the same order that has a stock
                        // location, using the item table that matches the order type.
                        switch (ped.TIPO_PEDIDO)
                        {
                            case TipoPedido.PedidoPalm:
                                selEstoqueLoc = (await connection.Table<DB.PEDIDO_PRODUTO>().Where(i => i.ID_PEDIDO == pedido.PEDIDO_ID && i.ID_ESTOQUELOC != null).FirstOrDefaultAsync())?.ID_ESTOQUELOC ?? Guid.Empty;
                                break;
                            case TipoPedido.PedidoAnt:
                                selEstoqueLoc = (await connection.Table<DB.PEDIDO_PRODUTO_ANT>().Where(i => i.ID_PEDIDO == pedido.PEDIDO_ID && i.ID_ESTOQUELOC != null).FirstOrDefaultAsync())?.ID_ESTOQUELOC ?? Guid.Empty;
                                break;
                        }
                    }

                    // When neither the order nor its items give a location, the user picks one
                    // from the list sorted by ORDEM, then DESCRICAO.
                    if (selEstoqueLoc == Guid.Empty)
                    {
                        var estoqueLocs = (await connection.Table<ESTOQUELOC>().OrderBy(i => i.ORDEM).ThenBy(i => i.DESCRICAO).ToListAsync());

                        var selected = await new Sistema.BuscaPage(estoqueLocs, nameof(ESTOQUELOC.DESCRICAO))
                        {
                            Title = AppResources.estoqueloc
                        }.Result();

                        if (selected is ESTOQUELOC)
                            selEstoqueLoc = (selected as ESTOQUELOC).ESTOQUELOC_ID;
                        else
                        {
                            // Cancelling the stock-location picker ends the import. IsBusy is
                            // reset first, or OnAppearing would keep skipping refreshes.
                            S.Instance.IsBusy = false;
                            return;
                        }
                    }

                    // Set before the items are fetched below, so the fetch runs with the chosen
                    // location.
                    S.Instance.Estoque.EstoqueLocal = selEstoqueLoc;
                }

                // Filled by the item fetch; a null or empty list skips the confirmation page.
                List<Infrastructure.Tuple<string, string, string, string>> itensExcluidosKits;

                // The callback copies each reported percentage into the progress dialog, which
                // closes when the fetch completes.
                using (var progressDialog = UserDialogs.Instance.Progress(AppResources.AguardeElipsis))
                    itensExcluidosKits = await S.Instance.Produtos.BuscaItensDoSGP(ped.TIPO_PEDIDO, ped.ID_PEDIDO, i => progressDialog.PercentComplete = i);

                if (itensExcluidosKits != null)
                {
                    if (itensExcluidosKits.Count > 0)
                    {
                        var nav = DependencyService.Get<INavigationService>();

                        // Shows the affected items modally and waits for the user to close the
                        // page before the list is rebuilt.
                        var page = new PedidoConfirmaModifItens(false);
                        page.ItemsSource = itensExcluidosKits;

                        await nav.PushModalAsync(PageName.PedidoConfirmaModifItensPage, page);

                        await page.Result();
                    }
                }

                // Rebuilt before IsBusy is cleared, so OnAppearing cannot start a second rebuild
                // during this one.
                AtualizaBindings();

                S.Instance.IsBusy = false;
            }
        }

        /// <summary>
        /// Gray is fixed for the first legend; the other four colors come from integer settings
        /// cast to uint for Color.FromUint.
        /// </summary>
        public async void _LegendasCommand()
        {
            var leg = new LegendaVM
            (
                new List<LegendaVM.Legenda>
                {
                new LegendaVM.Legenda
                {
                    COR = Color.Gray,
                    TITULO = AppResources.itemSemEstImDisp
                },
                new LegendaVM.Legenda
                {
                    COR = Color.FromUint((uint)TerminalParams.Instance.getInt(c_ExcederQtdEstoque_Normal)),
                    TITULO = AppResources.itemAcimaEstBaixo
                },
                new LegendaVM.Legenda
                {
                    COR = Color.FromUint((uint)TerminalParams.Instance.getInt(RowColorOutOfPoliticalRule)),
                    TITULO = AppResources.itemDescontAdd
                },
                new LegendaVM.Legenda
                {
                    COR = Color.FromUint((uint)TerminalParams.Instance.getInt(ExceedQtdEstoqueDevice_Normal)),
                    TITULO = AppResources.itemAcImEstDisp
                },
                new LegendaVM.Legenda
                {
                    COR = Color.FromUint((uint)TerminalParams.Instance.getInt(RowColorOutOfPoliticalRuleAndExceedQtdEstoque)),
                    TITULO = AppResources.itemDescontAdc_Est
                }
                },
                true, false, false
            );

            await PushModalAsync(PageName.Legendas, leg);
        }

        /// <summary>
        /// Asks for confirmation; on yes it disposes S.Instance and goes to the main page.
        /// ContinueWith may run off the UI thread, so navigation is sent back through
        /// BeginInvokeOnMainThread. The back button also routes here.
        /// </summary>
        internal void whenCancelTapped()
            => Dialog().DisplayAlert(AppResources.msgAlertTitle, AppResources.ImportacaoBloqueada, AppResources.sim, AppResources.nao).ContinueWith(res =>
            {
                if (res.Result)
                {
                    S.DisposeInstance();
                    Device.BeginInvokeOnMainThread(VoltaParaPrincipal);
                }
            });

        async void VoltaParaPrincipal()
        {
            await SetMainPageAsync(PageName.PrincipalPage, null);
        }

        /// <summary>
        /// The block check runs first and the tap lock is taken only when it passes; the lock is
        /// released inside the same branch.
        /// </summary>
        private async void whenAddTapped()
        {
            if (!(await VerificaBloqueio()) && AcquireTapLock())
            {
                var page = Application.Current.MainPage.Navigation.NavigationStack.Last();

                if (!(page is PedidoListaPrecosPageT || page is PedidoListaPrecosPageP))
                    S.Instance.abreListaPrecos(false);

                ReleaseTapLock();
            }
        }

        /// <summary>
        /// A blocked screen or a held lock returns at once; the lock is released only after it was
        /// taken.
        /// </summary>
        private async void whenEditarProdutotapped()
        {
            if ((await VerificaBloqueio()) || !AcquireTapLock())
                return;

            if (Selected != null)
            {
                var p = Selected;

                if (p is PedidoProduto)
                {
                    // Kit rows, with a kit id and the kit setting on, reopen their kit page; other
                    // rows open the normal product editor for that item.
                    if (p.ID_KITPROM != Guid.Empty && isKitProm())
                    {
                        // The kit is looked up by id in the database; when none is found the user
                        // is told and the list is left as it is.
                        var kitProm = await Database.GetAsyncConnection(false).Table<KITPROM>().Where(d => d.KITPROM_ID == p.ID_KITPROM).FirstOrDefaultAsync();

                        if (kitProm != null)
                        {
                            if (kitProm.TIPO == 4)
                            {
                                var kitFixoPage = new PedidoKitFixo(kitProm);
                                await PushAsync(PageName.PedidoKitFixoPage, kitFixoPage);

                                await kitFixoPage.Result();
                            }
                            else
                            {
                                var kitProdutosPage = new PedidoKitProdutos(kitProm);
                                await PushAsync(PageName.PedidoKitProdutosPage, kitProdutosPage);

                                await kitProdutosPage.Result();
                            }

                            AtualizaBindings();
                        }
                        else
                            await Dialog().DisplayAlert(AppResources.Atencao, AppResources.PedKitNaoEncontrado, AppResources.Ok);

                    }
                    else
                        new global::a.PedidoListaPrecosViewModel(true, false).Selecionar(p);
                }
            }
            ReleaseTapLock();
        }

        /// <summary>
        /// Here the lock is taken before the block check, the reverse of add and edit; both paths
        /// end at the release.
        /// </summary>
        protected async void _RemoveCommnad()
        {
            if (!AcquireTapLock())
                return;

            if (!(await VerificaBloqueio()) && Selected != null)
            {
                var p = Selected;

                // When the payment condition is not fixed, the user may be warned that removing an
                // item affects it. The check applies when the subpedido's billing options have a
                // condition, or when their AnoMes differs from today as year times 100 plus month,
                // a yyyymm number.
                if (!S.Instance.condPgtoFixa())
                {
                    var opFaturamento = S.Instance.Subpedidos().Get(p.SUBPEDIDO).OpcoesDeFaturamento();

                    if (opFaturamento.Condicao != null || (DateTime.Today.Year * 100) + DateTime.Today.Month != opFaturamento.AnoMes)
                        if (S.Instance.PedProdOperacaoID.In(Guid.Empty, Operacao.Venda))
                            if (S.Instance.Orcamento)
                            {
                                if (TerminalParams.Instance.getBoolean("avisaratu_prodoocond_orc", false))
                                    Dialog().DisplayAlert(AppResources.Atencao, AppResources.RemoveItemCondPgto, AppResources.Ok);
                            }
                            else
                            {
                                if (TerminalParams.Instance.getBoolean("avisaratu_prodoocond_ped", false))
                                    Dialog().DisplayAlert(AppResources.Atencao, AppResources.RemoveItemCondPgto, AppResources.Ok);
                            }
                }

                if (p is PedidoProduto)
                {
                    // A kit row removes the whole kit; other rows are removed by product,
                    // operation, kit id and stock location together.
                    if (p.ID_KITPROM != Guid.Empty && isKitProm())
                        S.Instance.Kits().RemoveKit(p.ID_KITPROM);
                    else
                        S.Instance.Produtos.Remove(p.ID_PRODUTO, p.ID_PEDPRODOPERACAO, p.ID_KITPROM, p.ID_ESTOQUELOC);

                    AtualizaBindings();
                }
            }
            ReleaseTapLock();
        }

        /// <summary>
        /// With no items, it offers a no-sale flow or just warns. With items, it checks discounts
        /// and moves to closing.
        /// </summary>
        async void whenFinalizarPedidoTapped()
        {
            if ((await VerificaBloqueio()) || !AcquireTapLock())
                return;

            if (S.Instance.Produtos.Count == 0)
            {
                if (TerminalParams.Instance.getBoolean("fic_vend.multpergpedvaz", false))
                {
                    if (await Dialog().DisplayAlert(AppResources.Atencao, AppResources.SemProdutoNegCli, AppResources.sim, AppResources.nao))
                    {
                        // The visit is kept before S.Instance is disposed, because both follow-up
                        // screens need it.
                        var tmpVisita = S.Instance.Visita;
                        S.DisposeInstance();

                        if (TerminalParams.Instance.getBoolean("acessofinvendedor", false))
                            await new Rotas.Zonas().AcessaFinanceiroCliente(tmpVisita, true, 0);
                        else
                            await SetMainPageAsync(PageName.PedidoNegPage, new PedidoNeg(tmpVisita, true, 0));
                    }
                }
                else
                    await Dialog().DisplayAlert(AppResources.Atencao, AppResources.NenhumProdPed, AppResources.Ok);
            }
            else
            {
                // One awaited alert is shown for each discount group in each subpedido that still
                // has a product without that discount; the alerts only warn and do not stop the
                // flow.
                foreach (var subpedido in S.Instance.Subpedidos())
                    foreach (var desconto in subpedido.DescontosPorGrupoDeProdutos())
                        if (subpedido.existeProdutoSemDesconto(desconto.Key.Item1, desconto.Key.Item2))
                            await Dialog().DisplayAlert(AppResources.Produto_Sem_Desconto, AppResources.Produto_Sem_Desconto_Info, AppResources.Ok);

                // A single subpedido goes straight to closing with 1; more than one opens the
                // subpedido list first.
                if (S.Instance.Subpedidos().Quantidade() == 1)
                    await DependencyService.Get<INavigationService>().PushAsync(PageName.PedidoFechamentoPage, new PedidoFechamento(1));
                else
                    await DependencyService.Get<INavigationService>().PushAsync(PageName.PedidoSubpedidosPage);
            }

            ReleaseTapLock();
        }

        /// <summary>
        /// Lists every price table; a cancel or a non-TABPRECO result leaves the order unchanged.
        /// </summary>
        protected async void TrocaTabelaDePrecos()
        {
            var tabelas = await Util.Database.GetAsyncConnection(false).Table<TABPRECO>().ToListAsync();
            var selected = await new Sistema.BuscaPage(tabelas, nameof(TABPRECO.DESCRICAO))
            {
                Title = AppResources.selecione
            }.Result();

            if (selected is TABPRECO)
            {
                await S.Instance.TrocaTabelaDePrecos((selected as TABPRECO).TABPRECO_ID);
                AtualizaBindings();
            }

        }

        protected async void ConverteParaOrcamento()
        {
            // The question joins the ConverterParaOrc text, the valoresItOc setting and a question
            // mark.
            string msg = string.Concat(AppResources.ConverterParaOrc, TerminalParams.Instance.getString("valoresItOc"), "?");

            if (await Dialog().DisplayAlert(AppResources.Atencao, msg, AppResources.sim, AppResources.nao))
            {
                await S.Instance.ConvertePedidoParaOrcamento();
                AtualizaBindings();
            }
        }

        /// <summary>
        /// CalculaTotal runs first so the getters notified below read fresh totals; Flex and
        /// Desconto are raised by literal name.
        /// </summary>
        internal void AtualizaTotais()
        {
            S.Instance.CalculaTotal();

            OnPropertyChanged("Flex");
            OnPropertyChanged(nameof(Quantidade));
            OnPropertyChanged(nameof(Total));
            OnPropertyChanged("Desconto");
            OnPropertyChanged(nameof(Comissao));
            OnPropertyChanged(nameof(TotalIPI));
            OnPropertyChanged(nameof(TotalST));
        }

        public void AtualizaBindings()
        {
            // Quotes get itensDo plus the configured quote name as title; orders get the fixed
            // items title.
            Title = S.Instance.Orcamento ? string.Format("{0} {1}", AppResources.itensDo, TerminalParams.Instance.getString(vlOrc)) : AppResources.itensPed;

            // discrPed holds the name ClienteTitulo, so the client header is re-read.
            OnPropertyChanged(discrPed);

            AtualizaTotais();

            // Rows with a kit id, when the kit setting is on, are replaced by one summary row that
            // sums QUANTIDADE, PRECOVEN and PRECOVENST over the kit's products. For example, a kit
            // with quantities 2 and 3 shows quantity 5. Other rows are passed through unchanged.
            var t = new ObservableCollection<PedidoProduto>(S.Instance.Produtos.ProdutosDoPedido(isKitProm()).Select(p =>
            {
                if (p.ID_KITPROM != Guid.Empty && TerminalParams.Instance.getBoolean("utilizakitprom_ped", false))
                {
                    return new PedidoProduto
                    {
                        SUBPEDIDO = p.SUBPEDIDO,
                        ID_KITPROM = p.ID_KITPROM,
                        ID_REPRES = p.ID_REPRES,
                        ID_ESTOQUELOC = p.ID_ESTOQUELOC,
                        QUANTIDADE = S.Instance.Kits().ProdutosDoKit(p.ID_KITPROM).Sum(k => k.QUANTIDADE),
                        PRECOVEN = S.Instance.Kits().ProdutosDoKit(p.ID_KITPROM).Sum(k => k.PRECOVEN),
                        PRECOVENST = S.Instance.Kits().ProdutosDoKit(p.ID_KITPROM).Sum(k => k.PRECOVENST)
                    };
                }

                return p;

            }));

            // The setter raises DataSource, and the explicit raise after it notifies again.
            DataSource = new ObservableCollection<PedidoProduto>(t);

            OnPropertyChanged(nameof(DataSource));
        }

        /// <summary>
        /// Returns true when the screen was closed and the caller must stop. Returns false when
        /// work can go on, after a one-time warning if needed.
        /// </summary>
        async Task<bool> VerificaBloqueio()
        {
            // Outside the allowed hours at 0 and also at 10, the order is dropped and the app goes
            // to the main page. Outside only at 0, a warning is scheduled once.
            if (!global::A.Validacoes.VerificaHorarioPermitido(0))
            {
                if (!global::A.Validacoes.VerificaHorarioPermitido(10))
                {
                    S.DisposeInstance();
                    await SetMainPageAsync(PageName.PrincipalPage, null);

                    return true;
                }

                // The aviso_bloqueio flag in AppConfig is shared by both warnings, so while it is
                // set neither warning repeats; nothing here clears it.
                if (!AppConfig.Instance.getBoolean("aviso_bloqueio"))
                {
                    AppConfig.Instance["aviso_bloqueio"] = "true";
                    Device.BeginInvokeOnMainThread(AvisaBloqueioEmBreve);
                }
            }

            // A true lunch check at 0 returns false at once, with no warning.
            if (await global::A.Validacoes.VerificaHorarioAlmoco(0))
                return false;

            // When only the check at 10 is true, the lunch warning is shown once and work
            // continues.
            if (await global::A.Validacoes.VerificaHorarioAlmoco(10))
            {
                if (!AppConfig.Instance.getBoolean("aviso_bloqueio"))
                {
                    AppConfig.Instance["aviso_bloqueio"] = "true";
                    Device.BeginInvokeOnMainThread(AvisaAlmocoEmBreve);
                }

                return false;
            }

            // When both lunch checks are false, the order is dropped and the app goes to the main
            // page, as in the first branch.
            S.DisposeInstance();
            await SetMainPageAsync(PageName.PrincipalPage, null);

            return true;
        }

        async void AvisaBloqueioEmBreve()
        {
            await Dialog().DisplayAlert(AppResources.msgAlertTitle, AppResources.OperacaoDoSistemaBloqueadaEmBreve, AppResources.Ok);
        }

        async void AvisaAlmocoEmBreve()
        {
            await Dialog().DisplayAlert(AppResources.msgAlertTitle, AppResources.HorarioDeAlmocoEmBreve, AppResources.Ok);
        }

        /// <summary>
        /// Returns true whatever the user answers; the answer is handled later inside
        /// whenCancelTapped.
        /// </summary>
        internal override bool? OnBackButtonPressed(object sender, EventArgs e)
        {
            whenCancelTapped();
            return true;
        }

        internal override void OnAppearing()
        {
            // Skipped while IsBusy is set, so returning from pages during an import does not
            // rebuild the list.
            if (!S.Instance.IsBusy)
                AtualizaBindings();
        }

        /// <summary>
        /// Builds the header from the cliente text, then the code and a colon (only for non-draft
        /// clients with a code), then a name and an optional legal name. For example, code 12, name
        /// Loja and legal name Loja Ltda give cliente12: Loja / Loja Ltda.
        /// </summary>
        string getCliente()
        {
            var cli = S.Instance.Cliente;

            string clienteTit = AppResources.cliente;

            if (cli?.RASCUNHO == 0)
                if (!string.IsNullOrEmpty(cli?.CODIGO))
                    clienteTit += cli.CODIGO + ": ";

            // The name held in S.Instance wins over the client record's NOME.
            if (!string.IsNullOrEmpty(S.Instance.ClienteNome))
                clienteTit += S.Instance.ClienteNome;
            else if (!string.IsNullOrEmpty(cli?.NOME))
                clienteTit += cli.NOME;

            // When a legal name exists but the matching name is empty, the cliente text is
            // appended again instead of the separator and legal name.
            if (!string.IsNullOrEmpty(S.Instance.ClienterazaoSocial))
                clienteTit += string.IsNullOrEmpty(S.Instance.ClienteNome) ? AppResources.cliente : " / " + S.Instance.ClienterazaoSocial;
            else if (!string.IsNullOrEmpty(cli?.RSOCIAL))
                clienteTit += string.IsNullOrEmpty(cli?.NOME) ? AppResources.cliente : " / " + cli?.RSOCIAL;

            return clienteTit;
        }

        async void whenKitPromTapped()
        {
            // Called without an id, so the user always picks the kit from the search page.
            await AccessKitPromUser();
        }

        async void DetalheCliente()
        {
            // Opens the client detail tabs for the current client; the push is awaited inside this
            // async void handler.
            await ((App)Application.Current).PushAsync(new Pages.Clientes.ClienteTabPage(S.Instance.Cliente.CLIENTE_ID));
        }

    }
}

namespace commerce.Resources
{
    /// <summary>
    /// Setting names read by the order items screen (each stored under its own name), and the
    /// property it refreshes after a rebuild.
    /// </summary>
    internal static class Valores
    {
        /// <summary>
        /// Each constant's value is its own name, through nameof, so the setting key and the
        /// identifier always match.
        /// </summary>
        public const string vlOrc = nameof(vlOrc);
        public const string convCom = nameof(convCom);
        public const string conferenciaQtd = nameof(conferenciaQtd);
        public const string c_ExcederQtdEstoque_Normal = nameof(c_ExcederQtdEstoque_Normal);
        public const string RowColorOutOfPoliticalRule = nameof(RowColorOutOfPoliticalRule);
        public const string ExceedQtdEstoqueDevice_Normal = nameof(ExceedQtdEstoqueDevice_Normal);
        public const string RowColorOutOfPoliticalRuleAndExceedQtdEstoque = nameof(RowColorOutOfPoliticalRuleAndExceedQtdEstoque);
        /// <summary>
        /// Holds the string ClienteTitulo, taken from the view model property with nameof so a
        /// rename keeps the notification pointing at it.
        /// </summary>
        public const string discrPed = nameof(ViewModels.Pedidos.PedidoProdutos.ClienteTitulo);
    }
}
