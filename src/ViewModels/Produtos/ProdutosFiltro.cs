/*
 * Drives a modal product filter page. The constructor reloads the caller's earlier choices by ID
 * from the local SQLite database, all inside one connection lock, and uses terminal parameters to
 * decide which filter fields are shown. Each option list loads lazily on its first read. Some
 * lists cascade: changing the representative resets the group and subgroup lists, and changing the
 * groups resets the subgroup list, and each reset drops selections that are not in the reloaded
 * list. OK packs every selection into a dictionary and completes the task returned by Result().
 * Cancel and the back button complete it with null instead.
 */
using aka;
using commerce.Infrastructure.Mvvm;
using commerce.Models.Pedidos;
using commerce.Util;
using commerce.Models;
using commerce.Pages.Clientes;
using SQLite;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using commerce.Terminal;
using commerce.Common;

namespace commerce.ViewModels.Produtos
{
    using commerce.Infrastructure;
    using commerce.Infrastructure.SQLite;
    using A = commerce.DB;

    /// <summary>
    /// The caller builds it with the current filter, shows it modally, then awaits Result(); the
    /// new selections come back only through that task, never through the constructor arguments.
    /// </summary>
    public class ProdutosFiltro : Base
    {
        #region Public Methods
        /// <summary>
        /// Single-value arguments are Guids looked up with Find, so an ID with no matching row
        /// yields null. A list argument may be null and then becomes an empty list, but only for
        /// fields made visible here; the lists of hidden fields stay null.
        /// </summary>
        internal ProdutosFiltro(Guid selESTOQUELOC, Guid selREPRES, List<Guid> selGRUPO, List<Guid> selSUBGRUPO, Guid selGRUPOESP, Guid selKIT,
             List<Guid> selGENERO, List<Guid> selLINHA, bool selCODIGOALT_GR, bool selHISTORICO, Guid selFAVORITO, Guid selPERFILCLIENTE, Boolean CaixaAberta, List<Guid> selOPERACAO, Guid selMarca, Guid selPreco_Tab, Tuple<decimal, decimal> selPreco_Intervalo, List<Guid> selCOLECAO)
        {
            // Created first so Result() can be awaited as soon as the object exists; OK, Cancel or
            // the back button completes it.
            TaskCompletionSourceObject = new TaskCompletionSource<Dictionary<string, object>>();
            //Cria a acao do botao que limpa as selecoes
            LIMPARTODOSCommand = new Command(LimparTudoCommand);

            PERFILCLIENTECommand = new Command(PERFILCLIENTECommandEvent);

            PRECOCommand = new Command(PRECOCommandEvent);

            this.Historico = selHISTORICO;
            this.CODIGOALT_GRP = selCODIGOALT_GR;
            this.CAIXAABERTA = CaixaAberta;

            //configura só os visiveis
            SQLiteConnectionWithLock conn = Database.GetConnection(false);
            // Every lookup in the constructor runs under this single lock scope on the connection
            // from Database.GetConnection(false).
            using (conn.Lock(bje.r()))
            {
                // Group is the one multi-select shown whatever the terminal flags say, so GRUPO is
                // always a list after construction.
                GRUPOIsVisible = true; //grupo sempre é visivel
                if (selGRUPO != null)
                {
                    // IDs that no longer match a row drop out silently: if three IDs are passed
                    // and one row was deleted, GRUPO ends up with two entries.
                    GRUPO = conn.Table<A.PRODGRUPO>().Where(x => selGRUPO.Contains(x.PRODGRUPO_ID)).ToList();
                }
                else
                {
                    GRUPO = new List<A.PRODGRUPO>();
                }

                // The stock location appears only when this terminal boolean is true, default
                // false; otherwise ESTOQUELOC stays null, and that also steers GRUPOSItemsSource
                // away from its location branches.
                if (TerminalParams.Instance.getBoolean(bje.kf(), false))
                {
                    ESTOQUELOCIsVisible = true;
                    // Assigning ESTOQUELOC raises its extra change notification but does not reset
                    // the group list.
                    ESTOQUELOC = conn.Find<A.ESTOQUELOC>(selESTOQUELOC);
                }

                //descobrir quais parametros devo exibir
                ConfigBooleanArray ParametrosFiltro = TerminalParams.Instance.getBooleanArray(bje.aw());

                //Exibir repres e suas dependentes
                if (ParametrosFiltro[(Int32)eParametersPageFiltroPos.MostrarRepres])
                {
                    REPRESIsVisible = true;
                    // Going through the REPRES setter clears the group and subgroup option lists,
                    // so both reload for this representative on their next read.
                    REPRES = conn.Find<A.REPRES>(selREPRES);
                }
                if (ParametrosFiltro[(Int32)eParametersPageFiltroPos.MostrarMarca])
                {
                    MARCAIsVisible = true;
                    // Hidden brand, subgroup, special group, gender, line and collection fields
                    // keep their null selection, which OK reports as Guid.Empty or an empty ID
                    // list.
                    MARCA = conn.Find<A.MARCA>(selMarca);
                }
                if (ParametrosFiltro[(Int32)eParametersPageFiltroPos.MostrarSGrp])
                {
                    // Subgroups are loaded only when visible, so when hidden SUBGRUPO stays null
                    // and LimparTudo and the subgroup list setter leave it alone.
                    SUBGRUPOIsVisible = true;
                    if (selSUBGRUPO != null)
                    {
                        SUBGRUPO = conn.Table<A.PRODSUBGRUPO>().Where(x => selSUBGRUPO.Contains(x.PRODSUBGRUPO_ID)).ToList();
                    }
                    else
                    {
                        SUBGRUPO = new List<A.PRODSUBGRUPO>();
                    }
                }

                //Exibir grupo esp
                if (ParametrosFiltro[(Int32)eParametersPageFiltroPos.MostrarGrpEsp])
                {
                    GRUPOESPIsVisible = true;
                    // Find on a Guid that matches no PRODGRPESP row leaves GRUPOESP null, which OK
                    // reports as Guid.Empty.
                    GRUPOESP = conn.Find<A.PRODGRPESP>(selGRUPOESP);
                }
                //Exibir Kit
                if (conn.Table<A.KITPROM>().Count() > 0)
                {
                    // The kit is considered only when at least one KITPROM row exists; otherwise
                    // KIT stays null.
                    KIT = conn.Find<A.KITPROM>(selKIT);

                    // This constructor only ever sets KITIsVisible to false, never to true.
                    if (global::A.S.Instance.Aberto)
                    {
                        KITIsVisible = false;
                    }
                    // When the terminal boolean is false and the chosen kit has TIPO 2, 3, 4 or 5,
                    // the kit is locked: disabled and hidden, so LimparTudo keeps it. With TIPO 3
                    // the kit is locked; with TIPO 1 or 6 nothing changes.
                    if (!TerminalParams.Instance.getBoolean(bje.aBb(), false) && KIT != null)
                    {
                        if (KIT.TIPO >= 2 && KIT.TIPO <= 5)
                        {
                            // KITIsEnable is what LimparTudo checks, so turning it off here keeps
                            // the kit selected through a clear.
                            KITIsEnable = false;
                            KITIsVisible = false;
                        }
                    }

                }

                //Exibir Genero
                if (ParametrosFiltro[(Int32)eParametersPageFiltroPos.MostrarGenero])
                {
                    // The gender, line and collection branches work the same way: the field is
                    // shown, then the passed IDs are matched against the table, and a null
                    // argument becomes an empty list.
                    GENEROIsVisible = true;
                    if (selGENERO != null)
                    {
                        GENERO = conn.Table<A.PRODGENERO>().Where(x => selGENERO.Contains(x.PRODGENERO_ID)).ToList();
                    }
                    else
                    {
                        GENERO = new List<A.PRODGENERO>();
                    }
                }

                //Exibir Linha
                if (ParametrosFiltro[(Int32)eParametersPageFiltroPos.MostrarLinha])
                {
                    // Line filtering reads its visibility from its own flag position in the array.
                    LINHAIsVisible = true;
                    if (selLINHA != null)
                    {
                        LINHA = conn.Table<A.PRODLINHA>().Where(x => selLINHA.Contains(x.PRODLINHA_ID)).ToList();
                    }
                    else
                    {
                        LINHA = new List<A.PRODLINHA>();
                    }
                }

                //Exibir COLECAO
                if (ParametrosFiltro[(Int32)eParametersPageFiltroPos.MostrarColecao])
                {
                    // Collection filtering reads its visibility from its own flag position in the
                    // array.
                    COLECAOIsVisible = true;
                    if (selCOLECAO != null)
                    {
                        COLECAO = conn.Table<A.PRODCOLECAO>().Where(x => selCOLECAO.Contains(x.PRODCOLECAO_ID)).ToList();
                    }
                    else
                    {
                        COLECAO = new List<A.PRODCOLECAO>();
                    }
                }

                //Exibir Favoritos e Cliente
                FAVORITO = conn.Find<A.FAVORITO>(selFAVORITO);
                // Favourite and client profile are looked up whatever the flags say;
                // PERFILCLIENTEIsVisible is not changed here and keeps its false default.
                PERFILCLIENTE = conn.Find<A.CLIENTE>(selPERFILCLIENTE);

                //Operação
                if (TerminalParams.Instance.getBoolean(bje.aFA(), false))
                {
                    // Operations are not looked up in a table: each passed ID is paired with the
                    // text from Operacao.GetOperacaoDesc, and the order of selOPERACAO is kept.
                    OPERACAOIsVisible = true;
                    if (selOPERACAO != null)
                    {
                        // Each passed Guid becomes one (ID, description) tuple, so duplicate IDs
                        // in selOPERACAO give duplicate tuples.
                        this.OPERACAO = selOPERACAO.Select(x =>new Tuple<Guid,string>(x, Operacao.GetOperacaoDesc(x))).ToList();
                    }
                    else
                    {
                        this.OPERACAO = new List<Tuple<Guid, string>>();
                    }
                }

                //Preço
                PRECOIsVisible = false;
                // The price table stays hidden but is still chosen: the first PRECO whose ID_TAB
                // equals selPreco_Tab, or null when none matches.
                PRECO = conn.Table<A.PRECO>().Where(x => x.ID_TAB == selPreco_Tab).FirstOrDefault();

                // The tuple is stored as passed. PRECOINTERVALODesc, LimparTudo and
                // PRECOCommandEvent all read Item1 and Item2, so the caller must pass a non-null
                // range.
                this.PRECOINTERVALO = selPreco_Intervalo;
            }
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Opens the price range page; the handler is PRECOCommandEvent.
        /// </summary>
        public Command PRECOCommand { get; set; }
        /// <summary>
        /// Opens the client picker; the handler is PERFILCLIENTECommandEvent.
        /// </summary>
        public Command PERFILCLIENTECommand { get; set; }

        //completionsources
        private TaskCompletionSource<Dictionary<string, object>> TaskCompletionSourceObject;

        /// <summary>
        /// When true, the representative, brand, group and subgroup lists narrow to the IDs in the
        /// matching history lists (only when those are non-empty), and the flag is sent back in the
        /// OK result.
        /// </summary>
        public Boolean Historico { get; set; }

        /* Preco */
        bool _PRECOIsVisible = false;
        /// <summary>
        /// The visibility and enable flags are plain fields behind properties with no change
        /// notification, so a value changed after the view binds is not pushed to it.
        /// </summary>
        public bool PRECOIsVisible
        {
            get => _PRECOIsVisible;
            set => _PRECOIsVisible = value;
        }
        bool _PRECOINTERVALOIsVisible = true;
        /// <summary>
        /// Starts true. It is the only condition LimparTudo checks before resetting the price
        /// range.
        /// </summary>
        public bool PRECOINTERVALOIsVisible
        {
            get => _PRECOINTERVALOIsVisible;
            set => _PRECOINTERVALOIsVisible = value;
        }
        bool _PRECOIsEnable = true;
        public bool PRECOCIsEnable
        {
            get => _PRECOIsEnable;
            set => _PRECOIsEnable = value;
        }

        Tuple<decimal, decimal> _PRECOINTERVALO;

        /// <summary>
        /// After a real change, the setter raises a second notification named by bje.aEK(). OK uses
        /// that same key when it stores the range.
        /// </summary>
        public Tuple<decimal, decimal> PRECOINTERVALO
        {
            get => _PRECOINTERVALO;
            set
            {
                if (this.SetProperty(ref _PRECOINTERVALO, value)) RaisePropertyChanged(bje.aEK());
            }
        }

        /// <summary>
        /// Rebuilt on every read from the format string bje.aeW() and both bounds, so the view
        /// refreshes only when a change notification asks it to.
        /// </summary>
        public string PRECOINTERVALODesc
        {
            get
            {
                return string.Format(bje.aeW(), PRECOINTERVALO.Item1, PRECOINTERVALO.Item2);
            }
        }

        A.PRECO _PRECO;
        /// <summary>
        /// A real change raises one extra notification named by bje.aew(), the same name the
        /// ESTOQUELOC setter raises.
        /// </summary>
        public A.PRECO PRECO
        {
            get => _PRECO;
            set
            {
                if (this.SetProperty(ref _PRECO, value))
                    RaisePropertyChanged(bje.aew());
            }
        }

        List<A.PRECO> _PRECOItemsSource;
        /// <summary>
        /// This is the lazy-list pattern shared by every ItemsSource here. The list is queried when
        /// the backing field is null or empty, so an empty table is queried again on each read, and
        /// assigning null forces a reload. Price tables are sorted by VALOR.
        /// </summary>
        public List<A.PRECO> PRECOItemsSource
        {
            get
            {
                if ((_PRECOItemsSource == null || _PRECOItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.aeX()))
                    {
                        _PRECOItemsSource = conn.Table<A.PRECO>().OrderBy(x => x.VALOR).ToList();
                    }
                }
                return _PRECOItemsSource;
            }
            set
            {
                // When the newly assigned list has exactly one entry, that entry becomes the
                // selection. A null list compares null == 1, which is false, so nothing is chosen.
                if (this.SetProperty(ref _PRECOItemsSource, value))
                {
                    if (_PRECOItemsSource?.Count == 1)
                        PRECO = _PRECOItemsSource[0];
                }
            }
        }
        /* Preco */

        /* LOCAL ESTOQUE */
        bool _ESTOQUELOCIsVisible = false;
        /// <summary>
        /// Besides the view, this flag gates the blocked-brand filtering in MARCAItemsSource.
        /// </summary>
        public bool ESTOQUELOCIsVisible
        {
            get => _ESTOQUELOCIsVisible;
            set => _ESTOQUELOCIsVisible = value;
        }
        bool _ESTOQUELOCIsEnable = true;
        public bool ESTOQUELOCIsEnable
        {
            get => _ESTOQUELOCIsEnable;
            set => _ESTOQUELOCIsEnable = value;
        }

        A.ESTOQUELOC _ESTOQUELOC;
        public A.ESTOQUELOC ESTOQUELOC
        {
            get => _ESTOQUELOC;
            set
            {
                if (this.SetProperty(ref _ESTOQUELOC, value))
                    RaisePropertyChanged(bje.aew());
            }
        }

        List<A.ESTOQUELOC> _ESTOQUELOCItemsSource;
        /// <summary>
        /// Only locations with VISIVEL null or true are offered, sorted by ORDEM and then by
        /// DESCRICAO; rows with VISIVEL false never appear.
        /// </summary>
        public List<A.ESTOQUELOC> ESTOQUELOCSItemsSource
        {
            get
            {
                if ((_ESTOQUELOCItemsSource == null || _ESTOQUELOCItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.tF()))
                    {
                        _ESTOQUELOCItemsSource = conn.Table<A.ESTOQUELOC>().Where(x => x.VISIVEL == null || x.VISIVEL == true).OrderBy(x => x.ORDEM).ThenBy(x => x.DESCRICAO).ToList();
                    }
                }
                return _ESTOQUELOCItemsSource;
            }
            set
            {
                if (this.SetProperty(ref _ESTOQUELOCItemsSource, value))
                {
                    // As with the price list, a single-entry list picks its only location
                    // automatically.
                    if (_ESTOQUELOCItemsSource?.Count == 1)
                        ESTOQUELOC = _ESTOQUELOCItemsSource[0];
                }
            }
        }
        /* LOCAL ESTOQUE */


        /* REPRES */
        bool _REPRESIsVisible = false;
        public bool REPRESIsVisible
        {
            get => _REPRESIsVisible;
            set => _REPRESIsVisible = value;
        }
        bool _REPRESIsEnable = true;
        public bool REPRESIsEnable
        {
            get => _REPRESIsEnable;
            set => _REPRESIsEnable = value;
        }

        A.REPRES _REPRES;
        /// <summary>
        /// A real change clears the group list first and then the subgroup list. The group setter
        /// reloads the groups for the new representative and prunes GRUPO, and that prune resets
        /// the subgroups too.
        /// </summary>
        public A.REPRES REPRES
        {
            get => _REPRES;
            set
            {
                if (this.SetProperty(ref _REPRES, value))
                {
                    GRUPOSItemsSource = null;
                    SUBGRUPOSItemsSource = null;
                }
            }
        }

        List<A.REPRES> _REPRESItemsSource;
        public List<A.REPRES> REPRESItemsSource
        {
            get
            {
                // The representative list is loaded once and sorted by DESCRICAO. With Historico
                // set and a non-empty history list, an inner join on REPRES_ID = ID_REPRES keeps
                // only representatives found in the history.
                if ((_REPRESItemsSource == null || _REPRESItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.tH()))
                    {
                        _REPRESItemsSource = conn.Table<A.REPRES>().OrderBy(x => x.DESCRICAO).ToList();
                        if (this.Historico)
                        {
                            List<PedidoHistoricoVendasProduto> hist = global::A.S.Instance.F().a();
                            if (hist.Count > 0)
                            {
                                // The join rewrites DESCRICAO in place, through format bje.aID()
                                // with the history's ULTVENDA, and re-sorts by that new text. A
                                // representative matching two history rows is listed twice.
                                _REPRESItemsSource = _REPRESItemsSource.Join(hist, (x) => x.REPRES_ID, (y) => y.ID_REPRES, (x, y) => { x.DESCRICAO = string.Format(bje.aID(), x.DESCRICAO, y.ULTVENDA); return x; }).OrderBy(x => x.DESCRICAO).ToList();
                            }
                        }
                    }
                }


                return _REPRESItemsSource;
            }
            // Unlike the other lists, assigning here triggers no follow-up selection.
            set => this.SetProperty(ref _REPRESItemsSource, value);
        }
        /* REPRES */


        /* MARCA */
        bool _MARCAIsVisible = false;
        public bool MARCAIsVisible
        {
            get => _MARCAIsVisible;
            set => _MARCAIsVisible = value;
        }

        bool _MARCAIsEnable = true;
        public bool MARCAIsEnable
        {
            get => _MARCAIsEnable;
            set => _MARCAIsEnable = value;
        }

        A.MARCA _MARCA;
        public A.MARCA MARCA
        {
            get => _MARCA;
            set => this.SetProperty(ref _MARCA, value);
        }

        List<A.MARCA> _MARCAItemsSource;
        /// <summary>
        /// Brands are sorted by DESCRICAO. The two narrowing steps below run only on the first
        /// load, so a location picked later does not reshape an already cached list.
        /// </summary>
        public List<A.MARCA> MARCAItemsSource
        {
            get
            {
                if ((_MARCAItemsSource == null || _MARCAItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.ti()))
                    {
                        _MARCAItemsSource = conn.Table<A.MARCA>().OrderBy(x => x.DESCRICAO).ToList();

                        // The blocked-brand step needs all four conditions: Aberto is set, dg is
                        // non-empty, and a location is both visible and chosen.
                        if (global::A.S.Instance.Aberto && global::A.S.Instance.E().dg.Count > 0 && ESTOQUELOCIsVisible && ESTOQUELOC != null)
                        {
                            // dg entries are tuples: Item2 is compared with the chosen location
                            // and Item1 is taken as a brand ID. With pairs (M1, L1) and (M2, L2)
                            // and location L1, only M1 is removed.
                            var marcasBloqueadas = global::A.S.Instance.E().dg.Where(x => x.Item2 == ESTOQUELOC.ESTOQUELOC_ID).Select(x => x.Item1).ToList();

                            if (marcasBloqueadas.Any())
                                _MARCAItemsSource = _MARCAItemsSource.Where(x => !marcasBloqueadas.Contains(x.MARCA_ID)).ToList();
                        }

                        if (this.Historico)
                        {
                            var hist = global::A.S.Instance.F().B();
                            if (hist.Count > 0)
                            {
                                // An empty brand history leaves the list as it is rather than
                                // emptying it.
                                _MARCAItemsSource = _MARCAItemsSource.Where(x => hist.Contains(x.MARCA_ID)).OrderBy(x => x.DESCRICAO).ToList();
                            }
                        }

                    }
                }
                return _MARCAItemsSource;
            }
            set => this.SetProperty(ref _MARCAItemsSource, value);
        }
        /* MARCA */

        /* GRUPO */
        bool _GRUPOIsVisible = false;
        public bool GRUPOIsVisible
        {
            get => _GRUPOIsVisible;
            set => _GRUPOIsVisible = value;
        }

        bool _GRUPOIsEnable = true;
        public bool GRUPOIsEnable
        {
            get => _GRUPOIsEnable;
            set => _GRUPOIsEnable = value;
        }

        List<A.PRODGRUPO> _GRUPO;
        /// <summary>
        /// A real change clears the subgroup list, so its next read loads only subgroups of the
        /// groups now chosen.
        /// </summary>
        public List<A.PRODGRUPO> GRUPO
        {
            get => _GRUPO;
            set
            {
                if (this.SetProperty(ref _GRUPO, value))
                    SUBGRUPOSItemsSource = null;
            }
        }

        List<A.PRODGRUPO> _GRUPOItemsSource;
        public List<A.PRODGRUPO> GRUPOSItemsSource
        {
            get
            {
                // The branches are tried in order: a chosen location wins over a chosen
                // representative. CODIGOALT_GRP picks which of the two location queries runs, each
                // with the location ID as its parameter.
                if ((_GRUPOItemsSource == null || _GRUPOItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.tk()))
                    {
                        if (ESTOQUELOC != null && CODIGOALT_GRP)
                        {
                            _GRUPOItemsSource = conn.Query<A.PRODGRUPO>(bje.aeY(), ESTOQUELOC.ESTOQUELOC_ID).ToList();
                        }
                        else if (ESTOQUELOC != null && !CODIGOALT_GRP)
                        {
                            _GRUPOItemsSource = conn.Query<A.PRODGRUPO>(bje.aey(), ESTOQUELOC.ESTOQUELOC_ID).ToList();
                        }
                        else if (REPRES != null)
                        {
                            // When this terminal integer is 2, the groups come from the products
                            // of the representative: distinct non-empty ID_GRUPO values. Any other
                            // value matches the group's own ID_REPRES.
                            if (TerminalParams.Instance.getInt(bje.aeZ()) == 2)
                            {
                                // GroupBy on ID_GRUPO collapses repeated IDs, so a group used by
                                // ten products is listed once.
                                var produtos = conn.Table<A.PRODUTO>().Where(x => x.ID_GRUPO != Guid.Empty && x.ID_REPRES == REPRES.REPRES_ID).ToList().GroupBy(x => x.ID_GRUPO).Select(x => x.Key);

                                _GRUPOItemsSource = conn.Table<A.PRODGRUPO>().Where(x => produtos.Contains(x.PRODGRUPO_ID)).OrderBy(x => x.DESCRICAO).ToList();
                            }
                            else
                            {
                                _GRUPOItemsSource = conn.Table<A.PRODGRUPO>().Where(x => x.ID_REPRES == REPRES.REPRES_ID).OrderBy(x => x.DESCRICAO).ToList();
                            }
                            
                        }
                        else
                        {
                            // With neither a location nor a representative chosen, every group is
                            // offered, sorted by DESCRICAO.
                            _GRUPOItemsSource = conn.Table<A.PRODGRUPO>().OrderBy(x => x.DESCRICAO).ToList();
                        }
                    }

                    if (global::A.S.Instance.Aberto)
                    {
                        // While Aberto is set, a group is dropped if its ID appears in any of the
                        // lists dB, dC, dc or db from E().
                        _GRUPOItemsSource = _GRUPOItemsSource.Where(x => !global::A.S.Instance.E().dB.Contains(x.PRODGRUPO_ID) && !global::A.S.Instance.E().dC.Contains(x.PRODGRUPO_ID) && !global::A.S.Instance.E().dc.Contains(x.PRODGRUPO_ID) && !global::A.S.Instance.E().db.Contains(x.PRODGRUPO_ID)).ToList();
                    }

                    if (this.Historico)
                    {
                        var hist = global::A.S.Instance.F().A();
                        if (hist.Count > 0)
                        {
                            // History narrowing runs after the exclusion and keeps only groups
                            // whose IDs are in the history; an empty history leaves the list as it
                            // is.
                            _GRUPOItemsSource = _GRUPOItemsSource.Where(x => hist.Contains(x.PRODGRUPO_ID)).OrderBy(x => x.DESCRICAO).ToList();
                        }
                    }

                }

                // This block sits outside the lazy-load branch, so every read filters the list
                // again against the current contents of the four lists and stores the result in
                // the backing field without a notification.
                if (global::A.S.Instance.Aberto)
                {
                    var lstGrp = new List<Guid>();
                    lstGrp.AddRange(global::A.S.Instance.E().dB);
                    lstGrp.AddRange(global::A.S.Instance.E().dC);
                    lstGrp.AddRange(global::A.S.Instance.E().dc);
                    lstGrp.AddRange(global::A.S.Instance.E().db);

                    _GRUPOItemsSource = _GRUPOItemsSource.Where(x => !lstGrp.Contains(x.PRODGRUPO_ID)).ToList();
                }

                return _GRUPOItemsSource;
            }
            set
            {
                if (this.SetProperty(ref _GRUPOItemsSource, value))
                {
                    // An empty assigned list empties GRUPO in place. A null list fails both checks
                    // here except through the second branch, because null?.Count is neither 0 nor
                    // greater than 0 for the first check.
                    if (_GRUPOItemsSource?.Count == 0)
                    {
                        GRUPO.Clear();
                    }
                    else if (GRUPO?.Count > 0)
                    {
                        // Reading GRUPOSItemsSource reloads the list, and GRUPO keeps only the
                        // entries it contains. For example GRUPO {G1, G3} with a reloaded list
                        // {G1, G2} gives {G1}. This assignment in turn resets the subgroup list.
                        GRUPO = GRUPOSItemsSource?.Where(x => GRUPO.Contains(x))?.ToList() ?? new List<A.PRODGRUPO>();
                    }
                }
            }
        }
        /* GRUPO */


        /* SUBGRUPO */
        bool _SUBGRUPOIsVisible = false;
        public bool SUBGRUPOIsVisible
        {
            get => _SUBGRUPOIsVisible;
            set => _SUBGRUPOIsVisible = value;
        }
        bool _SUBGRUPOIsEnable = true;
        public bool SUBGRUPOIsEnable
        {
            get => _SUBGRUPOIsEnable;
            set => _SUBGRUPOIsEnable = value;
        }

        List<A.PRODSUBGRUPO> _SUBGRUPO;
        public List<A.PRODSUBGRUPO> SUBGRUPO
        {
            get => _SUBGRUPO;
            set => this.SetProperty(ref _SUBGRUPO, value);
        }

        List<A.PRODSUBGRUPO> _SUBGRUPOItemsSource;
        public List<A.PRODSUBGRUPO> SUBGRUPOSItemsSource
        {
            get
            {
                // Chosen groups take priority: only their subgroups are offered. Otherwise the
                // representative rule applies, the same parameter-2 split as for groups but on
                // ID_SUBG, and otherwise all subgroups are offered.
                if ((_SUBGRUPOItemsSource == null || _SUBGRUPOItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.tm()))
                    {
                        if (GRUPO?.Count > 0)
                        {
                            var FiltraPeloGrupo = GRUPO.Select(x => x.PRODGRUPO_ID).ToList();
                            _SUBGRUPOItemsSource = conn.Table<A.PRODSUBGRUPO>().Where(x => FiltraPeloGrupo.Contains(x.ID_PRODGRUPO)).OrderBy(x => x.DESCRICAO).ToList();
                        }
                        else if (REPRES != null)
                        {
                            if (TerminalParams.Instance.getInt(bje.aeZ()) == 2)
                            {
                                var produtos = conn.Table<A.PRODUTO>().Where(x => x.ID_SUBG != Guid.Empty && x.ID_REPRES == REPRES.REPRES_ID).ToList().GroupBy(x => x.ID_SUBG).Select(x => x.Key);

                                _SUBGRUPOItemsSource = conn.Table<A.PRODSUBGRUPO>().Where(x => produtos.Contains(x.PRODSUBGRUPO_ID)).OrderBy(x => x.DESCRICAO).ToList();

                            }
                            else
                            {
                                _SUBGRUPOItemsSource = conn.Table<A.PRODSUBGRUPO>().Where(x => x.ID_REPRES == REPRES.REPRES_ID).OrderBy(x => x.DESCRICAO).ToList();
                            }
                        }
                        else
                        {
                            _SUBGRUPOItemsSource = conn.Table<A.PRODSUBGRUPO>().OrderBy(x => x.DESCRICAO).ToList();
                        }

                        if (global::A.S.Instance.Aberto)
                        {
                            // While Aberto is set, a subgroup is dropped when its parent
                            // ID_PRODGRUPO is in any of the four excluded group lists, or when its
                            // own ID is in dd or dD.
                            _SUBGRUPOItemsSource = _SUBGRUPOItemsSource.Where(x => !global::A.S.Instance.E().dB.Contains(x.ID_PRODGRUPO) && !global::A.S.Instance.E().dC.Contains(x.ID_PRODGRUPO) && !global::A.S.Instance.E().dc.Contains(x.ID_PRODGRUPO) && !global::A.S.Instance.E().db.Contains(x.ID_PRODGRUPO) && !global::A.S.Instance.E().dd.Contains(x.PRODSUBGRUPO_ID) && !global::A.S.Instance.E().dD.Contains(x.PRODSUBGRUPO_ID)).ToList();
                        }

                        if (this.Historico)
                        {
                            var hist = global::A.S.Instance.F().b();
                            if (hist.Count > 0)
                            {
                                // History narrowing keeps only subgroups whose IDs are in the
                                // subgroup history; an empty history changes nothing.
                                _SUBGRUPOItemsSource = _SUBGRUPOItemsSource.Where(x => hist.Contains(x.PRODSUBGRUPO_ID)).OrderBy(x => x.DESCRICAO).ToList();
                            }
                        }
                    }
                }
                // Like the group list, this runs on every read: the cached list is filtered again
                // against dd and dD and written back to the field.
                if (global::A.S.Instance.Aberto)
                {
                    var lstSGrp = new List<Guid>();
                    lstSGrp.AddRange(global::A.S.Instance.E().dd);
                    lstSGrp.AddRange(global::A.S.Instance.E().dD);

                    _SUBGRUPOItemsSource = _SUBGRUPOItemsSource.Where(x => !lstSGrp.Contains(x.PRODSUBGRUPO_ID)).ToList();
                }

                return _SUBGRUPOItemsSource;
            }
            set
            {
                // SUBGRUPO is pruned only when the list really changed and a selection exists. The
                // getter reloads first, so the result is the intersection, or an empty list when
                // nothing survives.
                if (this.SetProperty(ref _SUBGRUPOItemsSource, value) && SUBGRUPO != null)
                    SUBGRUPO = SUBGRUPOSItemsSource?.Where(x => SUBGRUPO.Contains(x))?.ToList() ?? new List<A.PRODSUBGRUPO>();
            }
        }
        /* SUBGRUPO */


        /* KIT */
        bool _KITIsVisible = false;
        public bool KITIsVisible
        {
            get => _KITIsVisible;
            set => _KITIsVisible = value;
        }
        bool _KITIsEnable = true;
        public bool KITIsEnable
        {
            get => _KITIsEnable;
            set => _KITIsEnable = value;
        }

        A.KITPROM _KIT;
        public A.KITPROM KIT
        {
            get => _KIT;
            set => this.SetProperty(ref _KIT, value);
        }

        List<A.KITPROM> _KITPROMItemsSource;
        /// <summary>
        /// Kits with TIPO 2 are never offered. A TIPO 2 kit passed to the constructor can still be
        /// the current selection.
        /// </summary>
        public List<A.KITPROM> KITPROMItemsSource
        {
            get
            {
                if ((_KITPROMItemsSource == null || _KITPROMItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.tX()))
                    {
                        _KITPROMItemsSource = conn.Table<A.KITPROM>().Where(x => x.TIPO != 2).OrderBy(x => x.DESCRICAO).ToList();
                    }
                }
                return _KITPROMItemsSource;
            }
            set
            {
                if (this.SetProperty(ref _KITPROMItemsSource, value))
                {
                    // A single-entry kit list is selected automatically; this runs only when a
                    // list is assigned, not on the lazy load.
                    if (_KITPROMItemsSource?.Count == 1)
                        KIT = _KITPROMItemsSource[0];
                }
            }
        }
        /* KIT */


        /* GRUPOESP */
        bool _GRUPOESPIsVisible = false;
        public bool GRUPOESPIsVisible
        {
            get => _GRUPOESPIsVisible;
            set => _GRUPOESPIsVisible = value;
        }

        bool _GRUPOESPIsEnable = true;
        public bool GRUPOESPIsEnable
        {
            get => _GRUPOESPIsEnable;
            set => _GRUPOESPIsEnable = value;
        }

        A.PRODGRPESP _GRUPOESP;
        public A.PRODGRPESP GRUPOESP
        {
            get => _GRUPOESP;
            set => this.SetProperty(ref _GRUPOESP, value);
        }

        List<A.PRODGRPESP> _GRUPOESPItemsSource;
        /// <summary>
        /// Special groups are the whole table sorted by DESCRICAO; a single-entry assigned list
        /// selects itself.
        /// </summary>
        public List<A.PRODGRPESP> GRUPOESPItemsSource
        {
            get
            {
                if ((_GRUPOESPItemsSource == null || _GRUPOESPItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.tu()))
                    {
                        _GRUPOESPItemsSource = conn.Table<A.PRODGRPESP>().OrderBy(x => x.DESCRICAO).ToList();
                    }
                }
                return _GRUPOESPItemsSource;
            }
            set
            {
                if (this.SetProperty(ref _GRUPOESPItemsSource, value))
                {
                    if (_GRUPOESPItemsSource?.Count == 1)
                        GRUPOESP = _GRUPOESPItemsSource[0];
                }
            }
        }
        /* GRUPOESP */


        /* CODIGOALT */
        bool _CODIGOALT_GRP;
        /// <summary>
        /// Picks which location query feeds GRUPOSItemsSource, is returned by OK, and is saved to
        /// UserConfig there.
        /// </summary>
        public bool CODIGOALT_GRP { get => _CODIGOALT_GRP; set => this.SetProperty(ref _CODIGOALT_GRP, value); }
        /* CODIGOALT */

        /* CAIXAABERTA */
        bool _CAIXAABERTA;
        /// <summary>
        /// Taken from the constructor, returned by OK, and reset to false by LimparTudo whatever
        /// the enable flags say.
        /// </summary>
        public bool CAIXAABERTA { get => _CAIXAABERTA; set => this.SetProperty(ref _CAIXAABERTA, value); }
        /* CAIXAABERTA */

        /* GENERO */
        bool _GENEROIsVisible = false;
        public bool GENEROIsVisible
        {
            get => _GENEROIsVisible;
            set => _GENEROIsVisible = value;
        }
        bool _GENEROIsEnable = true;
        public bool GENEROIsEnable
        {
            get => _GENEROIsEnable;
            set => _GENEROIsEnable = value;
        }

        List<A.PRODGENERO> _GENERO;
        public List<A.PRODGENERO> GENERO { get => _GENERO; set => this.SetProperty(ref _GENERO, value); }

        List<A.PRODGENERO> _GENEROItemsSource;
        /// <summary>
        /// Genders, lines and collections are loaded whole and sorted by DESCRICAO; no other
        /// selection narrows them.
        /// </summary>
        public List<A.PRODGENERO> GENEROItemsSource
        {
            get
            {
                if ((_GENEROItemsSource == null || _GENEROItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.to()))
                    {
                        _GENEROItemsSource = conn.Table<A.PRODGENERO>().OrderBy(x => x.DESCRICAO).ToList();
                    }
                }

                return _GENEROItemsSource;
            }
            set => this.SetProperty(ref _GENEROItemsSource, value);
        }
        /* GENERO */


        /* LINHA */
        bool _LINHAIsVisible = false;
        public bool LINHAIsVisible
        {
            get => _LINHAIsVisible;
            set => _LINHAIsVisible = value;
        }

        bool _LINHAIsEnable = true;
        public bool LINHAIsEnable
        {
            get => _LINHAIsEnable;
            set => _LINHAIsEnable = value;
        }

        List<A.PRODLINHA> _LINHA;
        public List<A.PRODLINHA> LINHA { get => _LINHA; set => this.SetProperty(ref _LINHA, value); }

        List<A.PRODLINHA> _LINHAItemsSource;
        /// <summary>
        /// Lines are loaded whole and sorted by DESCRICAO; no other selection narrows them.
        /// </summary>
        public List<A.PRODLINHA> LINHAItemsSource
        {
            get
            {
                if ((_LINHAItemsSource == null || _LINHAItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.tq()))
                    {
                        _LINHAItemsSource = conn.Table<A.PRODLINHA>().OrderBy(x => x.DESCRICAO).ToList();
                    }
                }
                return _LINHAItemsSource;
            }
            set => this.SetProperty(ref _LINHAItemsSource, value);
        }
        /* LINHA */

        /* COLECAO */
        bool _COLECAOIsVisible = false;
        public bool COLECAOIsVisible
        {
            get => _COLECAOIsVisible;
            set => _COLECAOIsVisible = value;
        }

        bool _COLECAOIsEnable = true;
        public bool COLECAOIsEnable
        {
            get => _COLECAOIsEnable;
            set => _COLECAOIsEnable = value;
        }

        List<A.PRODCOLECAO> _COLECAO;
        public List<A.PRODCOLECAO> COLECAO { get => _COLECAO; set => this.SetProperty(ref _COLECAO, value); }

        List<A.PRODCOLECAO> _COLECAOItemsSource;
        /// <summary>
        /// Collections are loaded whole and sorted by DESCRICAO; no other selection narrows them.
        /// </summary>
        public List<A.PRODCOLECAO> COLECAOItemsSource
        {
            get
            {
                if ((_COLECAOItemsSource == null || _COLECAOItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.ts()))
                    {
                        _COLECAOItemsSource = conn.Table<A.PRODCOLECAO>().OrderBy(x => x.DESCRICAO).ToList();
                    }
                }
                return _COLECAOItemsSource;
            }
            set => this.SetProperty(ref _COLECAOItemsSource, value);
        }
        /* COLECAO */


        /* FAVORITO */
        bool _FAVORITOIsEnable = true;
        public bool FAVORITOIsEnable
        {
            get => _FAVORITOIsEnable;
            set => _FAVORITOIsEnable = value;
        }

        A.FAVORITO _FAVORITO;
        public A.FAVORITO FAVORITO { get => _FAVORITO; set => this.SetProperty(ref _FAVORITO, value); }

        List<A.FAVORITO> _FAVORITOItemsSource;
        /// <summary>
        /// Favourites are sorted by TITULO. The favourite field has an enable flag but no
        /// visibility flag.
        /// </summary>
        public List<A.FAVORITO> FAVORITOItemsSource
        {
            get
            {
                if ((_FAVORITOItemsSource == null || _FAVORITOItemsSource.Count == 0))
                {
                    SQLiteConnectionWithLock conn = Database.GetConnection(false);
                    using (conn.Lock(bje.tz()))
                    {
                        _FAVORITOItemsSource = conn.Table<A.FAVORITO>().OrderBy(x => x.TITULO).ToList();
                    }
                }
                return _FAVORITOItemsSource;
            }
            set => this.SetProperty(ref _FAVORITOItemsSource, value);
        }
        /* FAVORITO */


        /* PERFIL DO CLIENTE */
        bool _PERFILCLIENTEIsVisible = false;
        public bool PERFILCLIENTEIsVisible
        {
            get => _PERFILCLIENTEIsVisible;
            set => _PERFILCLIENTEIsVisible = value;
        }

        bool _PERFILCLIENTEIsEnable = true;
        public bool PERFILCLIENTEIsEnable
        {
            get => _PERFILCLIENTEIsEnable;
            set => _PERFILCLIENTEIsEnable = value;
        }

        A.CLIENTE _PERFILCLIENTE;
        /// <summary>
        /// A real change raises one extra notification named by bje.Ub().
        /// </summary>
        public A.CLIENTE PERFILCLIENTE
        {
            get => _PERFILCLIENTE;
            set
            {
                if (this.SetProperty(ref _PERFILCLIENTE, value))
                    RaisePropertyChanged(bje.Ub());
            }
        }

        public string PERFILCLIENTEDesc
        {
            get { return PERFILCLIENTE?.NOME ?? commerce.Resources.AppResources.todos; }
        }

        /// <summary>
        /// Opens the client list as a modal picker with its new-client button hidden, then waits
        /// for the list's own result.
        /// </summary>
        async void PERFILCLIENTECommandEvent()
        {
            ClientesPage clientesLista = new ClientesPage(LOADEXT.SELECTnFILTERnWORKNoLIMIT);
            clientesLista.IsVisibleNovo = false;
            await ((App)Application.Current).PushModalAsync(new NavigationPage(clientesLista));



            object result = await clientesLista.Result();
            // Only an object whose exact runtime type is A.CLIENTE is accepted. Null or any other
            // result clears the profile, so backing out of the picker removes a previous choice.
            if (result == null || result.GetType() != typeof(A.CLIENTE))
                PERFILCLIENTE = null;
            else
                PERFILCLIENTE = (A.CLIENTE)result;
        }

        /* OPERAÇÃO */

        private bool _OPERACAOIsVisible = false;
        public bool OPERACAOIsVisible { get => _OPERACAOIsVisible; set => _OPERACAOIsVisible = value; }

        private bool _OPERACAOIsEnable = true;
        public bool OPERACAOIsEnable { get => _OPERACAOIsEnable; set => _OPERACAOIsEnable = value; }

        private List<Tuple<Guid, string>> _OPERACAO;
        public List<Tuple<Guid, string>> OPERACAO
        {
            get => _OPERACAO;
            set => this.SetProperty(ref _OPERACAO, value);
        }

        private List<Tuple<Guid, string>> _OPERACAOItemsSource;
        /// <summary>
        /// Built from Operacao.OperacoesDisponiveis rather than a table, as (ID, description)
        /// pairs, inside the same lazy null-or-empty check as the other lists.
        /// </summary>
        public List<Tuple<Guid, string>> OPERACAOItemsSource
        {
            get
            {
                if (_OPERACAOItemsSource == null || _OPERACAOItemsSource.Count == 0)
                {
                    using (Database.GetConnection(false).Lock(bje.UH()))
                    {
                        _OPERACAOItemsSource = Operacao.OperacoesDisponiveis.Select(x => new Tuple<Guid, string>( x,Operacao.GetOperacaoDesc(x))).ToList();
                    }
                }

                return _OPERACAOItemsSource;
            }
            set
            {
                this.SetProperty(ref _OPERACAOItemsSource, value);
            }
        }
        #endregion

        #region Commands

        public ICommand LIMPARTODOSCommand { get; private set; }


        /// <summary>
        /// Each field is cleared only when its enable flag is set, so fields locked by the
        /// constructor, such as a restricted kit, survive. REPRES is cleared before GRUPO, so the
        /// representative reset and prune run first and GRUPO is then nulled anyway.
        /// </summary>
        private void LimparTudoCommand(object param)
        {
            // Taps are accepted only when AcquireTapLock succeeds, and the lock is released at the
            // end of the method.
            if (AcquireTapLock())
            {
                if (this.ESTOQUELOCIsEnable) ESTOQUELOC = null;
                if (this.REPRESIsEnable) REPRES = null;
                if (this.MARCAIsEnable) MARCA = null;
                if (this.GRUPOIsEnable) GRUPO = null;
                if (this.SUBGRUPOIsEnable) SUBGRUPO = null;
                if (this.GRUPOESPIsEnable) GRUPOESP = null;
                if (this.KITIsEnable) KIT = null;
                if (this.GENEROIsEnable) GENERO = null;
                if (this.LINHAIsEnable) LINHA = null;
                if (this.FAVORITOIsEnable) FAVORITO = null;
                this.CAIXAABERTA = false;
                if (this.PERFILCLIENTEIsEnable) PERFILCLIENTE = null;
                if (this.OPERACAOIsEnable) OPERACAO = null;
                // Resets the range to 0 and 999999999, then raises both range notifications so the
                // bounds and their text refresh.
                if (this.PRECOINTERVALOIsVisible)
                {
                    PRECOINTERVALO.Item1 = 0;
                    PRECOINTERVALO.Item2 = 999999999;
                    RaisePropertyChanged(bje.aEK());
                    RaisePropertyChanged(bje.UJ());
                }

                this.ReleaseTapLock();
            }
        }

        /// <summary>
        /// Copies the current bounds into the price page, shows it modally under
        /// PageName.ProdutosFiltroPage_Precos, and waits for its result.
        /// </summary>
        private async void PRECOCommandEvent()
        {
            var page = new ProdutosFiltro_Preco();


            page.PrecoIntervalo.Item1 = this.PRECOINTERVALO.Item1;
            page.PrecoIntervalo.Item2 = this.PRECOINTERVALO.Item2;
            await this.a()
                .PushModalAsync(PageName.ProdutosFiltroPage_Precos, page, true);

            var _PrecoIntevalor = await page.Result();
            // A null result, from a page closed without a choice, leaves the range as it was.
            // Otherwise both bounds are copied as given, with no check that Item1 is at most
            // Item2.
            if (_PrecoIntevalor != null)
            {
                this.PRECOINTERVALO.Item1 = _PrecoIntevalor.Item1;
                this.PRECOINTERVALO.Item2 = _PrecoIntevalor.Item2;
                RaisePropertyChanged(bje.aEK());
                RaisePropertyChanged(bje.UJ());
            }
        }

        #endregion


        #region Override methods/events

        /// <summary>
        /// Single selections are reported as their ID or Guid.Empty, and multi-selections as ID
        /// lists or empty lists, so consumers never see null for those. The range tuple is passed
        /// as is.
        /// </summary>
        protected override void Toolbar_OkCommand(object args)
        {

            if (this.AcquireTapLock())
            {
                Dictionary<string, object> result = new Dictionary<string, object>();

                // Dictionary.Add throws on a repeated key, so every key from bje and
                // G.filtroColecao must be distinct.
                result.Add(bje.aEd(), this.PRECO?.ID_TAB ?? Guid.Empty);
                result.Add(bje.ow(), this.ESTOQUELOC?.ESTOQUELOC_ID ?? Guid.Empty);
                result.Add(bje.aEE(), this.REPRES?.REPRES_ID ?? Guid.Empty);
                result.Add(bje.aEe(), this.MARCA?.MARCA_ID ?? Guid.Empty);
                result.Add(bje.aEF(), this.GRUPO?.Select(x => x.PRODGRUPO_ID).ToList() ?? new List<Guid>());
                result.Add(bje.aEf(), this.SUBGRUPO?.Select(x => x.PRODSUBGRUPO_ID).ToList() ?? new List<Guid>());
                result.Add(bje.tx(), this.KIT?.KITPROM_ID ?? Guid.Empty);
                result.Add(bje.aEg(), this.GRUPOESP?.PRODGRPESP_ID ?? Guid.Empty);
                result.Add(bje.UE(), this.CODIGOALT_GRP);
                result.Add(bje.Uf(), this.CAIXAABERTA);
                result.Add(bje.aEK(), this.PRECOINTERVALO);
                result.Add(bje.aEH(), this.GENERO?.Select(x => x.PRODGENERO_ID).ToList() ?? new List<Guid>());
                result.Add(bje.aEh(), this.LINHA?.Select(x => x.PRODLINHA_ID).ToList() ?? new List<Guid>());
                result.Add(commerce.Resources.G.filtroColecao, this.COLECAO?.Select(x => x.PRODCOLECAO_ID).ToList() ?? new List<Guid>());
                result.Add(bje.UA(), this.FAVORITO?.FAVORITO_ID ?? Guid.Empty);
                result.Add(bje.aEi(), this.PERFILCLIENTE?.CLIENTE_ID ?? Guid.Empty);
                result.Add(bje.Uh(), this.OPERACAO?.Select(x => x.Item1 ).ToList() ?? new List<Guid>());
                result.Add(bje.aEJ(), this.Historico);

                // This key is added only while Aberto is set, so readers must check for it instead
                // of expecting false.
                if (global::A.S.Instance.Aberto) result.Add(bje.aEj(), true);

                // Only CODIGOALT_GRP is stored in user settings; every other choice lives only in
                // the returned dictionary.
                UserConfig.Instance.setParam(bje.aEB(), this.CODIGOALT_GRP);

                // The task is completed before the modal is popped, so the awaiting caller can
                // resume while the page is still closing; the pop is not awaited.
                TaskCompletionSourceObject.SetResult((result));

                this.a().PopModalAsync();
            }
        }

        /// <summary>
        /// Cancel completes Result() with null, which callers must treat as "keep the old filter".
        /// </summary>
        protected override void Toolbar_CancelCommand(object args)
        {
            if (this.AcquireTapLock())
            {
                TaskCompletionSourceObject.SetResult(null);

                this.a().PopModalAsync();
            }
        }


        /// <summary>
        /// Completes Result() with null when the tap lock is obtained, then leaves the return value
        /// to the base class.
        /// </summary>
        internal override bool? OnBackButtonPressed(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                TaskCompletionSourceObject.SetResult(null);
            }

            return base.OnBackButtonPressed(sender, e);
        }

        /// <summary>
        /// Every call returns the same task; it completes once, from OK, Cancel or back.
        /// </summary>
        public Task<Dictionary<string, object>> Result()
        {
            return TaskCompletionSourceObject.Task;
        }

        #endregion
    }

    /// <summary>
    /// Positions of the filter fields in the product field flags, in the order the filter reads them.
    /// </summary>
    enum eParametersPageFiltroPos { MostrarRepres, MostrarMarca, MostrarSGrp, MostrarGrpEsp, MostrarGenero, MostrarLinha, MostrarColecao }

    /// <summary>
    /// Load modes of the client list opened as a picker: the plain client list (not the drafts).
    /// </summary>
    static class LOADEXT { internal const int SELECTnFILTERnWORKNoLIMIT = Pages.Clientes.ClientesPageType.Clientes; }
}
