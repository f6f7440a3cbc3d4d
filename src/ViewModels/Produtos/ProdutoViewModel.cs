/*
 * Drives a product price-list screen used while building an order or a quote. Most entry points
 * (InitKitPromo, InitHistorico, the Do* filter handlers, CarregaFiltrosIniciais and
 * _LimparFiltrosCommand) read the filter map from Produtos.DicMap(), change some entries and
 * assign its Dictionary back. DoProdutosFiltros instead builds a fresh dictionary and assigns
 * that. Many display flags are properties that re-read user configuration on every access, using
 * the quote key when Data.Instance.Orcamento is true and the order key otherwise. The constructor
 * must set _layoutProduto before CalculaProdutoSimplificado indexes into it. The _repres, _grupo
 * and _subgrupo fields record the filters the screen was opened with, and clearing filters keeps
 * those.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using commerce.DB;
using commerce.DB.Manager;
using commerce.Infrastructure.Mvvm;
using Xamarin.Forms;
using commerce.Util;
using commerce.Helpers;
using commerce.Models.Api;
using commerce.Resources;
using Plugin.ExternalMaps;
using Syncfusion.DataSource;
using Syncfusion.SfDataGrid.XForms;
using commerce.Models.Pedidos;
using commerce.Models.Produtos;
using commerce.Views.Pedidos;
using commerce.Views.Produtos;

namespace commerce.ViewModels.Produtos
{
    internal partial class ProdutoViewModel : ViewModels.Base
    {
        /// <summary>
        /// Guid.Empty means no filter. InitHistorico, DoRepres, DoGrupo and DoSubGrupo set these
        /// values, and _LimparFiltrosCommand keeps the matching map entry when its field is
        /// non-empty.
        /// </summary>
        private Guid _repres;
        private Guid _grupo;
        private Guid _subgrupo;
        /// <summary>
        /// These public ids are copied into the filter map by CarregaFiltrosIniciais and
        /// DoProdutosFiltros. Guid.Empty means the filter is not applied.
        /// </summary>
        public Guid ID_ESTOQUELOC;
        public Guid ID_PRODGRUPOESP;
        public Guid ID_PRODGRADE;
        public Guid ID_ORIGEMPROD;
        public Guid ID_MIXBASICO;
        public Guid ID_KITPROMO;
        /// <summary>
        /// Set by InitKitPromo together with ID_KITPROMO, and sent as KitTipoItm or
        /// KitTipo_Tipo_Itm. _LimparFiltrosCommand resets it to 0 unless the keep-kit-filter
        /// setting is on.
        /// </summary>
        public int ID_KITPROMO_tipo;
        public DB.KITPROM KITPROM;
        /// <summary>
        /// When this is non-empty, _LimparFiltrosCommand keeps the favourite filter instead of
        /// clearing it.
        /// </summary>
        public Guid ID_FAVORITO;
        private bool _historico;
        private bool isControlProdutos;
        private string _layoutProduto;
        /// <summary>
        /// Computed once in the constructor by CalculaProdutoSimplificado from the layout string
        /// and the blob-list setting.
        /// </summary>
        private bool cfg_ProdutoSimplificado;
        private bool _gradeAberta;
        private bool _gradeCarregada;
        private ProdutoLst _selectedItemsSourceProdutos;
        private string _filter;
        private Produto _product;
        private readonly ICommand _produtoCommand;
        private ICommand _addCommand;
        private ICommand _produtoDetalhesCommand;
        private ICommand _tapImagemCommand;
        private bool _isSearching;
        private ICommand _confirmarCommand;
        private ICommand _cancelarCommand;
        private ICommand _excluirCommand;
        private bool _editando;
        private bool _calculando;
        private decimal _quantidade;
        private string _unidade;
        private decimal _precoUnitario;
        private decimal _precoTabela;
        private decimal _percDesconto;
        private decimal _valorDesconto;
        private decimal _percAcrescimo;
        private decimal _valorAcrescimo;
        private decimal _valorTotal;
        private string _observacao;
        private decimal _precoMinimo;
        private decimal _precoMaximo;
        private bool _precoAlterado;
        private Guid _tabela;
        private Guid _unidadeId;
        private Guid _operacaoId;
        private int _decimaisQuantidade;
        private decimal[] _valores;
        private Xamarin.Forms.Command _validarCommand;
        private PassoValidaProduto _passoValidaProduto;
        private decimal _percComissao;
        private decimal _valorComissao;
        private decimal _pesoBruto;
        private decimal _pesoLiquido;
        private decimal _valorIpi;
        private decimal _valorSt;
        private decimal _valorFrete;
        private decimal _valorSeguro;
        private decimal _outrasDespesas;
        private string _mensagemValidacao;

        public ICommand TapImageLittleCommand { get; set; }
        public ICommand GradeQuantCommand { get; set; }
        public ICommand OPERACAOCommand { get; set; }
        public ICommand TabPrecoUnitCommand { get; set; }

        /// <summary>
        /// Each of these flags re-reads UserConfig on every get, with false as the fallback
        /// argument, so a settings change is seen on the next read without rebuilding the view
        /// model.
        /// </summary>
        private bool ExibeCodigo => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeCodigo, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeCodigo, false);

        private bool ExibeReferencia => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeReferencia, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeReferencia, false);

        private bool ExibeEmbalagem => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeEmbalagem, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeEmbalagem, false);

        private bool ExibeUnidade => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeUnidade, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeUnidade, false);

        private bool ExibeEstoque => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeEstoque, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeEstoque, false);

        private bool ExibePreco => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibePreco, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibePreco, false);

        private bool ExibePrecoSugerido => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibePrecoSugerido, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibePrecoSugerido, false);

        private bool ExibeMarca => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeMarca, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeMarca, false);

        private bool ExibeGrupo => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeGrupo, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeGrupo, false);

        private bool ExibeSubgrupo => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeSubgrupo, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeSubgrupo, false);

        private bool ExibePeso => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibePeso, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibePeso, false);

        private bool ExibeCodigoBarras => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeCodigoBarras, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeCodigoBarras, false);

        private bool ExibeDesconto => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeDesconto, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeDesconto, false);

        private bool ExibeIpi => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeIpi, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeIpi, false);

        private bool ExibeSt => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeSt, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeSt, false);

        private bool FiltraLinhaResumida => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_FiltraLinhaResumida, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_FiltraLinhaResumida, false);

        private bool DetalhesItensPedidoPadrao => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_DetalhesItensPadrao, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_DetalhesItensPadrao, false);

        private bool GeraKitPromocional => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_GeraKitPromocional, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_GeraKitPromocional, false);

        private bool ExibeGrade => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeGrade, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeGrade, false);

        /// <summary>
        /// These grid and list variants read the same keys as ExibeCodigo, ExibeReferencia,
        /// ExibeEstoque and ExibeEmbalagem, so one setting governs both places.
        /// </summary>
        private bool ExibeCodigoGrade => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeCodigo, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeCodigo, false);

        private bool ExibeReferenciaGrade => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeReferencia, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeReferencia, false);

        private bool ExibeEstoqueGrade => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeEstoque, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeEstoque, false);

        private bool ExibeCodigoLista => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeCodigo, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeCodigo, false);

        private bool ExibeEmbalagemGrade => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_ExibeEmbalagem, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_ExibeEmbalagem, false);

        /// <summary>
        /// When this is true, DoRepres and CalculaLayoutProduto replace any chosen representative
        /// with the logged-in one, Data.Instance.IDRepres.
        /// </summary>
        private bool IsAVendedor => Data.Instance.Orcamento
            ? global::Util.UserConfig.Instance.getBoolean(UserConfig.Orcamento_RepresVendedor, false)
            : global::Util.UserConfig.Instance.getBoolean(UserConfig.Pedido_RepresVendedor, false);

        /// <summary>
        /// These three flags use routine-wide keys, with no split between orders and quotes.
        /// </summary>
        private bool ExibeFoto => global::Util.UserConfig.Instance.getBoolean(UserConfig.ConfigRotina_ExibeFoto, false);

        private bool ExibeObservacao => global::Util.UserConfig.Instance.getBoolean(UserConfig.ConfigRotina_ExibeObservacao, false);

        private bool ExibeFornecedor => global::Util.UserConfig.Instance.getBoolean(UserConfig.ConfigRotina_ExibeFornecedor, false);

        /// <summary>
        /// Starts as true. InitKitPromo sets it to false once a kit has been supplied from outside.
        /// </summary>
        private bool _doInitKitProm = true;
        /// <summary>
        /// All three start as true. The matching Do* handler sets each to false when the user picks
        /// that filter, and DoMixBasico also sets _temFiltroSubgrupo to false.
        /// </summary>
        private bool _temFiltroRepres = true;
        private bool _temFiltroGrupo = true;
        private bool _temFiltroSubgrupo = true;
        /// <summary>
        /// Field initializers run before the constructor body, so these settings and Data.Instance
        /// values are read once, when the view model is created.
        /// </summary>
        private bool cfg_UsarListaBlob = global::Util.UserConfig.Instance.getBoolean(UserConfig.ConfigRotina_ProdutoListaBlob, false);
        private int _qtdeDecimais = global::Util.UserConfig.Instance.getInt(UserConfig.ConfigRotina_QtdeDecimais);
        /// <summary>
        /// Indexes the first character of the layout setting, so that string must not be empty when
        /// the object is created.
        /// </summary>
        private bool cfg_TabelaFoto = global::Util.UserConfig.Instance.getString(UserConfig.ConfigRotina_ProdutoLayout)[0] == '1';
        /// <summary>
        /// Takes element 30, so the PedidoDetalheConfig array must have at least 31 entries.
        /// </summary>
        private bool _sequential = global::Util.UserConfig.Instance.getBooleanArray(UserConfig.PedidoDetalheConfig)[30];
        private Guid _pedProdOperacaoId = Data.Instance.PedProdOperacaoID;
        /// <summary>
        /// The expanded layout is used on tablets, or on any device when the blob-list setting is
        /// on.
        /// </summary>
        private bool _layoutExpandido = Device.Idiom == TargetIdiom.Tablet || global::Util.UserConfig.Instance.getBoolean(UserConfig.ConfigRotina_ProdutoListaBlob, false);
        private bool _permiteAlterar = true;
        /// <summary>
        /// Starts at 1, so a quantity is unchanged until some other conversion factor is assigned.
        /// </summary>
        private decimal _fatorConversao = decimal.One;
        private bool _permiteIncluir = true;
        /// <summary>
        /// The order subtotal as it stood when the screen was created, kept apart from later
        /// changes to Data.Instance.Totais.
        /// </summary>
        private decimal _subtotalInicial = Data.Instance.Totais.Subtotal;

        internal ProdutoViewModel(bool loadAPI = true, bool historico = false)
        {
            // Must run first: it fills _layoutProduto, and CalculaProdutoSimplificado below reads
            // _layoutProduto[12].
            CalculaLayoutProduto();

            _historico = historico;
            
            if (loadAPI)
            {
                // The load runs on the thread pool and the returned task is not awaited. The
                // constructor therefore finishes, and commands are created, before product data
                // arrives.
                Task.Run(ProdutosDataAPIAsync);
            }

            CalculaProdutoSimplificado();

            // For example, with historico true the title reads the pedAuto resource, then " - ",
            // then the listaPreco resource. With historico false it is the listaPreco resource
            // alone.
            Title = (_historico ? AppResources.pedAuto + " - " : string.Empty) + AppResources.listaPreco;

            CheckoutCommand = new Command(Checkout);
            GradeQuantCommand = new Command(_GRADEQUANTCommand);
            TapImagemCommand = new Command<object>(DoTapImageCommand);
            TapImageLittleCommand = new Command<object>(DoTapImageLittleCommand);
            // Built with CanExecuteProduto, so a bound control can disable itself when the
            // argument is the product already open.
            _produtoCommand = new Command(DoProduto, CanExecuteProduto);
            ProdutosFiltros = new Command(DoProdutosFiltros);
            LimparFiltrosCommand = new Command(_LimparFiltrosCommand);
            OPERACAOCommand = new Command(CarregaPedProdOperacao_Petao);
            ADDCommand = new Command(_ADDCommand);
            ProdutoDetalhesCommand = new Command(DoProdutoDetalhesCommand);
            TabPrecoUnitCommand = new Command(DoTabPrecoUnit);
            BackCommand = new Command(DoBack);
        }

	    /// <summary>
	    /// Stores the kit and its item type, then writes both into the filter map. Setting
	    /// _doInitKitProm to false marks the kit as already supplied. kitProm must not be null,
	    /// because KITPROM_ID is read directly.
	    /// </summary>
	    internal void InitKitPromo(DB.KITPROM kitProm, int kitPromTipo)
	    {
		    _doInitKitProm = false;
		    KITPROM = kitProm;
		    ID_KITPROMO = kitProm.KITPROM_ID;
		    ID_KITPROMO_tipo = kitPromTipo;

		    var dicMap = Produtos.DicMap();
		    dicMap.Kit = ID_KITPROMO;
		    dicMap.KitTipoItm = kitPromTipo;
		    // Writing the modified map back through Dictionary is the final step that the other
		    // filter methods in this class share.
		    Produtos.DicMap().Dictionary = dicMap.Dictionary;
	    }

	    /// <summary>
	    /// Resets the title because the constructor computed it from its own historico argument. A
	    /// Guid.Empty group or subgroup leaves that list empty, meaning no filter, rather than
	    /// adding an empty id.
	    /// </summary>
	    internal void InitHistorico(Guid repres, Guid grupo, Guid subgrupo, bool historico = false, Guid favorito = default(Guid))
        {
            _historico = historico;

            Title = (_historico ? AppResources.pedAuto + " - " : string.Empty) + AppResources.listaPreco;

            _repres = repres;
            _grupo = grupo;
            _subgrupo = subgrupo;
            ID_FAVORITO = favorito;

            var dicMap = Produtos.DicMap();
            dicMap.Repres = _repres;
            dicMap.Grupo.Clear();
            if (_grupo != Guid.Empty) dicMap.Grupo.Add(_grupo);
            dicMap.Subgrupo.Clear();
            if (_subgrupo != Guid.Empty) dicMap.Subgrupo.Add(_subgrupo);
            dicMap.Historico = historico;
            dicMap.Favorito = ID_FAVORITO;

            Produtos.DicMap().Dictionary = dicMap.Dictionary;
        }

        /// <summary>
        /// Marks the representative filter as chosen and stores it. For a seller-type user the
        /// chosen id is overridden, so such a user can only see their own representative.
        /// </summary>
        private void DoRepres(Guid obj)
        {
            _temFiltroRepres = false;
            _repres = obj;

            if (IsAVendedor)
                _repres = Data.Instance.IDRepres;

            var dicMap = Produtos.DicMap();
            dicMap.Repres = _repres;
            Produtos.DicMap().Dictionary = dicMap.Dictionary;

        }

        /// <summary>
        /// Replaces the group list with exactly obj, so only one group filters at a time. Unlike
        /// InitHistorico, there is no check for Guid.Empty.
        /// </summary>
        private void DoGrupo(Guid obj)
        {
            _temFiltroGrupo = false;
            _grupo = obj;

            var dicMap = Produtos.DicMap();
            dicMap.Grupo.Clear();
            dicMap.Grupo.Add(_grupo);
            Produtos.DicMap().Dictionary = dicMap.Dictionary;
        }

        /// <summary>
        /// Same pattern as DoGrupo, applied to the subgroup list.
        /// </summary>
        private void DoSubGrupo(Guid obj)
        {
            _temFiltroSubgrupo = false;
            _subgrupo = obj;

            var dicMap = Produtos.DicMap();
            dicMap.Subgrupo.Clear();
            dicMap.Subgrupo.Add(_subgrupo);
            Produtos.DicMap().Dictionary = dicMap.Dictionary;
        }

        /// <summary>
        /// Stores the basic-mix filter. It shares the _temFiltroSubgrupo flag instead of having a
        /// flag of its own.
        /// </summary>
        private void DoMixBasico(Guid obj)
        {
            _temFiltroSubgrupo = false;
            ID_MIXBASICO = obj;

            var dicMap = Produtos.DicMap();
            dicMap.MixBasico = ID_MIXBASICO;
            Produtos.DicMap().Dictionary = dicMap.Dictionary;
        }

        /// <summary>
        /// Updates only the favourite entry and leaves every other filter in the map as it is.
        /// </summary>
        private void DoFavorito(Guid obj)
        {
            ID_FAVORITO = obj;
            var dicMap = Produtos.DicMap();
            dicMap.Favorito = ID_FAVORITO;
            Produtos.DicMap().Dictionary = dicMap.Dictionary;
        }

        /// <summary>
        /// True only when the company option for two-window entry is on and no promotional kit is
        /// active.
        /// </summary>
        public bool CheckoutIsVisible => Data.Instance.IDConfig_EmpresaSistema.OptPedido_IncDuasJanelas && ID_KITPROMO == Guid.Empty;

        public ICommand CheckoutCommand { get; private set; }
        /// <summary>
        /// An async void command handler, since Command cannot await it. The branches are tried in
        /// a fixed order: several selected representatives first, then the products control, and
        /// only then the choice between quote and order.
        /// </summary>
        private async void Checkout()
        {
            if (RepresMultiSelecionado)
            {
                await RepresCheckoutPedidoAsync();
            }
            else if(isControlProdutos)
            {
                ItemsControlProduto.ConcluirAlteracao();
            }
            else if (Data.Instance.Orcamento)
            {
                await CheckoutOrcamentoAsync();
            }
            else  
            {
                await CheckoutPedidoAsync();
            }
        }

        /// <summary>
        /// Builds the starting filter map from the stored fields and the session. The fixed stock
        /// location applies only when the user has a default location and per-item stock locations
        /// are off.
        /// </summary>
        private void CarregaFiltrosIniciais()
        {
            var dicMap = Produtos.DicMap();
            dicMap.Historico = _historico;

            if (Data.Instance.ConfigUsuario.IDLocalEstoque != Guid.Empty && !Data.Instance.IDConfig_EmpresaSistema.OptEstoque_UsarLocaisEstoquePorItem)
            {
                ID_ESTOQUELOC = Data.Instance.ConfigUsuario.IDLocalEstoque;
                dicMap.Estoque = Data.Instance.ConfigUsuario.IDLocalEstoque;
            }

            // A user-level grouping setting, if one exists, takes priority over the routine-wide
            // setting.
            dicMap.AgruparPorCodigoAlt = UserConfig.Instance.ExistConfig(UserConfig.AgruparCodigoAlternativo)
                ? UserConfig.Instance.getBoolean(UserConfig.AgruparCodigoAlternativo, false)
                : global::Util.UserConfig.Instance.getBoolean(UserConfig.ConfigRotina_ProdutoAgruparCodigoAlternativo, false);
            // This always starts with only in-stock products shown, whatever the stored fields
            // hold.
            dicMap.ProdutoEmEstoque = true;
            dicMap.Repres = _repres;
            dicMap.Grupo.Clear();
            if (_grupo != Guid.Empty) dicMap.Grupo.Add(_grupo);
            dicMap.Subgrupo.Clear();
            if (_subgrupo != Guid.Empty) dicMap.Subgrupo.Add(_subgrupo);
            dicMap.MixBasico = ID_MIXBASICO;
            dicMap.Kit = ID_KITPROMO;
            dicMap.Favorito = ID_FAVORITO;

            // The price-table filter is added only while Data.Instance.Aberto is true, and
            // otherwise keeps whatever the map held before.
            if (Data.Instance.Aberto)
                dicMap.Preco = Data.Instance.IDTabPreco;

            Produtos.DicMap().Dictionary = dicMap.Dictionary;
        }

        /// <summary>
        /// Reads the layout string and the kit-clearing preference. The kit filter is reset on
        /// clear unless ConfigRotina_ManterFiltroKit is on.
        /// </summary>
        private void CalculaLayoutProduto()
        {
            SetLimparFiltroKit(!global::Util.UserConfig.Instance.getBoolean(UserConfig.ConfigRotina_ManterFiltroKit, false));
            _layoutProduto = global::Util.UserConfig.Instance.getString(UserConfig.ConfigRotina_ProdutoLayout);

            if (IsAVendedor)
                _repres = Data.Instance.IDRepres;

            // Starts the value slots as 21 decimals, all zero, the default for a new decimal
            // array.
            InicializaValores(new decimal[21]);
        }

        private void CalculaProdutoSimplificado()
        {
            // Reads the 13th character of the layout string, so the setting needs at least 13
            // characters. For example, a layout whose character at index 12 is '1' gives a
            // simplified product view even with blob lists off.
            cfg_ProdutoSimplificado = _layoutProduto[12] == '1' || cfg_UsarListaBlob;
        }

        public Produtos.ListaProdutoViewModel Produtos { get; private set; } = new Produtos.ListaProdutoViewModel();

        /// <summary>
        /// Tapping a row opens the product through ProdutoCommand, then sets the selection back to
        /// null. The row then shows as unselected and the same row can be tapped again.
        /// </summary>
        public ProdutoLst SelectedItemsSourceProdutos
        {
            get => _selectedItemsSourceProdutos;
            set
            {
                SetProperty(ref _selectedItemsSourceProdutos, value);

                if (_selectedItemsSourceProdutos != null)
                {
                    ProdutoCommand.Execute(_selectedItemsSourceProdutos);
                    SetProperty(ref _selectedItemsSourceProdutos, null); //Limpa seleção da lista
                }
            }
        }

        public ICommand AddFavoritoCommand { get; set; }
        public ICommand ProdutosFormato { get; set; }
        public ICommand ProdutosFiltros { get; set; }
        /// <summary>
        /// Does nothing while a kit is active or an operation is enabled. Otherwise it replaces the
        /// whole filter map with a new dictionary, so any entry not added here is dropped.
        /// </summary>
        private async void DoProdutosFiltros(object obj)
        {
            if (KitPromo == null && !IsOperacaoEnable)
            {
                var dic = new Dictionary<string, object>();
                // DicExtension.Add is used for keys that may already be present. The plain dic.Add
                // calls below would throw ArgumentException on a duplicate key.
                DicExtension.Add(dic, DocMap.Favorito, Data.Instance.Favorito);

                if (Data.Instance.Orcamento)
                {
                    DicExtension.Add(dic, DocMap.Caixa_Aberta, global::Util.UserConfig.Instance.getBoolean(UserConfig.COM_LayoutMobile_OrcamentoProdutoFiltrarCaixaFechada, false));
                }

                // When customer-representative links exist, the order's customer is added. Its
                // alternate code is also stored on Data.Instance for later lookups.
                if (MRepresentanteClienteMap.SQL_EXISTS(true))
                {
                    Data.Instance.PessoaCodAlt = PEDIDO.PESSOA.CODALT;

                    DicExtension.Add(dic, DocMap.CLIENTE_ID, PEDIDO.PESSOA.PESSOA_ID);
                }

                // The products-control mode stops here with only the favourite, closed-box and
                // customer entries, after clearing the search text.
                if (isControlProdutos)
                {
                    // The custom price comes from the order's price table when a kit is active and
                    // from _tabela otherwise. It is only applied when _tabela is set.
                    if (_tabela != Guid.Empty)
                        PreloadDados.SetCustomPreco(KitPromo != null ? PEDIDO.TABPRECO_ID : _tabela, Data.Instance.Orcamento);

                    Filter = string.Empty;

                    Produtos.DicMap().Dictionary = dic;
                    return;
                }

                if (global::Util.UserConfig.Instance.getBoolean(UserConfig.ConfigRotina_BloqueiaNegociacaoMontado, false))
                    DicExtension.Add(dic, DocMap.Prod_Montagem_Aprov, true);

                dic.Add(DocMap.Historico, _historico);

                dic.Add(DocMap.Estoque, Data.Instance.IDLocalEstoque);

                // Stock validity is required unless the option to list zero-stock products is on.
                dic.Add(DocMap.ProdEstoqueIsvalid, !global::Util.UserConfig.Instance.getBoolean(UserConfig.OrcamentoProdutoFiltrarEstoqueZerado, false));

				dic.Add(DocMap.AgruparPorCodigoAlt, global::Util.UserConfig.Instance.getBoolean(UserConfig.ConfigRotina_ProdutoAgruparCodigoAlternativo, false));

				// True only for a quote that has a customer whose selling representative differs
				// from the logged-in representative.
				DicExtension.Add(dic, DocMap.Repres_Excecao, Data.Instance.Orcamento && Data.Instance.ORCAMENTO.CLIENTE_ID != Guid.Empty && PEDIDO.REPRES_ID_VENDEDOR != Data.Instance.IDRepres);

                dic.Add(DocMap.Repres, _repres);
                dic.Add(DocMap.GrupoProd, _grupo);
                dic.Add(DocMap.SubGrupoProd, _subgrupo);
                dic.Add(DocMap.Kit, ID_KITPROMO);
                DicExtension.Add(dic, DocMap.KitTipo_Tipo_Itm, ID_KITPROMO_tipo);
                dic[DocMap.CLIENTE_ID] = Data.Instance.Orcamento ? Data.Instance.ORCAMENTO.CLIENTE_ID: Data.Instance.PEDIDO.CLIENTE_ID;
                dic.Add(DocMap.MixBasico, ID_MIXBASICO);
                dic[DocMap.Favorito] = ID_FAVORITO;

                // With a products control present, the filter also asks for service products and
                // service incidence.
                if (ItemsControlProduto != null)
                {
                    DicExtension.Add(dic, DocMap.Prod_Servico, true);
                    DicExtension.Add(dic, DocMap.Prod_Serv_Incidencia, true);
                }

                // Called before the map is published, so any price-filter entries it adds to dic
                // are included.
                SE_ATIVO_FILTRO_PRECO_ENABLE(dic);

                dic.Add(DocMap.Operacao, string.Empty);

                Produtos.DicMap().Dictionary = dic;
            }
        }

        public Xamarin.Forms.Command LimparFiltrosCommand { get; set; }
        /// <summary>
        /// Goes through the current filters and skips the ones that are already empty: null,
        /// Guid.Empty, an empty Guid list or false. Each remaining filter is then reset according
        /// to its key.
        /// </summary>
        public void _LimparFiltrosCommand()
        {
            var outItems = Produtos.DicMap();
            foreach (KeyValuePair<string, object> filter in outItems.Dictionary)
            {
                if (filter.Value == null)
                    continue;

                if (filter.Value is Guid)
                {
                    if ((Guid)filter.Value == Guid.Empty)
                        continue;
                }

                var x = filter.Value as List<Guid>;
                if (x != null && x.Count == 0)
                    continue;

                if (filter.Value is bool && !(bool)filter.Value)
                    continue;

                switch (filter.Key)
                {
                    // Representative, group, subgroup, special group and favourite are cleared
                    // only when the screen was not opened with a value for them, so the entry
                    // filters survive a clear.
                    case DocMap.Repres:
                        if (_repres == Guid.Empty)
                            outItems.Repres = Guid.Empty;
                        break;
                    case DocMap.GrupoProd:
                        if (_grupo == Guid.Empty)
                            outItems.Grupo = null;
                        break;
                    case DocMap.SubGrupoProd:
                        if (_subgrupo == Guid.Empty)
                            outItems.Subgrupo = null;
                        break;
                    case DocMap.MARCA_ID:
                        outItems.Marca = Guid.Empty;
                        break;
                    case DocMap.Preco:
                        // Assigns the price filter its own value, so the price table is never
                        // removed by clearing.
                        outItems.Preco = (Guid)filter.Value;
                        break;
                    // When per-item stock locations are off, continue moves to the next filter, so
                    // the fixed location set by CarregaFiltrosIniciais is kept.
                    case DocMap.Estoque:
                        if (!Data.Instance.IDConfig_EmpresaSistema.OptEstoque_UsarLocaisEstoquePorItem)
                            continue;
                        outItems.Estoque = Guid.Empty;
                        break;
                    case DocMap.Operacao:
                        outItems.Operacao = null;
                        break;
                    // The kit and its item type are kept when the ManterFiltroKit setting is on.
                    case DocMap.Kit:
                        if (!global::Util.UserConfig.Instance.getBoolean(UserConfig.ConfigRotina_ManterFiltroKit, false))
                            outItems.Kit = Guid.Empty;
                        break;
                    case DocMap.PrecoIntervalo:
                        outItems.PrecoIntervalo = null;
                        break;
                    case DocMap.KitTipo_Tipo_Itm:
                        if (!global::Util.UserConfig.Instance.getBoolean(UserConfig.ConfigRotina_ManterFiltroKit, false))
                            outItems.KitTipoItm = 0;
                        break;
                    case DocMap.CaixaAberta:
                        outItems.CaixaAberta = false;
                        break;
                    case DocMap.GRUPOESPECIAL_ID:
                        if (ID_PRODGRUPOESP == Guid.Empty)
                            outItems.GrupoEspecial = Guid.Empty;
                        break;
                    case DocMap.Genero:
                        outItems.Genero = null;
                        break;
                    case DocMap.Linha:
                        outItems.Linha = null;
                        break;
                    case DocMap.Favorito:
                        if (ID_FAVORITO == Guid.Empty)
                            outItems.Favorito = Guid.Empty;
                        break;
                    case DocMap.Perfil_Cliente:
                        outItems.PerfilCliente = Guid.Empty;
                        break;
                    default:
                        break;
                }
            }

            // The search text is cleared as well, and its setter pushes the empty text to the
            // list.
            if (!string.IsNullOrEmpty(Filter))
                Filter = String.Empty;

            Produtos.DicMap().Dictionary = outItems.Dictionary;

            // Drops the cached summary and then raises the change, so bindings read a recomputed
            // value.
            Property.Invalidate(nameof(FiltrosEmUso));
            OnPropertyChanged(nameof(FiltrosEmUso));
        }

        /// <summary>
        /// Cached through Property.Get until it is invalidated by Filter or _LimparFiltrosCommand.
        /// For example, with some map entries and search text "abc" it returns the
        /// ProdutoSearchFilters resource followed by ": abc". With no entries or empty text it
        /// returns an empty string.
        /// </summary>
        public string FiltrosEmUso
        {
            get => Property.Get(() =>
            {
                var dict = Produtos.DicMap().Dictionary;
                if (dict.Count == 0 || string.IsNullOrEmpty(Filter))
                    return String.Empty;

                return AppResources.ProdutoSearchFilters + ": " + Filter;
            });
        }

	    /// <summary>
	    /// Only an actual change reaches Produtos.Filter and invalidates the cached summary.
	    /// Setting the same text again does nothing.
	    /// </summary>
	    public string Filter
	    {
		    get => _filter;
		    set
		    {
			    if (SetProperty(ref _filter, value))
			    {
				    Produtos.Filter = Filter;
				    Property.Invalidate(nameof(FiltrosEmUso));
			    }
		    }
	    }

        /// <summary>
        /// Based on whether the landing image file exists in the catalogue folder. The check asks
        /// for no update check and no warning.
        /// </summary>
        public bool PromocoesIsVisible => Property.Get(async () => await PathHelper.Instance.ExistImageAsync(PathHelper.Catalogo,
                                                FileName: PathHelper.FileNameLanding, ChecaNovaAtt: false, MostrarAviso: false));

        public Produto Produto
        {
            get => _product;
            private set => _product = value;
        }


        public ICommand BackCommand { get; set; }

        /// <summary>
        /// Reloads the product list on back navigation only when the blob-list setting is on.
        /// </summary>
        private void DoBack()
        {
            if (cfg_UsarListaBlob)
            {
                AtualizaListaProdutos(true);
            }
        }

        public ICommand ProdutoCommand => _produtoCommand;

        /// <summary>
        /// Lets the command run only when the argument names a product other than the one already
        /// open, matching on the id for each item type. When Produto is null, the null-conditional
        /// gives null and the comparison is true.
        /// </summary>
        private bool CanExecuteProduto(object s)
        {
            if (s is PRODUTO prod)
                return prod.PRODUTO_ID != Produto?.PRODUTO_ID;

            if (s is ProdutoLst lst)
                return lst.PRODUTO_ID != Produto?.PRODUTO_ID;

            // Grid rows carry the id as a string, so it is compared with the open product's id
            // converted to a string.
            if (s is ProdutoGrade grd)
                return grd.PRODUTO_ID != Produto?.PRODUTO_ID.ToString();

            if (s is Produtos.ProdutoCor col)
                return col.PRODUTO_ID != Produto?.PRODUTO_ID;

	        if (s is string str)
		        return str != Produto?.PRODUTO_ID.ToString();

	        // A stock location needs an open product, so this returns false when Produto is null.
	        if (s is ESTOQUELOC estq)
                return Produto != null && estq.ESTOQUELOC_ID != Produto.EstoqueLoc.ESTOQUELOC_ID;

            // Any other argument type is always allowed to run.
            return true;
        }
    }
}
