/*
 * Drives a product catalogue screen: it holds a set of product filters, turns them and the chosen
 * sort into one SQL query over the local SQLite tables, and publishes the resulting list for
 * binding. Filters live in a nested ProdutoFiltro, whose Dictionary setter calls Carregar through
 * the callback handed over in the constructor, while its typed property setters only record
 * values. The commands for scanning, promotions, the filter page, sorting and clearing change the
 * filters, the search text or the sort fields, and then start that reload. Carregar runs on a
 * worker thread under a static lock and reads a copy of the filters. When the query returns, it
 * raises change notifications for ItemsSource and the in-use filter summary.
 */
using commerce.DB;
using commerce.Extensions;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using commerce.Util;
using commerce.ViewModels;
using commerce.ViewModels.Produtos;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using static commerce.Resources.G;
using G = commerce.Common.PageName;
using static A.S;
using commerce.Resources;
using commerce.Terminal;
using commerce;

namespace A
{
    class ProdutosViewModel : Base
    {
        /// <summary>
        /// Sentinel column passed by OrdenarPadrao. Ordenar upper-cases the column it receives and
        /// compares it with this value; on a match it stores an empty OrderByColumn instead, which
        /// sends Carregar down the configured-order path.
        /// </summary>
        private const string PADRAO = "PADRAO";

        public ProdutosViewModel()
        {
            BarcodeCommand = new Command(LerCodigoBarras);
            OrdenamentoCommand = new Command(_OrdenamentoCommand);
            FavoritoCommand = new Command(AbrirFavoritos);
            PromocoesCommand = new Command(AbrirPromocoes);
            FiltroCommand = new Command(_FiltroCommand);
            LimparFiltrosCommand = new Command(_LimparFiltrosCommand);
            // At first Filtro holds only the grouping entry its constructor seeds. Because
            // Carregar is the callback, every later assignment to Filtro.Dictionary reloads the
            // list.
            Filtro = new ProdutoFiltro(Carregar);
        }

        private DbReadOnlyList<ProdutoLst> _ItemsSource;
        /// <summary>
        /// A read while _ItemsSource is null starts a load and returns whatever the field holds at
        /// that moment, normally still null. The list built on the worker thread arrives later
        /// through the ItemsSource change notification that Carregar raises. Each read made before
        /// a load has finished starts another load.
        /// </summary>
        public DbReadOnlyList<ProdutoLst> ItemsSource
        {
            get
            {
                if (_ItemsSource == null)
                    Carregar();
                return _ItemsSource;
            }
            // The setter raises no change notification; Carregar raises it itself right after
            // assigning.
            set { _ItemsSource = value; }
        }

        public Command AddFavoritoCommand { get; set; }

        public Command PromocoesCommand { get; set; }
        /// <summary>
        /// Opens the promotions picker and keeps the tap lock for as long as Result() is awaited.
        /// When the result is a Promocao, its IdKitProm becomes the kit filter. Any other result,
        /// including null, leaves both the filters and the list untouched.
        /// </summary>
        async void AbrirPromocoes()
        {
            if (AcquireTapLock())
            {
                if(await new Promocoes().Result() is Promocao prom)
                {
                    Filtro.Kit = prom.IdKitProm;
                    // The Kit setter alone does not reload, so the dictionary is assigned to
                    // itself. The setter copies the entries back, drops a default price range and
                    // calls Carregar.
                    Filtro.Dictionary = Filtro.Dictionary;
                }
                ReleaseTapLock();
            }
        }
        public bool PromocoesIsVisible
        {
            get
            {
                // True when at least one BANNER row has a non-empty ID_KIT. The async factory is
                // handed to Property.Get under the "PromocoesIsVisible" key, and nothing in this
                // class invalidates that key.
                return Property.Get<bool>(async () => (await Database.GetAsyncConnection().Table<BANNER>().Where(b => b.ID_KIT != Guid.Empty).ToListAsync()).Any(), null, "PromocoesIsVisible");
            }
        }

        public Command FavoritoCommand { get; set; }
        /// <summary>
        /// Pushes the favourites list page and releases the tap lock once the push has completed.
        /// </summary>
        async void AbrirFavoritos()
        {
            if (AcquireTapLock())
            {
                await PushAsync(G.ProdutoListaFavorito, new ProdutoListaFavorito(), true);
                ReleaseTapLock();
            }
        }

        public Command BarcodeCommand { get; set; }
        /// <summary>
        /// Opens a camera scanner limited to EAN-8 and EAN-13 codes and feeds the decoded text into
        /// the search. The tap lock is released as soon as the scanner page has been pushed, not
        /// when a code is read.
        /// </summary>
        async void LerCodigoBarras()
        {
            if (AcquireTapLock())
            {
                MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions()
                {
                    AutoRotate = false,
                    TryHarder = true,
                    PossibleFormats = new List<ZXing.BarcodeFormat>
                                                {
                                                     ZXing.BarcodeFormat.EAN_8,
                                                     ZXing.BarcodeFormat.EAN_13
                                                }
                };
                var scanPage = new ZXingScannerPage(options)
                {
                    DefaultOverlayTopText = AlinharCentro,
                    DefaultOverlayBottomText = string.Empty,
                    DefaultOverlayShowFlashButton = true
                };

                scanPage.OnScanResult += (result) =>
                {
                    // Scanning is switched off first so the page stops delivering results while
                    // the pop is pending. The pop and the search update are then posted to the
                    // main thread.
                    scanPage.IsScanning = false;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopAsync();
                        // Assigning Filter reloads the list. A 13-digit EAN is longer than one
                        // character, so Carregar matches it through the LIKE on
                        // PRDGRUPO.PK_DESCRICAO and the three exact code columns, never through
                        // PR_CODALT.
                        Filter = result.Text;
                    });
                };
                await ((App)Application.Current).PushAsync(scanPage);
                ReleaseTapLock();
            }
        }
        public Command OrdenamentoCommand { get; set; }
        /// <summary>
        /// Builds an action sheet of sort choices, and each entry's action calls Ordenar.
        /// ActionSheet is not awaited, so the tap lock is released as soon as the sheet is shown
        /// and the chosen action runs later.
        /// </summary>
        public void _OrdenamentoCommand()
        {
            if (AcquireTapLock())
            {
                var config = new Acr.UserDialogs.ActionSheetConfig()
                {
                    Title = AppResources.Ordenamento,
                    Message = "(orderByDesc)*",
                    UseBottomSheet = false,
                };
                // Terminal option flags. Entries 25 and 26 decide whether the genero and linha
                // sorts are offered.
                ConfigBooleanArray a = TerminalParams.Instance.getBooleanArray(app_opcao_config);

                config.Add(AppResources.Padrao, OrdenarPadrao, null);
                // Each field gets one entry suffixed with am and one suffixed with the. The Asc
                // handlers pass true to Ordenar, which leaves OrderByDescendente false, so no DESC
                // is added.
                config.Add(AppResources.codigo + am, OrdenarPorCodigoAsc, null);
                config.Add(AppResources.codigo + the, OrdenarPorCodigoDesc, null);
                config.Add(AppResources.nome + am, OrdenarPorNomeAsc, null);
                config.Add(AppResources.nome + the, OrdenarPorNomeDesc, null);
                config.Add(AppResources.grupo + am, OrdenarPorGrupoAsc, null);
                config.Add(AppResources.grupo + the, OrdenarPorGrupoDesc, null);
                config.Add(AppResources.subgrupo + am, OrdenarPorSubgrupoAsc, null);
                config.Add(AppResources.subgrupo + the, OrdenarPorSubgrupoDesc, null);
                if (a[25])
                {
                    config.Add(AppResources.genero + am, OrdenarPorGeneroAsc, null);
                    config.Add(AppResources.genero + the, OrdenarPorGeneroDesc, null);
                }
                if (a[26])
                {
                    config.Add(AppResources.linha + am, OrdenarPorLinhaAsc, null);
                    config.Add(AppResources.linha + the, OrdenarPorLinhaDesc, null);
                }
                config.SetCancel(AppResources.Cancelar, null, null);
                Acr.UserDialogs.UserDialogs.Instance.ActionSheet(config);
                ReleaseTapLock();
            }
        }

        public Command FiltroCommand { get; set; }
        /// <summary>
        /// Opens the filter page and waits for its result. A non-null result replaces every filter
        /// entry at once and reloads the list; null leaves everything as it was.
        /// </summary>
        async public void _FiltroCommand()
        {
            if (AcquireTapLock())
            {
                var a = Filtro;
                // ProdutosFiltro is the page's own model, not the nested ProdutoFiltro. Its
                // arguments are read from the current filter properties, and the list getters
                // store an empty list for any key that is missing. The tenth argument is a fixed
                // false.
                var p = new commerce.ViewModels.Produtos.ProdutosFiltro(a.Estoque, a.Repres, a.Grupo, a.Subgrupo, a.GrupoEspecial, a.Kit, a.Genero, a.Linha, a.AgruparPorCodigoAlt, false, a.Favorito, a.PerfilCliente, a.CaixaAberta, a.Operacao, a.Marca, a.Preco, a.PrecoIntervalo, a.Colecao);
                await PushModalAsync(G.ProdutosFiltroPage, p, true);
                var result = await p.Result();

                if (result != null)
                {
                    // Entries missing from result are dropped, not kept, because the setter clears
                    // the holder before refilling it.
                    Filtro.Dictionary = result;
                }
                ReleaseTapLock();
            }
        }



        public Command LimparFiltrosCommand { get; set; }
        /// <summary>
        /// Resets each active filter to its empty value, clears the search text, and then reloads
        /// once. An entry counts as active unless it is null, Guid.Empty, an empty List&lt;Guid&gt;
        /// or false; an int passes that test even when it is 0. Keys with no case here, such as the
        /// grouping flag, keep their values.
        /// </summary>
        public void _LimparFiltrosCommand()
        {
            // Filtro.Dictionary returns a copy, so the property setters below can change the
            // holder while this loop enumerates.
            foreach (var x in Filtro.Dictionary)
            {
                if (x.Value != default(object) && 
                    !(x.Value is Guid && (Guid)x.Value == Guid.Empty) && 
                    !(x.Value is List<Guid> && ((List<Guid>)x.Value).Count == default(int)) && 
                    !(x.Value is bool && (bool)x.Value == default(bool)))
                    switch (x.Key)
                    {
                        case var _ when x.Key == id_tabestoque:
                            // The price table entry is written back with its own value, so
                            // clearing keeps the selected table.
                            Filtro.Preco = (Guid)x.Value;
                            break;

                        case var _ when x.Key == filtroEstoque:
                            Filtro.Estoque = Guid.Empty;
                            break;

                        case var _ when x.Key == filtroRepresentada:
                            Filtro.Repres = Guid.Empty;
                            break;

                        case var _ when x.Key == filtroMarca:
                            Filtro.Marca = Guid.Empty;
                            break;
                        case var _ when x.Key == grupo_id:
                            // Empty lists replace the list filters, and Carregar adds no IN clause
                            // for an empty list.
                            Filtro.Grupo = new List<Guid>(1);
                            break;

                        case var _ when x.Key == subgrupo_id:
                            Filtro.Subgrupo = new List<Guid>(1);
                            break;

                        case var _ when x.Key == filtroKit:
                            Filtro.Kit = Guid.Empty;
                            break;

                        case var _ when x.Key == filtroKitTipoItm:
                            Filtro.KitTipoItm = 0;
                            break;

                        case var _ when x.Key == grupoespecial_id:
                            Filtro.GrupoEspecial = Guid.Empty;
                            break;

                        case var _ when x.Key == filtroCaixaAberta:
                            Filtro.CaixaAberta = false;
                            break;

                        case var _ when x.Key == filtroGenero:
                            Filtro.Genero = new List<Guid>(1);
                            break;

                        case var _ when x.Key == filtroLinha:
                            Filtro.Linha = new List<Guid>(1);
                            break;

                        case filtroColecao:
                            Filtro.Colecao = new List<Guid>(1);
                            break;

                        // ag_codalt is the key behind the Favorito property.
                        case var _ when x.Key == ag_codalt:
                            Filtro.Favorito = Guid.Empty;
                            break;

                        case var _ when x.Key == filtroPerfilCliente:
                            Filtro.PerfilCliente = Guid.Empty;
                            break;

                        case var _ when x.Key == filtroOperacao:
                            Filtro.Operacao = new List<Guid>(1);
                            break;

                        case var _ when x.Key == id_Preco:
                            // Assigning null removes the price range entry instead of storing a
                            // default.
                            Filtro.PrecoIntervalo = null;
                            break;
                    }
            }
            // The field is cleared directly because the Filter setter would start a load of its
            // own. Raising the change keeps bindings in step, and the reassignment below is this
            // method's only reload.
            if(!string.IsNullOrEmpty(_Filter))
            {
                _Filter = string.Empty;
                OnPropertyChanged("Filter");
            }

            Filtro.Dictionary = Filtro.Dictionary;
        }

        /// <summary>
        /// Only the constructor assigns it, so the callback given to the filter stays bound to this
        /// instance.
        /// </summary>
        internal ProdutoFiltro Filtro { get; private set; }

        /// <summary>
        /// Applies a sort choice and reloads. The flag is inverted into OrderByDescendente, so true
        /// gives an ascending sort and false adds DESC. For example, OrdenarPorNomeDesc passes
        /// ("GP_DESCRICAO", false), which stores GP_DESCRICAO with OrderByDescendente true and
        /// yields "GP_DESCRICAO DESC" as the final sort term.
        /// </summary>
        private void Ordenar(string AScol, bool ADesc)
        {
            OrderByDescendente = !ADesc;
            OrderByColumn = AScol.ToUpper() == PADRAO ? string.Empty : AScol.ToUpper();
            Carregar();
        }

        /// <summary>
        /// Carregar reads both values. Setting them directly does not reload; Ordenar sets them and
        /// then reloads.
        /// </summary>
        public string OrderByColumn { get; set; }
        public bool OrderByDescendente { get; set; }
        string _Filter;
        /// <summary>
        /// Search text. Every assignment reloads, even when the value is unchanged, and an empty or
        /// null value adds no search clause.
        /// </summary>
        public string Filter
        {
            get { return _Filter; }
            set { _Filter = value; Carregar(); }
        }

        /// <summary>
        /// Static, so loads from all ProdutosViewModel instances run one at a time.
        /// </summary>
        static object locker = new object();

        // The catalogue's select list around the stock sort key ({0}), and its FROM: every alias the
        // query's pieces name, over the tables of src/DB. {0} is the stock join's condition
        // (ESTOQUE_CONDICAO as filled) and {1} the price join's (PRECO_CONDICAO).
        internal const string CAMPOS_PRODUTOS = "PRODUTO.*, PRODUTO_PRECO.PRECO AS PRECO, {0}AS PRODUTO_ESTOQUE_ORDER, PRDGRUPO.DESCRICAO AS GP_DESCRICAO, "
            + "PRODSUBGRUPO.DESCRICAO AS SBG_DESCRICAO, PRODGENERO.DESCRICAO AS Genero_DESCRICAO, PRODLINHA.DESCRICAO AS Linha_DESCRICAO";
        /// <summary>
        /// The inner PRODUTO select adds aliases that WHERE clauses use, such as ID_PRODGRUPO for
        /// ID_GRUPO. PVR sums the three quantity columns per product over the ESTOQUE rows that
        /// pass {0}. PRODUTO_OPERACAO turns each block flag into an allow flag: BLOCVENDA 0 gives
        /// OP_VENDA '1', and any other value gives '0'. PRDGRPHIT_PRODGRUPO exposes ID_PRODCOLECAO
        /// under the name ID_PRODGRUPO for the collection filter. Every join is LEFT, so the joins
        /// alone remove no product.
        /// </summary>
        internal const string FROM_PRODUTOS = "(SELECT *, ID_MARCA AS ID_PRODMARCA, ID_GRUPO AS ID_PRODGRUPO, ID_SUBG AS ID_PRODSUBGRUPO, ID_REPRES AS ID_FILREPRESENTACAO, "
            + "ID_PRODGENERO AS ID_PR_GENERO, ID_PRODLINHA AS ID_PR_LINHA, CODIGOALT AS PR_CODALT FROM PRODUTO) PRODUTO"
            + " LEFT JOIN PRODGRUPO PRDGRUPO ON PRDGRUPO.PRODGRUPO_ID = PRODUTO.ID_GRUPO"
            + " LEFT JOIN PRODSUBGRUPO ON PRODSUBGRUPO.PRODSUBGRUPO_ID = PRODUTO.ID_SUBG"
            + " LEFT JOIN PRODGENERO ON PRODGENERO.PRODGENERO_ID = PRODUTO.ID_PRODGENERO"
            + " LEFT JOIN PRODLINHA ON PRODLINHA.PRODLINHA_ID = PRODUTO.ID_PRODLINHA"
            + " LEFT JOIN (SELECT *, VALOR AS PRECO FROM PRECO) PRODUTO_PRECO ON PRODUTO_PRECO.ID_PROD = PRODUTO.PRODUTO_ID AND {1}"
            + " LEFT JOIN PRECO PRECO_TABPRECO_ITENS ON PRECO_TABPRECO_ITENS.PRECO_ID = PRODUTO_PRECO.PRECO_ID"
            + " LEFT JOIN (SELECT PVR.ID_PRODUTO, SUM(PVR.PvrQtd) AS PvrQtd, SUM(PVR.PvrQtdFrAltDec) AS PvrQtdFrAltDec, SUM(PVR.PvrQtdFrAltInt) AS PvrQtdFrAltInt"
            + " FROM (SELECT ID_PRODUTO, ID_ESTOQUELOC AS ID_TABESTOQUE, QUANT AS PvrQtd, PvrQtdFrAltDec, PvrQtdFrAltInt FROM ESTOQUE) PVR"
            + " WHERE {0} GROUP BY PVR.ID_PRODUTO) PVR ON PVR.ID_PRODUTO = PRODUTO.PRODUTO_ID"
            + " LEFT JOIN (SELECT PRODUTO_ID, CASE BLOCVENDA WHEN 0 THEN '1' ELSE '0' END AS OP_VENDA, CASE BLOCTROCA WHEN 0 THEN '1' ELSE '0' END AS OP_TROCA,"
            + " CASE BLOCBONIF WHEN 0 THEN '1' ELSE '0' END AS OP_BONIFICACAO, CASE BLOQCOMODATO WHEN 0 THEN '1' ELSE '0' END AS OP_COMODATO,"
            + " CASE BLOQBRINDE WHEN 0 THEN '1' ELSE '0' END AS OP_BRINDE FROM PRODUTO) PRODUTO_OPERACAO ON PRODUTO_OPERACAO.PRODUTO_ID = PRODUTO.PRODUTO_ID"
            + " LEFT JOIN (SELECT PRODUTO_ID, ID_PRODCOLECAO AS ID_PRODGRUPO FROM PRODUTO) PRDGRPHIT_PRODGRUPO ON PRDGRPHIT_PRODGRUPO.PRODUTO_ID = PRODUTO.PRODUTO_ID";
        /// <summary>
        /// These are templates that Carregar edits with Replace. Filters insert " AND ..." in front
        /// of the {0} marker and put the marker back, so later filters can add more; the final step
        /// erases it. {1} becomes either a quoted price table id or a ? placeholder.
        /// </summary>
        internal const string ESTOQUE_CONDICAO = "PVR.ID_PRODUTO IS NOT NULL{0}", PRECO_CONDICAO = "PRODUTO_PRECO.ID_TAB = {1}";

        /// <summary>
        /// Cached under its own name, which Carregar invalidates after each load.
        /// </summary>
        public string FiltrosEmUso
        {
            get
            {
                return Property.Get<string>(MontarFiltrosEmUso, null, nameof(FiltrosEmUso));
            }
        }

        /// <summary>
        /// Builds the summary from the filter copy: one localized label per active entry, in the
        /// dictionary's enumeration order, plus the search label when Filter is not empty, all
        /// joined by ", ". An entry counts as active by the same test _LimparFiltrosCommand uses,
        /// but the price table and grouping entries have no label. For example, one chosen group
        /// and the search "abc" give the group label, a comma and the search label. With no active
        /// filter the result is an empty string.
        /// </summary>
        string MontarFiltrosEmUso()
        {
            var dics = Filtro.Dictionary;
            List<string> f = new List<string>(dics.Count);
            foreach (var x in dics)
            {
                if (x.Value != default(object) && 
                    !(x.Value is Guid && (Guid)x.Value == Guid.Empty) && 
                    !(x.Value is List<Guid> && ((List<Guid>)x.Value).Count == default(int)) && 
                    !(x.Value is bool && (bool)x.Value == default(bool)))
                    switch (x.Key)
                    {
                        case var _ when x.Key == filtroEstoque:
                            f.Add(AppResources.LocalDeEstoque);
                            break;

                        case var _ when x.Key == filtroRepresentada:
                            f.Add(AppResources.repres);
                            break;

                        case var _ when x.Key == filtroMarca:
                            f.Add(AppResources.marca);
                            break;

                        case var _ when x.Key == grupo_id:
                            f.Add(AppResources.grupo);
                            break;
                        case var _ when x.Key == subgrupo_id:
                            f.Add(AppResources.subgrupo);
                            break;

                        case var _ when x.Key == filtroKit:
                            f.Add(AppResources.kit);
                            break;

                        case var _ when x.Key == filtroKitTipoItm:
                            f.Add(AppResources.kitPromo);
                            break;

                        case var _ when x.Key == grupoespecial_id:
                            f.Add(AppResources.grupoesp);
                            break;

                        case var _ when x.Key == id_Preco:
                            f.Add(AppResources.PrecoIntervalo);
                            break;

                        case var _ when x.Key == filtroCaixaAberta:
                            f.Add(AppResources.CaixaAberta);
                            break;

                        case var _ when x.Key == filtroGenero:
                            f.Add(AppResources.genero);
                            break;

                        case var _ when x.Key == filtroLinha:
                            f.Add(AppResources.linha);
                            break;

                        case filtroColecao:
                            f.Add(AppResources.colecao);
                            break;

                        case var _ when x.Key == ag_codalt:
                            f.Add(AppResources.Favorito);
                            break;

                        case var _ when x.Key == filtroPerfilCliente:
                            f.Add(AppResources.PerfilCliente);
                            break;

                        case var _ when x.Key == filtroOperacao:
                            f.Add(AppResources.Operacao);
                            break;
                    }
            }
            if (!string.IsNullOrEmpty(Filter))
                f.Add(AppResources.buscar);
            return f.Count > 0 ? string.Join(", ", f) : "";
        }

        /// <summary>
        /// Queues the load on a worker thread and returns at once. Inside the lock it builds: para,
        /// whose first two entries are the join conditions and whose remaining entries are WHERE
        /// terms joined by AND; v, the positional values; ordem and order, the sort list; and
        /// group. Each clause that adds a ? also adds its value to v in the same step, which keeps
        /// placeholders and values aligned.
        /// </summary>
        void Carregar()
        {
            Task.Factory.StartNew(() =>
            {
                lock (locker)
                {
                    DbReadOnlyList<ProdutoLst> items = new DbReadOnlyList<ProdutoLst>();
                    // Stock rank for the select list, where the first matching WHEN wins. A total
                    // above the PRODUTO_EM_ESTOQUE value ranks 0, a total equal to SEM_ESTOQUE
                    // ranks 2, and a total equal to CONSIGNADO ranks 1. Any other total gives
                    // NULL, including the NULL sum of a product with no PVR row.
                    string ESTOQUE_ORDER = $"CASE WHEN (PvrQtd + PvrQtdFrAltDec + PvrQtdFrAltInt > {(int)PRODUTO_ESTOQUE.PRODUTO_EM_ESTOQUE}) THEN 0 WHEN (PvrQtd + PvrQtdFrAltDec + PvrQtdFrAltInt = {(int)PRODUTO_ESTOQUE.SEM_ESTOQUE}) THEN 2 WHEN (PvrQtd + PvrQtdFrAltDec + PvrQtdFrAltInt = {(int)PRODUTO_ESTOQUE.CONSIGNADO}) THEN 1 END ";
                    const string DEFAULT_ORDER = "GP_DESCRICAO ASC, SBG_DESCRICAO ASC";
                    var para = new List<string>();
                    var order = string.Empty;
                    var v = new List<object>();
                    // Shallow copy of the holder. Keys added or values replaced below affect only
                    // this load, not Filtro.
                    var filtros = Filtro.Dictionary;
                    string SQL_ESTOQUE_ORDER = $"PRODUTO_ESTOQUE_ORDER ASC, {DEFAULT_ORDER}";
                    // The list's first sort, ahead of the chosen or configured order. The
                    // stock-order entry goes first only while a session is open and stock
                    // checking is enabled. Without an open session the default group/subgroup
                    // order is used.
                    var ordem = new List<string>();
                    // The else belongs to the second test only, so DEFAULT_ORDER is added whenever
                    // S.Instance.Aberto is false or J() returns false, even after the stock entry.
                    // With both true, rows whose price has PrecoBase_TabPreco equal to IDTabPreco
                    // come first.
                    if (S.Instance.Aberto && S.Instance.C().OptEstoque_ConferirEstoque)
                        ordem.Add(SQL_ESTOQUE_ORDER);
                    if (S.Instance.Aberto && S.Instance.J())
                        ordem.Add(string.Format("CASE WHEN PRECO_TABPRECO_ITENS.PrecoBase_TabPreco = '{0}' THEN 0 ELSE 1 END ASC", S.Instance.IDTabPreco));
                    else
                        ordem.Add(DEFAULT_ORDER);
                    // The stock and price joins' conditions go first in para: they carry the
                    // "{0}" and "{1}" markers the stock-location and price-table filters fill in,
                    // and leave para for the FROM before the query is made.
                    para.Add(ESTOQUE_CONDICAO);
                    para.Add(PRECO_CONDICAO);


                    // A true open-box filter switches grouping off for this load only, since
                    // filtros is a copy.
                    if (filtros.ContainsKey(filtroCaixaAberta) && filtros.ContainsKey(filtroAgruparPorCodigoAlt))
                        if ((bool)filtros[filtroCaixaAberta])
                        {
                            filtros[filtroAgruparPorCodigoAlt] = false;
                        }
                    // Writes the effective grouping choice to FavoritosExtensions.Instance, so
                    // that shared state follows the most recent load.
                    if (filtros.ContainsKey(filtroAgruparPorCodigoAlt))
                        FavoritosExtensions.Instance.bUsarCodAlt = (bool)filtros[filtroAgruparPorCodigoAlt];

                    // group names the column handed to Query as its grouping argument; an empty
                    // string means no grouping.
                    string group = filtros.ContainsKey(filtroAgruparPorCodigoAlt) && (bool)filtros[filtroAgruparPorCodigoAlt] ?
                              "PR_CODALT" :
                              string.Empty;

                    // Records on S.Instance whether this load groups, and which stock location it
                    // filters (Guid.Empty when none).
                    if (S.Instance.Aberto)
                    {
                        S.Instance.FiltroComAgrupagmento = !string.IsNullOrEmpty(group);
                        S.Instance.FiltroComEstoque = filtros.ContainsKey(filtroEstoque) ? (Guid)filtros[filtroEstoque] : Guid.Empty;
                    }

                    if (S.Instance.Aberto)
                    {
                        // The ids from S.Instance.E() are merged into the client group and
                        // subgroup lists, and duplicates are removed. A list that ends up empty
                        // adds no IN clause later, so it restricts nothing.
                        if (!filtros.ContainsKey(filtroGrupoCliente))
                            filtros.Add(filtroGrupoCliente, new List<Guid>());
                        List<Guid> ids_grupo = (List<Guid>)filtros[filtroGrupoCliente];
                        ids_grupo.AddRange(S.Instance.E().dB);
                        ids_grupo.AddRange(S.Instance.E().dC);
                        ids_grupo.AddRange(S.Instance.E().dc);
                        ids_grupo.AddRange(S.Instance.E().db);
                        filtros[filtroGrupoCliente] = ids_grupo.Distinct().ToList();

                        if (!filtros.ContainsKey(filtroSubgrupoCliente))
                            filtros.Add(filtroSubgrupoCliente, new List<Guid>());
                        List<Guid> ids_subgrupo = (List<Guid>)filtros[filtroSubgrupoCliente];
                        ids_subgrupo.AddRange(S.Instance.E().dd);
                        ids_subgrupo.AddRange(S.Instance.E().dD);
                        filtros[filtroSubgrupoCliente] = ids_subgrupo.Distinct().ToList();
                    }



                    // A client profile widens the same two lists. It adds the groups tied to the
                    // client's city (compared upper-cased), concept and activity, and the
                    // subgroups tied to its concept. When no CLIENTE has that id, nothing is
                    // added.
                    if (filtros.ContainsKey(filtroPerfilCliente))
                    {
                        var SQL = Database.GetConnection();
                        using (SQL.Lock())
                        {
                            CLIENTE cliente;
                            if ((cliente = SQL.Find<CLIENTE>(filtros[filtroPerfilCliente])) != null)
                            {
                                if (!filtros.ContainsKey(filtroGrupoCliente))
                                    filtros.Add(filtroGrupoCliente, new List<Guid>());
                                List<Guid> ids_grupo = (List<Guid>)filtros[filtroGrupoCliente];
                                ids_grupo.AddRange(SQL.Table<PRDGRPBCID>().Where(a => a.CIDADE.ToUpper() == cliente.CIDADE.ToUpper()).ToList().Select(a => a.ID_PRODGRUPO));
                                ids_grupo.AddRange(SQL.Table<PRDGRPCCONC>().Where(a => a.ID_CLICONCEITO == cliente.ID_CLICONCEITO).ToList().Select(a => a.ID_PRODGRUPO));
                                ids_grupo.AddRange(SQL.Table<PRDGRPRATIV>().Where(a => a.ID_RAMOATIVIDADE == cliente.ID_RAMOATIVIDADE).ToList().Select(a => a.ID_PRODGRUPO));
                                filtros[filtroGrupoCliente] = ids_grupo.Distinct().ToList();

                                if (!filtros.ContainsKey(filtroSubgrupoCliente))
                                    filtros.Add(filtroSubgrupoCliente, new List<Guid>());
                                List<Guid> ids_subgrupo = (List<Guid>)filtros[filtroSubgrupoCliente];
                                ids_subgrupo.AddRange(SQL.Table<PRDSUBGCCONC>().Where(a => a.ID_CLICONCEITO == cliente.ID_CLICONCEITO).ToList().Select(a => a.ID_PRODSUBGRUPO));
                                filtros[filtroSubgrupoCliente] = ids_subgrupo.Distinct().ToList();
                            }
                        }
                    }

                    if (filtros != null)
                        foreach (var i in filtros)
                        {
                            // Each entry is routed by its runtime type: a non-empty Guid, a true
                            // bool, an int, a price tuple, a non-empty List<Guid> or a non-empty
                            // list of Guid pairs. Other values, and keys with no case in their
                            // branch, add nothing.
                            if (i.Value != default(object))
                            {
                                if (i.Value is Guid && (Guid)i.Value != Guid.Empty)
                                    switch (i.Key)
                                    {
                                        case var _ when i.Key == filtroMarca:
                                            para.Add("PRODUTO.ID_PRODMARCA = ?");
                                            v.Add(i.Value);
                                            break;
                                        case var _ when i.Key == grupo_id:
                                            para.Add("PRODUTO.ID_PRODGRUPO = ?");
                                            v.Add(i.Value);
                                            break;
                                        case var _ when i.Key == subgrupo_id:
                                            para.Add("PRODUTO.ID_PRODSUBGRUPO = ?");
                                            v.Add(i.Value);
                                            break;
                                        case var _ when i.Key == filtroRepresentada:
                                            para.Add("PRODUTO.ID_FILREPRESENTACAO = ?");
                                            v.Add(i.Value);
                                            break;
                                        // For these keys the key text itself is the column name
                                        // after "PRODUTO.".
                                        case filtroMixBasico:
                                        case var _ when i.Key == grupoespecial_id:
                                            para.Add("PRODUTO." + i.Key + " = ?");
                                            v.Add(i.Value);
                                            break;
                                        // The location id is written in quotes into the stock
                                        // subquery's condition, so it adds nothing to v. For id X
                                        // the first entry becomes "PVR.ID_PRODUTO IS NOT NULL AND
                                        // PVR.ID_TABESTOQUE = 'X' {0}", with the marker kept for
                                        // later additions.
                                        case var _ when i.Key == filtroEstoque:
                                            var index = para.IndexOf(para.Find(a => a.Contains("{0}")));
                                            if (index < 0)
                                            {
                                                para.Add(SQL_ESTOQUE_ORDER);
                                                index = para.IndexOf(para.Find(a => a.Contains("{0}")));
                                            }
                                            para[index] = para[index].Replace("{0}", " AND PVR.ID_TABESTOQUE = '" + i.Value + "' {0}");
                                            break;
                                        // When a non-zero kit item type is also set, this case
                                        // adds nothing and the int branch below adds the kit
                                        // clauses instead. Only one of the two places builds the
                                        // kit condition.
                                        case var _ when i.Key == filtroKit:
                                            if (filtros.ContainsKey(filtroKitTipoItm) && (int)filtros[filtroKitTipoItm] != default(int))
                                                break;
                                            para.Add("PRODUTO.ID_KITPROD = ?");
                                            v.Add(i.Value);
                                            break;
                                        case var _ when i.Key == filtroGenero:
                                            para.Add("PRODUTO.ID_PR_GENERO = ?");
                                            v.Add(i.Value);
                                            break;
                                        case var _ when i.Key == filtroLinha:
                                            para.Add("PRODUTO.ID_PR_LINHA = ?");
                                            v.Add(i.Value);
                                            break;
                                        case filtroColecao:
                                            para.Add("PRDGRPHIT_PRODGRUPO.ID_PRODGRUPO = ?");
                                            v.Add(i.Value);
                                            break;
                                        // The favourite's id is written as quoted text against
                                        // PR_CODALT, so nothing goes to v.
                                        case var _ when i.Key == ag_codalt:
                                            para.Add("PRODUTO.PR_CODALT = '" + i.Value + "'");
                                            break;
                                        case var _ when i.Key == id_tabestoque:
                                            // Fills {1} in every entry with the quoted table id.
                                            // Only the price join's condition holds it, so no ? is
                                            // left there and no value is inserted into v at the
                                            // end.
                                            para = para.Select(a => a.Replace("{1}", "'" + i.Value + "'")).ToList();
                                            break;
                                    }

                                else if (i.Value is bool && ((bool)i.Value) == true)
                                    switch (i.Key)
                                    {
                                        case var _ when i.Key == filtroCaixaAberta:
                                            para.Add("PRODUTO.PR_CAIXAABERTA = '1'");
                                            break;
                                        // The grouping flag takes effect through group above and
                                        // adds no clause.
                                        case var _ when i.Key == filtroAgruparPorCodigoAlt:
                                            break;

                                        case var _ when i.Key == filtroHitorico:
                                            // With no kits, the clause binds Guid.Empty. Otherwise
                                            // there is one ? per kit: three kits give
                                            // "PRODUTO.ID_KITPROD IN (?, ?, ?)" and add their
                                            // three ids in list order.
                                            var kits = S.Instance.F().C();
                                            if (kits.Count == 0)
                                            {
                                                para.Add("PRODUTO.ID_KITPROD = ?");
                                                v.Add(Guid.Empty);
                                            }
                                            else
                                            {
                                                // Splitting new string('?', n) into characters and
                                                // joining them gives n placeholders separated by ",
                                                // ".
                                                var p = string.Join(", ", new string('?', kits.Count).ToCharArray());
                                                para.Add(string.Format("PRODUTO.ID_KITPROD IN ({0})", p));
                                                v.AddRange(kits.Cast<object>());
                                            }
                                            break;
                                    }
                                else
                                if (i.Value is int)
                                {
                                    switch (i.Key)
                                    {
                                        case var _ when i.Key == filtroKitTipoItm:
                                            // A type of 0 means "no type", so nothing is added.
                                            // Types 1 and 2 each add one more kit clause with its
                                            // own value on top of the first.
                                            if (filtros.ContainsKey(filtroKit) && (int)i.Value != default(int))
                                            {
                                                // The clause binds the kit entry's value. Types 1
                                                // and 2 repeat the same clause with the same value:
                                                // for kit K and type 1, para gains
                                                // "PRODUTO.ID_KITPROD = ?" twice and v gains K
                                                // twice. Any other non-zero type adds the clause
                                                // once.
                                                para.Add("PRODUTO.ID_KITPROD = ?");
                                                v.Add(filtros[filtroKit]);
                                                if (((int)i.Value) == 1)
                                                {
                                                    para.Add("PRODUTO.ID_KITPROD = ?");
                                                    v.Add(filtros[filtroKit]);
                                                }
                                                else if (((int)i.Value) == 2)
                                                {
                                                    para.Add("PRODUTO.ID_KITPROD = ?");
                                                    v.Add(filtros[filtroKit]);
                                                }
                                            }
                                            break;
                                    }
                                }
                                else
                                if (i.Value is commerce.Infrastructure.Tuple<decimal, decimal>)
                                {
                                    switch (i.Key)
                                    {
                                        case var _ when i.Key == id_Preco:
                                            // BETWEEN includes both ends, so the range (10, 50)
                                            // keeps prices of exactly 10 and 50. Item1 is bound
                                            // before Item2, matching the order of the two ?.
                                            para.Add("PRODUTO_PRECO.PRECO BETWEEN ? AND ?");
                                            v.Add((i.Value as commerce.Infrastructure.Tuple<decimal, decimal>).Item1);
                                            v.Add((i.Value as commerce.Infrastructure.Tuple<decimal, decimal>).Item2);
                                            break;
                                    }
                                }
                                else
                                if ((i.Value as List<Guid>)?.Count > 0)
                                {
                                    switch (i.Key)
                                    {
                                        case var _ when i.Key == grupo_id:
                                            // One ? per id: two groups give "PRODUTO.ID_PRODGRUPO
                                            // IN (?,?)" and add both ids to v. The client group
                                            // list targets the same column, and all clauses are
                                            // joined with AND, so a product's group must be in
                                            // both lists.
                                            para.Add($"PRODUTO.ID_PRODGRUPO IN ({string.Join(",", ((List<Guid>)i.Value).Select(a => "?").ToList())})");

                                            foreach (Guid gid in (List<Guid>)i.Value)
                                                v.Add(gid);
                                            break;
                                        case var _ when i.Key == subgrupo_id:
                                            para.Add($"PRODUTO.ID_PRODSUBGRUPO IN ({string.Join(",", ((List<Guid>)i.Value).Select(a => "?").ToList())})");

                                            foreach (Guid gid in (List<Guid>)i.Value)
                                                v.Add(gid);
                                            break;
                                        case var _ when i.Key == filtroGenero:
                                            para.Add($"PRODUTO.ID_PR_GENERO IN ({string.Join(",", ((List<Guid>)i.Value).Select(a => "?").ToList())})");

                                            foreach (Guid gid in (List<Guid>)i.Value)
                                                v.Add(gid);
                                            break;
                                        case var _ when i.Key == filtroLinha:
                                            para.Add($"PRODUTO.ID_PR_LINHA IN ({string.Join(",", ((List<Guid>)i.Value).Select(a => "?").ToList())})");

                                            foreach (Guid gid in (List<Guid>)i.Value)
                                                v.Add(gid);
                                            break;
                                        case filtroColecao:
                                            para.Add($"PRDGRPHIT_PRODGRUPO.ID_PRODGRUPO IN ({string.Join(",", ((List<Guid>)i.Value).Select(a => "?").ToList())})");

                                            foreach (Guid gid in (List<Guid>)i.Value)
                                                v.Add(gid);
                                            break;
                                        case filtroGrupoCliente:
                                            para.Add($"PRODUTO.ID_PRODGRUPO IN ({string.Join(",", ((List<Guid>)i.Value).Select(a => "?").ToList())})");

                                            foreach (Guid gid in (List<Guid>)i.Value)
                                                v.Add(gid);
                                            break;
                                        case filtroSubgrupoCliente:
                                            para.Add($"PRODUTO.ID_PRODSUBGRUPO IN ({string.Join(",", ((List<Guid>)i.Value).Select(a => "?").ToList())})");

                                            foreach (Guid gid in (List<Guid>)i.Value)
                                                v.Add(gid);
                                            break;
                                        case var _ when i.Key == filtroOperacao:
                                            // One OR term per recognised operation. Venda and
                                            // Troca give "(PRODUTO_OPERACAO.OP_VENDA = '1' OR
                                            // PRODUTO_OPERACAO.OP_TROCA = '1')", so a product
                                            // allowed for either one passes. Ids that match none
                                            // of the five add nothing, and if no id matches, no
                                            // clause is added.
                                            List<string> operacoes = new List<string>(5);
                                            foreach (Guid op in (List<Guid>)i.Value)
                                            {
                                                if (op == commerce.Models.Pedidos.Operacao.Venda)
                                                    operacoes.Add("PRODUTO_OPERACAO.OP_VENDA = '1'");
                                                if (op == commerce.Models.Pedidos.Operacao.Troca)
                                                    operacoes.Add("PRODUTO_OPERACAO.OP_TROCA = '1'");
                                                if (op == commerce.Models.Pedidos.Operacao.Bonificacao)
                                                    operacoes.Add("PRODUTO_OPERACAO.OP_BONIFICACAO = '1'");
                                                if (op == commerce.Models.Pedidos.Operacao.Comodato)
                                                    operacoes.Add("PRODUTO_OPERACAO.OP_COMODATO = '1'");
                                                if (op == commerce.Models.Pedidos.Operacao.Brinde)
                                                    operacoes.Add("PRODUTO_OPERACAO.OP_BRINDE = '1'");
                                            }
                                            if (operacoes.Count > 0)
                                                para.Add($"({string.Join(" OR ", operacoes)})");
                                            break;
                                    }
                                }
                                else
                                if ((i.Value as List<commerce.Infrastructure.Tuple<Guid, Guid>>)?.Count > 0)
                                    switch (i.Key)
                                    {
                                        case cadastro_redes_id:
                                            List<string> lt = new List<string>(0);
                                            foreach (commerce.Infrastructure.Tuple<Guid, Guid> t in (List<commerce.Infrastructure.Tuple<Guid, Guid>>)i.Value)
                                                lt.Add(string.Format("(PRODGRUPO.PRODGRUPO_REDE_CLIENTE_PESSOA_ID = '{0}' AND PRODGRUPO.PRODGRUPO_REDE_CLIENTE_ID = '{1}')", t.Item1, t.Item2));
                                            var index = para.IndexOf(para.Find(a => a.Contains("{0}")));
                                            if (index < 0)
                                            {
                                                para.Add(SQL_ESTOQUE_ORDER);
                                                index = para.IndexOf(para.Find(a => a.Contains("{0}")));
                                            }
                                            para[index] = para[index].Replace("{0}", " AND " + string.Join(" AND ", lt) + "{0}");
                                            break;
                                    }
                            }
                        }

                    // Builds one parenthesized OR clause with four values. Text longer than one
                    // character is matched as a substring of PRDGRUPO.PK_DESCRICAO, and a single
                    // character is compared exactly with PR_CODALT. For "A" the clause passes
                    // products whose PR_CODALT, PR_CODFORNECPRINC, PR_CODFABRICA or PR_CODNATURAL
                    // equals "A".
                    if (!string.IsNullOrEmpty(_Filter))
                    {
                        List<string> s = new List<string>();

                        if (_Filter.Length > 1)
                        {
                            s.Add("PRDGRUPO.PK_DESCRICAO LIKE '%'||?||'%'");
                            v.Add(_Filter);
                        }
                        else
                        {
                            s.Add("PRODUTO.PR_CODALT = ?");
                            v.Add(_Filter);
                        }
                        // The three code columns are compared for exact equality in both cases,
                        // each with its own copy of the text in v.
                        s.Add("PRODUTO.PR_CODFORNECPRINC = ?");
                        v.Add(_Filter);
                        s.Add("PRODUTO.PR_CODFABRICA = ?");
                        v.Add(_Filter);
                        s.Add("PRODUTO.PR_CODNATURAL = ?");
                        v.Add(_Filter);

                        para.Add($"({ string.Join(" OR ", s)})");
                    }

                    // _order matters only when grouping: without grouping it starts as
                    // DEFAULT_ORDER but is never passed to Query. order falls back to GP_DESCRICAO
                    // when neither a chosen column nor the configured order applies.
                    string _order = group == string.Empty ? DEFAULT_ORDER : string.Empty;
                    order = "GP_DESCRICAO";

                    // A sort chosen from the action sheet takes precedence over the terminal's
                    // configured order.
                    if (string.IsNullOrEmpty(OrderByColumn))
                    {
                        if (TerminalParams.Instance.getBoolean(app_order_config))
                        {
                            // Each candidate maps to its configured position. Zero or negative
                            // positions are left out, and the rest are applied by rising position.
                            // Here the DEFAULT_ORDER key stands for PR_CODFABRICA and adds no
                            // marker to _order.
                            Dictionary<string, int> opcoes = new Dictionary<string, int>
                            {
                                { "PR_CODINTERNO", TerminalParams.Instance.getInt(app_order_config_cod_int) },
                                { "PR_CODPRINCIPAL", TerminalParams.Instance.getInt(app_order_config_cod_principal) },
                                { DEFAULT_ORDER, TerminalParams.Instance.getInt(app_order_config_cod_fabrica) },
                                { "PR_DEC2", TerminalParams.Instance.getInt(app_order_config_dec2) },
                                { "PR_QTBASE", TerminalParams.Instance.getInt(app_order_config_qtbase) },
                                { "PR_PESO", TerminalParams.Instance.getInt(app_order_config_peso) }
                            };
                            List<string> ordenar_por_opcao = new List<string>();
                            // Example: PR_PESO at position 1 and PR_CODINTERNO at position 2 give
                            // order "IFNULL(PRODUTO.PR_PESO, 2147483647),
                            // IFNULL(PRODUTO.PR_CODINTERNO, 2147483647)", and with grouping on,
                            // _order becomes "5,1,". IFNULL with int.MaxValue places rows that
                            // lack the column after the others.
                            foreach (var i in opcoes.Where(a => a.Value > 0).OrderBy(a => a.Value))
                                switch (i.Key)
                                {
                                    case "PR_CODINTERNO":
                                        if (!_order.Contains("1,"))
                                            _order += "1,";
                                        ordenar_por_opcao.Add($"IFNULL(PRODUTO.PR_CODINTERNO, {int.MaxValue})");
                                        break;
                                    case "PR_CODPRINCIPAL":
                                        if (!_order.Contains("2,"))
                                            _order += "2,";
                                        ordenar_por_opcao.Add($"IFNULL(PRODUTO.PR_CODPRINCIPAL, {int.MaxValue})");
                                        break;
                                    case DEFAULT_ORDER:
                                        ordenar_por_opcao.Add($"IFNULL(PRODUTO.PR_CODFABRICA, {int.MaxValue})");
                                        break;
                                    case "PR_DEC2":
                                        if (!_order.Contains("3,"))
                                            _order += "3,";
                                        ordenar_por_opcao.Add($"IFNULL(PRODUTO.PR_DEC2, {int.MaxValue})");
                                        break;
                                    case "PR_QTBASE":
                                        if (!_order.Contains("4,"))
                                            _order += "4,";
                                        ordenar_por_opcao.Add($"IFNULL(PRODUTO.PR_QTBASE, {int.MaxValue})");
                                        break;
                                    case "PR_PESO":
                                        if (!_order.Contains("5,"))
                                            _order += "5,";
                                        ordenar_por_opcao.Add($"IFNULL(PRODUTO.PR_PESO, {int.MaxValue})");
                                        break;
                                }
                            if (ordenar_por_opcao.Count > 0)
                                order = string.Join(", ", ordenar_por_opcao);
                        }
                    }
                    else
                        order = $"{OrderByColumn}{(OrderByDescendente ? " DESC" : "")}";

                    // The joins take their conditions out of para. A marker left open is closed;
                    // with no price table chosen, the open order's is used (the FROM's only value,
                    // so it goes first).
                    if (para[1].Contains("{1}"))
                        v.Insert(0, S.Instance.Aberto ? S.Instance.IDTabPreco : Guid.Empty);
                    // The stock join loses its marker, and the price join's {1}, if still present,
                    // becomes the ? whose value was just inserted. Once both entries are removed,
                    // para holds only WHERE terms; if it is empty, the condition is an empty
                    // string.
                    string juncao = string.Format(FROM_PRODUTOS, para[0].Replace("{0}", string.Empty), para[1].Replace("{1}", "?"));
                    para.RemoveRange(0, 2);
                    string campos = string.Format(CAMPOS_PRODUTOS, ESTOQUE_ORDER);
                    // ordem comes first, then order. Example: S.Instance.Aberto false, no chosen
                    // column and the configured order off give "GP_DESCRICAO ASC, SBG_DESCRICAO
                    // ASC, GP_DESCRICAO".
                    string ordenacao = string.Join(", ", ordem.Concat(new[] { order }));

                    // Grouped queries also pass the option markers.
                    if (group == string.Empty)
                        items = items.Query(campos, juncao, string.Join(" AND ", para), ordenacao, string.Empty, group, v.ToArray());
                    else
                        items = items.Query(campos, juncao, string.Join(" AND ", para), ordenacao, _order, group, v.ToArray());

                    // Publishes the new list and invalidates the cached summary so the
                    // in-use filter text is rebuilt from the new filters.
                    ItemsSource = items;
                    OnPropertyChanged("ItemsSource");
                    Property.Invalidate(nameof(FiltrosEmUso));
                    OnPropertyChanged(nameof(FiltrosEmUso));
                }
            });
        }

        /// <summary>
        /// Clears the chosen column, so the configured order or GP_DESCRICAO follows the ordem
        /// entries.
        /// </summary>
        private void OrdenarPadrao()
        {
            Ordenar(PADRAO, false);
        }
        private void OrdenarPorCodigoAsc()
        {
            // The codigo sorts use PR_CODFABRICA, the nome sorts GP_DESCRICAO.
            Ordenar("PR_CODFABRICA", true);
        }
        private void OrdenarPorCodigoDesc()
        {
            Ordenar("PR_CODFABRICA", false);
        }
        private void OrdenarPorNomeAsc()
        {
            Ordenar("GP_DESCRICAO", true);
        }
        private void OrdenarPorNomeDesc()
        {
            Ordenar("GP_DESCRICAO", false);
        }
        private void OrdenarPorGrupoAsc()
        {
            // Here grupo_id and subgrupo_id serve as sort column names as well as filter keys,
            // upper-cased by Ordenar.
            Ordenar(grupo_id, true);
        }
        private void OrdenarPorGrupoDesc()
        {
            Ordenar(grupo_id, false);
        }
        private void OrdenarPorSubgrupoAsc()
        {
            Ordenar(subgrupo_id, true);
        }
        private void OrdenarPorSubgrupoDesc()
        {
            Ordenar(subgrupo_id, false);
        }
        private void OrdenarPorGeneroAsc()
        {
            Ordenar("Genero_DESCRICAO", true);
        }
        private void OrdenarPorGeneroDesc()
        {
            Ordenar("Genero_DESCRICAO", false);
        }
        private void OrdenarPorLinhaAsc()
        {
            Ordenar("Linha_DESCRICAO", true);
        }
        private void OrdenarPorLinhaDesc()
        {
            Ordenar("Linha_DESCRICAO", false);
        }

        /// <summary>
        /// Filter state keyed by the filter-name constants. Values are stored as objects so one
        /// dictionary can carry Guids, lists, bools, ints and price tuples. Typed getters return a
        /// default for a missing key, setters insert or replace without reloading, and only the
        /// Dictionary setter calls the callback.
        /// </summary>
        internal sealed class ProdutoFiltro
        {
            private readonly Dictionary<string, object> _holder = new Dictionary<string, object>();
            private Action _callback;
            internal ProdutoFiltro(Action callback)
            {
                // The key is still absent at this point, so the value comes from the getter's
                // fallback (user setting, then terminal parameter). Later reads return the stored
                // value.
                this._holder.Add(filtroAgruparPorCodigoAlt, this.AgruparPorCodigoAlt);
                this._callback = callback;
            }
            /// <summary>
            /// Like the other Guid properties, this one reads Guid.Empty when its entry is missing.
            /// That is the value Carregar, the clear command and the summary treat as inactive.
            /// </summary>
            public Guid Repres
            {
                get
                {
                    if (_holder.ContainsKey(filtroRepresentada))
                        return (Guid)_holder[filtroRepresentada];
                    return Guid.Empty;
                }

                set
                {
                    if (_holder.ContainsKey(filtroRepresentada))
                        _holder[filtroRepresentada] = value;
                    else
                        _holder.Add(filtroRepresentada, value);
                }
            }
            public List<Guid> Grupo
            {
                get
                {
                    if (_holder.ContainsKey(grupo_id))
                        return (List<Guid>)_holder[grupo_id];
                    // A missing list is created and stored on first read, so ids a caller adds to
                    // the returned list are kept. A read therefore adds an empty entry, which the
                    // clear command, the summary and Carregar all treat as inactive.
                    return (List<Guid>)(_holder[grupo_id] = new List<Guid>());
                }

                set
                {
                    if (_holder.ContainsKey(grupo_id))
                        _holder[grupo_id] = value;
                    else
                        _holder.Add(grupo_id, value);
                }
            }
            public List<Guid> Subgrupo
            {
                get
                {
                    if (_holder.ContainsKey(subgrupo_id))
                        return (List<Guid>)_holder[subgrupo_id];
                    return (List<Guid>)(_holder[subgrupo_id] = new List<Guid>());
                }

                set
                {
                    if (_holder.ContainsKey(subgrupo_id))
                        _holder[subgrupo_id] = value;
                    else
                        _holder.Add(subgrupo_id, value);
                }
            }
            public Guid Estoque
            {
                get
                {
                    if (_holder.ContainsKey(filtroEstoque))
                        return (Guid)_holder[filtroEstoque];
                    return Guid.Empty;
                }

                set
                {
                    if (_holder.ContainsKey(filtroEstoque))
                        _holder[filtroEstoque] = value;
                    else
                        _holder.Add(filtroEstoque, value);
                }
            }
            /// <summary>
            /// Set by AbrirPromocoes. In Carregar its own clause is skipped when KitTipoItm is
            /// non-zero.
            /// </summary>
            public Guid Kit
            {
                get
                {
                    if (_holder.ContainsKey(filtroKit))
                        return (Guid)_holder[filtroKit];
                    return Guid.Empty;
                }

                set
                {
                    if (_holder.ContainsKey(filtroKit))
                        _holder[filtroKit] = value;
                    else
                        _holder.Add(filtroKit, value);
                }
            }
            /// <summary>
            /// Zero, the default, leaves the kit to its own clause. A non-zero type makes Carregar
            /// add the kit clause from the int branch instead.
            /// </summary>
            public int KitTipoItm
            {
                get
                {
                    if (_holder.ContainsKey(filtroKitTipoItm))
                        return (int)_holder[filtroKitTipoItm];
                    return 0;
                }

                set
                {
                    if (_holder.ContainsKey(filtroKitTipoItm))
                        _holder[filtroKitTipoItm] = value;
                    else
                        _holder.Add(filtroKitTipoItm, value);
                }
            }
            /// <summary>
            /// Its key also serves as the PRODUTO column name in Carregar.
            /// </summary>
            public Guid GrupoEspecial
            {
                get
                {
                    if (_holder.ContainsKey(grupoespecial_id))
                        return (Guid)_holder[grupoespecial_id];
                    return Guid.Empty;
                }

                set
                {
                    if (_holder.ContainsKey(grupoespecial_id))
                        _holder[grupoespecial_id] = value;
                    else
                        _holder.Add(grupoespecial_id, value);
                }
            }
            public commerce.Infrastructure.Tuple<decimal, decimal> PrecoIntervalo
            {
                get
                {
                    if (_holder.ContainsKey(id_Preco))
                        return (commerce.Infrastructure.Tuple<decimal, decimal>)_holder[id_Preco];
                    // A missing entry reads as (0, 999999999), and null removes an existing entry.
                    // The Dictionary setter drops an id_Preco entry whenever the tuple's !=
                    // operator reports it equal to a new (0, 999999999).
                    return new commerce.Infrastructure.Tuple<decimal, decimal>(0, 999999999);
                }

                set
                {
                    if (value == null && _holder.ContainsKey(id_Preco))
                        _holder.Remove(id_Preco);
                    else if (_holder.ContainsKey(id_Preco))
                        _holder[id_Preco] = value;
                    else
                        _holder.Add(id_Preco, value);
                }
            }
            /// <summary>
            /// Stored under id_tabestoque, which Carregar uses to fill the price join's {1}.
            /// </summary>
            public Guid Preco
            {
                get
                {
                    if (_holder.ContainsKey(id_tabestoque))
                        return (Guid)_holder[id_tabestoque];
                    return Guid.Empty;
                }

                set
                {
                    if (_holder.ContainsKey(id_tabestoque))
                        _holder[id_tabestoque] = value;
                    else
                        _holder.Add(id_tabestoque, value);
                }
            }
            public bool AgruparPorCodigoAlt
            {
                // The stored entry wins. Without one, the user setting filtroAgruparCodAlt is used
                // if it exists, and otherwise the terminal parameter app_agrup.
                get
                {
                    if (_holder.ContainsKey(filtroAgruparPorCodigoAlt))
                        return (bool)_holder[filtroAgruparPorCodigoAlt];
                    else if (!UserConfig.Instance.ExistConfig(filtroAgruparCodAlt))
                        return TerminalParams.Instance.getBoolean(app_agrup);
                    else
                        return UserConfig.Instance.getBoolean(filtroAgruparCodAlt);
                }

                set
                {
                    if (_holder.ContainsKey(filtroAgruparPorCodigoAlt))
                        _holder[filtroAgruparPorCodigoAlt] = value;
                    else
                        _holder.Add(filtroAgruparPorCodigoAlt, value);
                }
            }
            public bool ProdutoEmEstoque
            {
                get
                {
                    // Reads true when the entry is missing, unlike Historico and CaixaAberta,
                    // which read false.
                    return !_holder.ContainsKey(filtroApenasItensEmEstoque) || (bool)_holder[filtroApenasItensEmEstoque];
                }

                set
                {
                    if (_holder.ContainsKey(filtroApenasItensEmEstoque))
                        _holder[filtroApenasItensEmEstoque] = value;
                    else
                        _holder.Add(filtroApenasItensEmEstoque, value);
                }
            }

            /// <summary>
            /// Carregar matches this key with "PRODUTO." plus the key text, compared to its value.
            /// </summary>
            public Guid MixBasico
            {
                get
                {
                    if (_holder.ContainsKey(filtroMixBasico))
                        return (Guid)_holder[filtroMixBasico];
                    return Guid.Empty;
                }
                set
                {
                    if (_holder.ContainsKey(filtroMixBasico))
                        _holder[filtroMixBasico] = value;
                    else
                        _holder.Add(filtroMixBasico, value);
                }
            }
            /// <summary>
            /// When true, Carregar limits products to the kits returned by S.Instance.F().C(), or
            /// to Guid.Empty when there are none.
            /// </summary>
            public bool Historico
            {
                get
                {
                    return _holder.ContainsKey(filtroHitorico) && (bool)_holder[filtroHitorico];
                }

                set
                {
                    if (_holder.ContainsKey(filtroHitorico))
                        _holder[filtroHitorico] = value;
                    else
                        _holder.Add(filtroHitorico, value);
                }
            }
            /// <summary>
            /// When true, Carregar requires PR_CAIXAABERTA = '1' and turns grouping off for that
            /// load.
            /// </summary>
            public bool CaixaAberta
            {
                get
                {
                    return _holder.ContainsKey(filtroCaixaAberta) && (bool)_holder[filtroCaixaAberta];
                }

                set
                {
                    if (_holder.ContainsKey(filtroCaixaAberta))
                        _holder[filtroCaixaAberta] = value;
                    else
                        _holder.Add(filtroCaixaAberta, value);
                }
            }
            /// <summary>
            /// Carregar accepts either a single Guid or a list under this key and under the linha
            /// key.
            /// </summary>
            public List<Guid> Genero
            {
                get
                {
                    if (_holder.ContainsKey(filtroGenero))
                        return (List<Guid>)_holder[filtroGenero];
                    return (List<Guid>)(_holder[filtroGenero] = new List<Guid>());
                }

                set
                {
                    if (_holder.ContainsKey(filtroGenero))
                        _holder[filtroGenero] = value;
                    else
                        _holder.Add(filtroGenero, value);
                }
            }
            public List<Guid> Linha
            {
                get
                {
                    if (_holder.ContainsKey(filtroLinha))
                        return (List<Guid>)_holder[filtroLinha];
                    return (List<Guid>)(_holder[filtroLinha] = new List<Guid>());
                }

                set
                {
                    if (_holder.ContainsKey(filtroLinha))
                        _holder[filtroLinha] = value;
                    else
                        _holder.Add(filtroLinha, value);
                }
            }
            /// <summary>
            /// Stored under ag_codalt; Carregar compares the value as text with PR_CODALT.
            /// </summary>
            public Guid Favorito
            {
                get
                {
                    if (_holder.ContainsKey(ag_codalt))
                        return (Guid)_holder[ag_codalt];
                    return Guid.Empty;
                }

                set
                {
                    if (_holder.ContainsKey(ag_codalt))
                        _holder[ag_codalt] = value;
                    else
                        _holder.Add(ag_codalt, value);
                }
            }
            /// <summary>
            /// Carregar looks this id up as a CLIENTE and widens the client group and subgroup
            /// lists from it.
            /// </summary>
            public Guid PerfilCliente
            {
                get
                {
                    if (_holder.ContainsKey(filtroPerfilCliente))
                        return (Guid)_holder[filtroPerfilCliente];
                    return Guid.Empty;
                }

                set
                {
                    if (_holder.ContainsKey(filtroPerfilCliente))
                        _holder[filtroPerfilCliente] = value;
                    else
                        _holder.Add(filtroPerfilCliente, value);
                }
            }

            public Guid Marca
            {
                get
                {
                    if (_holder.ContainsKey(filtroMarca))
                        return (Guid)_holder[filtroMarca];
                    return Guid.Empty;
                }

                set
                {
                    if (_holder.ContainsKey(filtroMarca))
                        _holder[filtroMarca] = value;
                    else
                        _holder.Add(filtroMarca, value);
                }
            }
            /// <summary>
            /// Operation ids; Carregar ORs the allow flags of the ones it recognises.
            /// </summary>
            public List<Guid> Operacao
            {
                get
                {
                    if (_holder.ContainsKey(filtroOperacao))
                        return (List<Guid>)_holder[filtroOperacao];
                    return (List<Guid>)(_holder[filtroOperacao] = new List<Guid>());
                }

                set
                {
                    if (_holder.ContainsKey(filtroOperacao))
                        _holder[filtroOperacao] = value;
                    else
                        _holder.Add(filtroOperacao, value);
                }
            }
            public List<Guid> Colecao
            {
                get
                {
                    if (_holder.ContainsKey(filtroColecao))
                        return (List<Guid>)_holder[filtroColecao];
                    return (List<Guid>)(_holder[filtroColecao] = new List<Guid>());
                }

                set
                {
                    if (_holder.ContainsKey(filtroColecao))
                        _holder[filtroColecao] = value;
                    else
                        _holder.Add(filtroColecao, value);
                }
            }
            /// <summary>
            /// Returns a new dictionary with the same values, so adding or replacing keys in it
            /// leaves the holder alone, while list values are still the same objects.
            /// </summary>
            public Dictionary<string, object> Dictionary
            {
                get
                {
                    return _holder.ToDictionary(aa => aa.Key, aa => aa.Value);
                }
                set
                {
                    // Entries are copied into the holder one by one after Clear, so later changes
                    // to the caller's dictionary do not reach it.
                    var dic = value.ToDictionary(aa => aa.Key, aa => aa.Value);
                    _holder.Clear();
                    foreach (var i in dic)
                        if(i.Key != id_Preco || ((commerce.Infrastructure.Tuple<decimal, decimal>)i.Value) != new commerce.Infrastructure.Tuple<decimal, decimal>(0, 999999999))
                            _holder.Add(i.Key, i.Value);
                    // Runs the callback, Carregar, on every assignment, even one that changes
                    // nothing.
                    this._callback();
                }
            }
        }
    }
}
