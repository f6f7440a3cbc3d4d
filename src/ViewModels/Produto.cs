/*
 * Builds a bindable view of one product row from the local SQLite store, keyed by the id given to
 * the constructor. The view covers its catalogue fields, price lists, packagings, photos, colour
 * and grade variants, and stock locations. The constructor reads the PRODUTO row and then runs
 * fixed loaders in order: copy columns, set up the four price lists, packagings, photos,
 * colour/grade variants, stock locations, and finally the background colour. Prices are not chosen
 * at construction. LoadEstatisticas must be called with a quantity, and an optional kit id, to
 * pick a price and apply the holding and client discount factors. Much state comes from
 * S.Instance, and the EstoqueLoc getter and setter also write the value held by
 * S.Instance.D().A().
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using A;
using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using Xamarin.Forms;
using commerce.Pages.Relatorios;
using commerce.Resources;
using commerce.Util;
using commerce.ViewModels.Produtos;
using Nextdata.Extensions;
using SQLite;
using commerce.Terminal;

namespace commerce.ViewModels
{
    /// <summary>
    /// Catalogue data is read once in the constructor, and most properties have private setters
    /// filled only by the load methods below. The price fields PrecoTab, PrecoTabOriginal and
    /// PrecoTabST stay zero until LoadEstatisticas runs.
    /// </summary>
    public class Produto : Base
    {
        private Guid _produtoId;
        private Guid _idRepres;
        private Guid _idProdGrpEsp;
        private Guid _idProdSubGrupo;
        private Guid _idProdgrupo;
        private Guid _idMarca;
        private Guid _idProdOrigem;
        private Guid _idProdGenero;
        private Guid _idProdColecao;
        private Guid _idProdgrade;
        private string _avisoInclusao;
        private string _codigoAlt;
        private string _codigo;
        private string _codb;
        private Guid _idProdcor1;
        private Guid _idProdcor2;
        private string _nome;
        private string _obs;
        private Guid _idProdLinha;
        private decimal _embalagem;
        private bool _embFechada;
        private decimal _fracionamento;
        private decimal _ipi;
        private decimal _psugestao;
        private int _atrib;
        private string _referencia;
        private bool _estoque_NaoMostrar;
        private bool _estoque_NaoConferir;
        private bool _exigeAutorizacao;
        private bool _bloqueadoVenda;
        private bool _bloqueadoTroca;
        private bool _bloqueadoBonificacao;
        private bool _bloqueadoComodato;
        private bool _bloqueadoBrinde;
        private bool _controlaFlex;
        private bool _controlaFlexBonificacao;
        private bool _controlaFlexTroca;
        private bool _controlaFlexComodato;
        private bool _controlaFlexBrinde;
        private bool _gradeFechada;
        private int _gradeOcorrenciaInicial;
        private int _gradeOcorrenciaFinal;
        /// <summary>
        /// Cache for UsaPrecoQnt. Null means it has not been computed yet. LoadEstatisticas also
        /// sets it to true when it picks a quantity-based price.
        /// </summary>
        private bool? _usaPrecoQnt;
        private decimal _precoTab;
        private decimal _precoTabOriginal;
        private decimal _precoTabST;
        private decimal _precoFlex;
        private decimal _precoFator;
        private decimal _precoComis;
        private decimal _precoCusto;
        private decimal _precoReposicao;
        private decimal _precoDescAut;
        private decimal _precoQntMax;
        private decimal _precoDescMax;
        private decimal _precoAcresMax;
        private int _precoCor;
        private int _precoAtributo;
        /// <summary>
        /// The three discount factors start at 1, so DescontoComEFlex and DescontosPorCliente leave
        /// values unchanged until LoadEstatisticas replaces them with 1 - DESCONTO/100.
        /// </summary>
        private decimal _descontoCli = decimal.One;
        private decimal _descontoHoldingMarca = decimal.One;
        private decimal _descontoHoldingProdgrupo = decimal.One;
        private bool _liberaKitFechado;
        /// <summary>
        /// Built in precoDeCarga. When the product id has no row, the constructor returns before
        /// that, so these lists and the packaging and stock lists remain null.
        /// </summary>
        private DeferredList<PRECO> _precoTabela;
        private DeferredList<PROMO> _precoPromo;
        private DeferredList<PRECOQNT> _precoQnt;
        private DeferredList<PROMOQNT> _precoPromoQnt;
        private DeferredList<ESTOQUELOC> _locaisDeEstoques;
        /// <summary>
        /// Copy of LocaisDeEstoques taken on the first read of Estoques and kept from then on.
        /// </summary>
        private List<ESTOQUELOC> _estoques;
        private ESTOQUELOC _estoqueLoc;
        private DeferredList<PRODEMB> _produtoEmbalagens;
        private Command _commandEmbalagem;
        private Command _trocaProdutoImagem;
        private Color _backgroundColor;
        private string _estoqueFormatado;
        private List<PRODUTO_FOTO> _produtoFotos;
        private List<ProdutoFoto> _produtoImagens;
        private ImageSource _produtoImagem;
        private List<ProdutoCor> _produtoCores;
        private List<ProdutoGrade> _produtoGrades;
        /// <summary>
        /// Set by the first read of Grade. From then on _grade is returned as cached, even when it
        /// is null.
        /// </summary>
        private bool _gradeAtualizada;
        private ProdutoGrade _grade;
        private Command _estatisticasCommand;

        /// <summary>
        /// One of the few properties set through SetProperty, so bindings are notified. The query
        /// lambdas built by the loaders read PRODUTO_ID through this instance when they run.
        /// </summary>
        public Guid PRODUTO_ID
        {
            get => _produtoId;
            set => SetProperty(ref _produtoId, value);
        }

        public Guid ID_REPRES 
        { 
            get
            { 
                return _idRepres; 
            }
            private set
            { 
               _idRepres = value; 
            }
        }
        
        public Guid ID_PRODGRPESP 
        { 
            get
            { 
                return _idProdGrpEsp; 
            }
            private set
            { 
               _idProdGrpEsp = value; 
            }
        }
        public Guid ID_PRODSUBGRP 
        { 
            get
            { 
                return _idProdSubGrupo; 
            }
            private set
            { 
               _idProdSubGrupo = value; 
            }
        }
        public Guid ID_PRODGRUPO 
        { 
            get
            { 
                return _idProdgrupo; 
            }
            private set
            { 
               _idProdgrupo = value; 
            }
        }
        public Guid ID_MARCA 
        { 
            get
            { 
                return _idMarca; 
            }
            private set
            { 
               _idMarca = value; 
            }
        }
        public Guid ID_PRODORIGEM 
        { 
            get
            { 
                return _idProdOrigem; 
            }
            private set
            { 
               _idProdOrigem = value; 
            }
        }
        public Guid ID_PRODGENERO 
        { 
            get
            { 
                return _idProdGenero; 
            }
            private set
            { 
               _idProdGenero = value; 
            }
        }
        public Guid ID_PRODCOLECAO 
        { 
            get
            { 
                return _idProdColecao; 
            }
            private set
            { 
               _idProdColecao = value; 
            }
        }
        public Guid ID_PRODGRADE 
        { 
            get
            { 
                return _idProdgrade; 
            }
            private set
            { 
               _idProdgrade = value; 
            }
        }
        /// <summary>
        /// Starts as AppResources.ND (see _unidadeMedida below) and is overwritten by the row's
        /// unit in produtoDeCarga.
        /// </summary>
        public string UNIDADEMEDIDA 
        { 
            get
            { 
                return _unidadeMedida; 
            }
            private set
            { 
               _unidadeMedida = value; 
            }
        }
        public string AVISOINCLUSAO 
        { 
            get
            { 
                return _avisoInclusao; 
            }
            private set
            { 
               _avisoInclusao = value; 
            }
        }
        public string CODIGOALT 
        { 
            get
            { 
                return _codigoAlt; 
            }
            private set
            { 
               _codigoAlt = value; 
            }
        }
        public string CODIGO 
        { 
            get
            { 
                return _codigo; 
            }
            private set
            { 
               _codigo = value; 
            }
        }
        public string CODB 
        { 
            get
            { 
                return _codb; 
            }
            private set
            { 
               _codb = value; 
            }
        }
        public Guid ID_PRODCOR1 
        { 
            get
            { 
                return _idProdcor1; 
            }
            private set
            { 
               _idProdcor1 = value; 
            }
        }
        
        /// <summary>
        /// Looks up the PRODCOR row for ID_PRODCOR1 on an async connection through Property.Get and
        /// yields its DESCRICAO, or null when no row has that id.
        /// </summary>
        public string ID_PRODCOR1_DESC => Property.Get(async () =>
        {
            var db = Database.GetAsyncConnection(false);
            var cor = await db.FindAsync<PRODCOR>(ID_PRODCOR1);
            return cor?.DESCRICAO;
        });

        public Guid ID_PRODCOR2 
        { 
            get
            { 
                return _idProdcor2; 
            }
            private set
            { 
               _idProdcor2 = value; 
            }
        }
        
        /// <summary>
        /// Same lookup as ID_PRODCOR1_DESC, for the second colour id.
        /// </summary>
        public string ID_PRODCOR2_DESC => Property.Get(async () =>
        {
            var db = Database.GetAsyncConnection(false);
            var cor = await db.FindAsync<PRODCOR>(ID_PRODCOR2);
            return cor?.DESCRICAO;
        });
        public string NOME 
        { 
            get
            { 
                return _nome; 
            }
            private set
            { 
               _nome = value; 
            }
        }
    
        /// <summary>
        /// Appends " - COR1", then " - COR2" only when COR1 is present, then " - " plus the grade
        /// description when Grade has a non-empty ID_GRADE. For example, NOME "Camisa" with COR1
        /// "Azul", an empty COR2 and grade "M" gives "Camisa - Azul - M".
        /// </summary>
        public string NOME_COMPLETO
        {
            get
            {
                var nome = NOME;

                if (!string.IsNullOrEmpty(Cor?.COR1))
                {
                    nome += @" - " + Cor.COR1;

                    if (!string.IsNullOrEmpty(Cor.COR2))
                    {
                        nome += @" - " + Cor.COR2;
                    }
                }

                if (Grade != null && Grade.ID_GRADE != Guid.Empty)
                {
                    nome += @" - " + Grade.DESCRICAO;
                }

                return nome;
            }
        }

        /// <summary>
        /// Each name runs SELECT_NOME_DESCRICAO against the matching table for the stored id and
        /// falls back to AppResources.ND when the lookup gives null, for example for Guid.Empty
        /// ids.
        /// </summary>
        public string NOME_GRUPO => Property.Get(() => (string)Database.GetPropertyValueFromId<PRODGRUPO>(SQLCommand.SELECT_NOME_DESCRICAO, ID_PRODGRUPO, true) ?? AppResources.ND);                                                                
        public string NOME_SUBGRUPO => Property.Get(() => (string)Database.GetPropertyValueFromId<PRODSUBGRUPO>(SQLCommand.SELECT_NOME_DESCRICAO, ID_PRODSUBGRP, true) ?? AppResources.ND);                                                    
        public string NOME_LINHA => Property.Get(() => (string)Database.GetPropertyValueFromId<PRODLINHA>(SQLCommand.SELECT_NOME_DESCRICAO, ID_PRODLINHA, true) ?? AppResources.ND);                                                              
        public string NOME_MARCA => Property.Get(() => (string)Database.GetPropertyValueFromId<MARCA>(SQLCommand.SELECT_NOME_DESCRICAO, ID_MARCA, true) ?? AppResources.ND);                                                                 
        
        public string OBS 
        { 
            get
            { 
                return _obs; 
            }
            private set
            { 
               _obs = value; 
            }
        }
        public Guid ID_PRODLINHA 
        { 
            get
            { 
                return _idProdLinha; 
            }
            private set
            { 
               _idProdLinha = value; 
            }
        }

        /// <summary>
        /// This default remains only when produtoDeCarga never runs, which happens when the product
        /// id is not found. Otherwise the row's UNIDADEMEDIDA replaces it.
        /// </summary>
        private string _unidadeMedida = AppResources.ND;

        public decimal EMBALAGEM 
        { 
            get
            { 
                return _embalagem; 
            }
            private set
            { 
               _embalagem = value; 
            }
        }
        public bool EMBFECHADA 
        { 
            get
            { 
                return _embFechada; 
            }
            private set
            { 
               _embFechada = value; 
            }
        }
        public decimal FRACIONAMENTO 
        { 
            get
            { 
                return _fracionamento; 
            }
            private set
            { 
               _fracionamento = value; 
            }
        }
        public decimal IPI 
        { 
            get
            { 
                return _ipi; 
            }
            private set
            { 
               _ipi = value; 
            }
        }
        public decimal PSUGESTAO 
        { 
            get
            { 
                return _psugestao; 
            }
            private set
            { 
               _psugestao = value; 
            }
        }

        /// <summary>
        /// Suggested price formatted with the shared FORMAT_DECIMAL pattern for display.
        /// </summary>
        public string PSUGESTAO2 => PSUGESTAO.ToString(SQLCommand.FORMAT_DECIMAL);

        public int ATRIB
        {
            get
            {
                return _atrib;
            }
            private set
            {
                _atrib = value;
            }
        }

        /// <summary>
        /// Unlike most catalogue fields, REFERENCIA has a public setter and raises no change
        /// notification.
        /// </summary>
        public string REFERENCIA
        {
            get => _referencia;
            set => _referencia = value;
        }

        /// <summary>
        /// Both stock flags are copied from ESTNMOSTRAR and ESTNCONFERIR; Estoque_NaoConferir has a
        /// public setter.
        /// </summary>
        public bool Estoque_NaoMostrar
        {
            get { return _estoque_NaoMostrar; }
            private set { _estoque_NaoMostrar = value; }
        }
        public bool Estoque_NaoConferir
        {
            get { return _estoque_NaoConferir; }
            set { _estoque_NaoConferir = value; }
        }

        public bool ExigeAutorizacao
        {
            get { return _exigeAutorizacao; }
            private set { _exigeAutorizacao = value; }
        }

        /// <summary>
        /// Each blocked flag is the row's integer column compared with zero, so any non-zero value
        /// blocks that operation.
        /// </summary>
        public bool BloqueadoVenda
        {
            get { return _bloqueadoVenda; }
            private set { _bloqueadoVenda = value; }
        }

        public bool BloqueadoTroca
        {
            get { return _bloqueadoTroca; }
            private set { _bloqueadoTroca = value; }
        }

        public bool BloqueadoBonificacao
        {
            get { return _bloqueadoBonificacao; }
            private set { _bloqueadoBonificacao = value; }
        }

        public bool BloqueadoComodato
        {
            get { return _bloqueadoComodato; }
            private set { _bloqueadoComodato = value; }
        }

        public bool BloqueadoBrinde
        {
            get { return _bloqueadoBrinde; }
            private set { _bloqueadoBrinde = value; }
        }

        /// <summary>
        /// Maps an operation id to its blocked flag. An id matching none of the five operations
        /// counts as not blocked.
        /// </summary>
        public bool OperacaoBloqueada(Guid operacao)
        {
            if (operacao == Operacao.Venda)
                return BloqueadoVenda;

            if (operacao == Operacao.Troca)
                return BloqueadoTroca;

            if (operacao == Operacao.Bonificacao)
                return BloqueadoBonificacao;

            if (operacao == Operacao.Comodato)
                return BloqueadoComodato;

            if (operacao == Operacao.Brinde)
                return BloqueadoBrinde;

            return false;
        }

        /// <summary>
        /// Flex-control flags, one per operation, copied directly from the row's boolean columns.
        /// </summary>
        public bool ControlaFlex
        {
            get { return _controlaFlex; }
            private set { _controlaFlex=value; }
        }

        public bool ControlaFlexBonificacao
        {
            get { return _controlaFlexBonificacao; }
            private set { _controlaFlexBonificacao=value; }
        }

        public bool ControlaFlexTroca
        {
            get { return _controlaFlexTroca; }
            private set { _controlaFlexTroca=value; }
        }

        public bool ControlaFlexComodato
        {
            get { return _controlaFlexComodato; }
            private set { _controlaFlexComodato=value; }
        }

        public bool ControlaFlexBrinde
        {
            get { return _controlaFlexBrinde; }
            private set { _controlaFlexBrinde=value; }
        }

        public bool LiberaKitFechado
        {
            get { return _liberaKitFechado; }
            private set { _liberaKitFechado = value; }
        }

        /// <summary>
        /// GradeFechada is the GRADEFECHADA column compared with zero; the occurrence bounds are
        /// copied unchanged.
        /// </summary>
        public bool GradeFechada
        {
            get { return _gradeFechada; }
            private set { _gradeFechada=value; }
        }
        public int GradeOcorrenciaInicial
        {
            get { return _gradeOcorrenciaInicial; }
            private set { _gradeOcorrenciaInicial=value; }
        }
        public int GradeOcorrenciaFinal
        {
            get { return _gradeOcorrenciaFinal; }
            private set { _gradeOcorrenciaFinal=value; }
        }

        /// <summary>
        /// The first read reads PRECOQNT.Count and, only when that is zero, PRECOPROMOQNT.Count,
        /// then caches the answer. Later reads return the cache, including a true set by
        /// LoadEstatisticas.
        /// </summary>
        public bool UsaPrecoQnt
        {
            get
            {
                _usaPrecoQnt = _usaPrecoQnt ?? (PRECOQNT.Count > 0 || PRECOPROMOQNT.Count>0);
                return _usaPrecoQnt.Value;
            }
        }

        /// <summary>
        /// Final unit price chosen by LoadEstatisticas, after discount factors and flex. It is zero
        /// before that call.
        /// </summary>
        public decimal PrecoTab
        {
            get { return _precoTab; }
            private set { _precoTab=value; }
        }

        /// <summary>
        /// Raw VALOR of the chosen price row, before discount factors and flex are applied.
        /// </summary>
        public decimal PrecoTabOriginal
        {
            get { return _precoTabOriginal; }
            private set { _precoTabOriginal = value; }
        }

        public decimal PrecoTabST
        {
            get { return _precoTabST; }
            private set { _precoTabST=value; }
        }

        public decimal PrecoFlex
        {
            get { return _precoFlex; }
            private set { _precoFlex=value; }
        }

        public decimal PrecoFator
        {
            get { return _precoFator; }
            private set { _precoFator=value; }
        }

        public decimal PrecoComis
        {
            get { return _precoComis; }
            private set { _precoComis=value; }
        }

        public decimal PrecoCusto
        {
            get { return _precoCusto; }
            private set { _precoCusto=value; }
        }

        public decimal PrecoReposicao
        {
            get { return _precoReposicao; }
            private set { _precoReposicao=value; }
        }

        public decimal PrecoDescAut
        {
            get { return _precoDescAut; }
            private set { _precoDescAut=value; }
        }

        /// <summary>
        /// Set in precoDeCarga. A zero QNTMAX, or no PRECO row at all, becomes 9999999.
        /// </summary>
        public decimal PrecoQntMax
        {
            get { return _precoQntMax; }
            private set { _precoQntMax=value; }
        }

        public decimal PrecoDescMax
        {
            get { return _precoDescMax; }
            private set { _precoDescMax=value; }
        }

        public decimal PrecoAcresMax
        {
            get { return _precoAcresMax; }
            private set { _precoAcresMax=value; }
        }

        /// <summary>
        /// PrecoCor and PrecoAtributo come from the first PRECO row; LoadEstatisticas tests bit
        /// value 2 of PrecoAtributo.
        /// </summary>
        public int PrecoCor
        {
            get { return _precoCor; }
            private set { _precoCor=value; }
        }

        public int PrecoAtributo
        {
            get { return _precoAtributo; }
            private set { _precoAtributo=value; }
        }
        
        public decimal DescontoCli
        {
            get => _descontoCli;
            private set => _descontoCli = value;
        }

        public decimal DescontoHoldingMarca
        {
            get { return _descontoHoldingMarca; }
            private set { _descontoHoldingMarca=value; }
        }

        public decimal DescontoHoldingProdGrupo
        {
            get { return _descontoHoldingProdgrupo; }
            private set { _descontoHoldingProdgrupo=value; }
        }
        
        /// <summary>
        /// Product of the three factors. For example, a client discount of 10 (0.9) and a marca
        /// discount of 5 (0.95) with no group discount give 0.9 × 0.95 × 1 = 0.855.
        /// </summary>
        public decimal DescontosPorCliente
        {
            get
            {
                return DescontoCli * DescontoHoldingMarca * DescontoHoldingProdGrupo;
            }
        }


        /// <summary>
        /// Lista de Precos do cliente
        /// </summary>
        public DeferredList<PRECO> PRECO
        { 
            get
            { 
                return _precoTabela; 
            }
            private set
            { 
               _precoTabela = value; 
            }
        }

        /// <summary>
        /// Lista de precosPromo do cliente
        /// </summary>
        public DeferredList<PROMO> PRECOPROMO
        {
            get
            {
                return _precoPromo;
            }
            private set
            {
                _precoPromo = value;
            }
        }


        /// <summary>
        /// Lista de precoQntTab do cliente
        /// </summary>
        public DeferredList<PRECOQNT> PRECOQNT
        { 
            get
            { 
                return _precoQnt; 
            }
            private set
            { 
               _precoQnt = value; 
            }
        }

        /// <summary>
        /// Quantity-tier promotions for the product, filled in precoDeCarga and consulted first
        /// after a kit price in LoadEstatisticas.
        /// </summary>
        public DeferredList<PROMOQNT> PRECOPROMOQNT
        {
            get { return _precoPromoQnt; }
            private set { _precoPromoQnt=value; }
        }

        /// <summary>
        /// Lista de Estoques da Holding/EstLoc mais o de Padrao do produto
        /// </summary>
        public DeferredList<ESTOQUELOC> LocaisDeEstoques
        {
            get
            {
                return _locaisDeEstoques;
            }
            set
            {
                _locaisDeEstoques = value;
            }
        }

        /// <summary>
        /// Copies LocaisDeEstoques on first read and keeps the copy, so a later assignment to
        /// LocaisDeEstoques is not reflected here or in EstoqueLoc.
        /// </summary>
        public List<ESTOQUELOC> Estoques => _estoques ?? (_estoques = new List<ESTOQUELOC>(LocaisDeEstoques));

        /// <summary>
        /// Estoque da Holding/EstLoc selecionado
        /// </summary>
        public ESTOQUELOC EstoqueLoc
        {
            get
            {
                // Lazy pick when no location is selected yet: first the one whose id equals
                // S.Instance.D().A(), else the first VISIVEL one, else the first. With an empty
                // list _estoqueLoc stays null, and the pick runs again on the next read.
                if (_estoqueLoc == null)
                {
                    if (Estoques.Count > 0)
                    {
                        _estoqueLoc = Estoques.FirstOrDefault(e => e.ESTOQUELOC_ID == S.Instance.D().A()) ??
                                      Estoques.FirstOrDefault(e => e.VISIVEL == true) ??
                                      Estoques?[0];
                    }

                    // If the picked location differs from the shared value, the getter writes it
                    // back through S.Instance.D().A(...) and recomputes the stock text. Reading
                    // EstoqueLoc, as the holding discount getters do, can therefore change shared
                    // state.
                    if (_estoqueLoc != null && _estoqueLoc.ESTOQUELOC_ID != S.Instance.D().A())
                    {
                        S.Instance.D().A(_estoqueLoc.ESTOQUELOC_ID);
                        ESTOQUE_FORMATADO = PRODUTO_ID != Guid.Empty ? string.Format(SQLCommand.FORMATTER_ESTOQUEAVK_UNIDADEMEDIDA, S.Instance.D().leEstoqueStr(PRODUTO_ID), UNIDADEMEDIDA) : AppResources.ND;
                    }
                }

                return _estoqueLoc;
            }
            set
            {
                // SetProperty returns true only when the value changed, so reselecting the same
                // location does nothing. Assigning null clears the field but leaves the shared
                // value, background colour and stock text as they were.
                if (SetProperty(ref _estoqueLoc, value))
                {
                    if (value != null)
                    {
                        S.Instance.D().A(value.ESTOQUELOC_ID);
                        // After storing the new location in shared state, the background colour is
                        // recomputed for that location. The stock text becomes ND when no product
                        // is loaded.
                        CarregarEstatisticas(PRODUTO_ID, default(Guid), value.ESTOQUELOC_ID);
                        ESTOQUE_FORMATADO = PRODUTO_ID != Guid.Empty ? string.Format(SQLCommand.FORMATTER_ESTOQUEAVK_UNIDADEMEDIDA, S.Instance.D().leEstoqueStr(PRODUTO_ID), UNIDADEMEDIDA) : AppResources.ND;
                    }
                }
            }
        }

        /// <summary>
        /// Packagings for the product ordered by QUANTIDADE ascending, as built in
        /// embalagensDeCarga.
        /// </summary>
        public DeferredList<PRODEMB> EMBALAGENS
        {
            get
            {
                return _produtoEmbalagens;
            }
            private set
            {
                _produtoEmbalagens = value;
            }
        }

        /// <summary>
        /// Summary of the first packaging with its total price. For example, QUANTIDADE 12 and
        /// PrecoTab 2.50 give 30.00. It is shown only when the 16th character of the SQLGERAL
        /// terminal parameter is '1', so that string must have at least 16 characters. Otherwise,
        /// or with no packaging, the text is AppResources.Nenhuma.
        /// </summary>
        public string PRODEMB
        {
            get
            {
                var emb = AppResources.Nenhuma;
                var permiteExibir = TerminalParams.Instance.getString(SQLCommand.SQLGERAL)[15] == '1';
                if (permiteExibir && EMBALAGENS.Count > 0)
                {
                    var embalagem = EMBALAGENS[0];
                    // PrecoTab is zero until LoadEstatisticas runs, so the total shown before that
                    // call is zero.
                    return string.Format(SQLCommand.FORMATTER_Produto_Embalagem, embalagem.QUANTIDADE, (PrecoTab * embalagem.QUANTIDADE), embalagem.DESCRICAO);
                }

                return emb;
            }
        }

        /// <summary>
        /// The packaging command appears only when there is more than one packaging to choose from.
        /// </summary>
        public bool COMMANDEMBALAGEMIsVisible => EMBALAGENS.Count > 1;

        public Command COMMANDEMBALAGEM
        {
            get
            {
                return _commandEmbalagem;
            }
            private set
            {
                _commandEmbalagem = value;
            }
        }

        /// <summary>
        /// The tap lock keeps repeated taps from pushing the page twice and is released only after
        /// the navigation task completes. The view model itself is passed to the packaging page.
        /// </summary>
        async void COMMANDEMBALAGEM_(object obj)
        {
            if (AcquireTapLock())
            {
                await PushAsync(commerce.Common.PageName.ProdutoEmbalagem, this, true);
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Uncached form of the lookup that Grade performs. It compares PRODUTO_ID as text because
        /// ProdutoGrade stores the id as a string.
        /// </summary>
        public string GradeProduto
        {
            get
            {
                // When no grade matches this product, or DESCRICAO is null, the ?? fallback gives
                // the not-available text.
                var grade = ProdutosGrades.FirstOrDefault(m => m.PRODUTO_ID == PRODUTO_ID.ToString());
                return grade?.DESCRICAO ?? AppResources.ND;
            }
        }

        public Command TrocaProdutoImagem
        {
            get
            {
                return _trocaProdutoImagem;
            }
            private set
            {
                _trocaProdutoImagem = value;
            }
        }

        /// <summary>
        /// Only a ProdutoFoto argument swaps the main image; any other argument just takes and
        /// releases the tap lock. ProdutoImagem's setter raises no notification, so both lists are
        /// notified here.
        /// </summary>
        private void __TrocaProdutoImagem_(object obj)
        {
            if (AcquireTapLock())
            {
                if (obj is ProdutoFoto foto)
                {
                    ProdutoImagem = foto.ProdutoImagem;
                    Notify(() => ProdutoImagem);
                    Notify(() => ProdutosImagens);
                    // Forces a collection of generations 0 and 1 right after the image swap.
                    GC.Collect(1);
                }
                ReleaseTapLock();
            }
        }
        /// <summary>
        /// Set only by CarregarEstatisticas, which starts from white and overwrites it per
        /// operation match.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                SetProperty(ref _backgroundColor, value);
            }
        }
        /// <summary>
        /// Text built from FORMATTER_ESTOQUEAVK_UNIDADEMEDIDA with the stock string for the product
        /// and its unit. It is refreshed whenever the stock location changes.
        /// </summary>
        public string ESTOQUE_FORMATADO
        {
            get => _estoqueFormatado;
            set => SetProperty(ref _estoqueFormatado, value);
        }

        /// <summary>
        /// Reads the PRODUTO row while holding the connection lock. For an id with no row, the
        /// constructor returns after creating only the three commands, so prices, lists and images
        /// stay unset.
        /// </summary>
        public Produto(Guid produtoId = default(Guid))
        {
            COMMANDEMBALAGEM = new Command(COMMANDEMBALAGEM_);
            TrocaProdutoImagem = new Command(__TrocaProdutoImagem_);
            EstatisticasCommand = new Command(EstatisticasCommand_);

            Log.DebugWriteLine(string.Format(SQLCommand.FORMATTER_Produto_Tarefa, PRODUTO_ID.ToLong()), SQLCommand.FORMATTER_Produto);

            PRODUTO level;
            var w = Database.GetConnection(false);
            using (w.Lock(SQLCommand.SELECT_BY_PRODUTO_ID))
            {
                level = w.Find<PRODUTO>(produtoId);
            }

            if (level == null)
                return;

            // produtoDeCarga must run first: it fills PRODUTO_ID, CODIGOALT, colour ids, group ids
            // and UNIDADEMEDIDA, which the later loaders read. The row is passed again to the
            // grade and stock loaders for its ids and ID_MARCA.
            produtoDeCarga(level);
            precoDeCarga();
            embalagensDeCarga();
            produtoImagemDeCarga();
            gradesCoresDeCarga(level);
            estoqueProdutoDeCarga(level);
           
            // Colours the background for the location held in S.Instance.D().A() at this moment;
            // EstoqueLoc is not consulted.
            CarregarEstatisticas(this.PRODUTO_ID, default(Guid), S.Instance.D().A());
            
            Log.DebugWriteLine(string.Format(SQLCommand.FORMATTER_Produto_Concluido, PRODUTO_ID.ToLong()), SQLCommand.FORMATTER_Produto);
        }

        /// <summary>
        /// Copies the row's columns into the properties. Integer flag columns become booleans
        /// through != 0, so any non-zero value counts as set.
        /// </summary>
        private void produtoDeCarga(PRODUTO level)
        {
            PRODUTO_ID = level.PRODUTO_ID;
            ID_REPRES = level.ID_REPRES;
            ID_PRODGRPESP = level.ID_PRODGRPESP;
            ID_PRODSUBGRP = level.ID_SUBG;
            ID_PRODGRUPO = level.ID_GRUPO;
            ID_MARCA = level.ID_MARCA;
            ID_PRODGRADE = level.ID_PRODGRADE;
            UNIDADEMEDIDA = level.UNIDADEMEDIDA;
            EMBALAGEM = level.EMBALAGEM;
            EMBFECHADA = level.EMBFECHADA;

            // A closed package of size zero is treated as size 1; for example, EMBFECHADA true
            // with EMBALAGEM 0 gives EMBALAGEM 1.
            if(EMBFECHADA && EMBALAGEM == Decimal.Zero)
                EMBALAGEM = Decimal.One;

            ATRIB = level.ATRIB;
            FRACIONAMENTO = level.FRACIONAMENTO;
            IPI = level.IPI;

            NOME = level.NOME;
            OBS = level.OBS;
            ID_PRODLINHA = level.ID_PRODLINHA;

            AVISOINCLUSAO = level.AVISOINCLUSAO;
            CODIGOALT = level.CODIGOALT;
            CODIGO = level.CODIGO;
            CODB = level.CODB;

            ID_PRODCOR1 = level.ID_PRODCOR1;
            ID_PRODCOR2 = level.ID_PRODCOR2;
            REFERENCIA = level.REFERENCIA;

            ID_PRODORIGEM = level.ID_PRODORIGEM;
            PSUGESTAO = level.PSUGESTAO;
            ID_PRODGENERO = level.ID_PRODGENERO;
            ID_PRODCOLECAO = level.ID_PRODCOLECAO;

            PrecoCusto = level.PCUSTO;
            PrecoReposicao = level.PREPOSICAO;

            Estoque_NaoMostrar = level.ESTNMOSTRAR;
            Estoque_NaoConferir = level.ESTNCONFERIR;

            ExigeAutorizacao = level.EXIGEAUT != 0;
            BloqueadoVenda = level.BLOCVENDA != 0;
            BloqueadoTroca = level.BLOCTROCA != 0;
            BloqueadoBonificacao = level.BLOCBONIF != 0;
            BloqueadoComodato = level.BLOQCOMODATO != 0;
            BloqueadoBrinde = level.BLOQBRINDE != 0;

            ControlaFlex = level.CONTROLAFLEX;
            ControlaFlexBonificacao = level.CONTROLAFLEXBONIF;
            ControlaFlexBrinde = level.CONTROLAFLEXBRINDE;
            ControlaFlexComodato = level.CONTROLAFLEXCOMODATO;
            ControlaFlexTroca = level.CONTROLAFLEXTROCA;

            LiberaKitFechado = level.LIBERAKITFECHADO;
            // The kit flag is inherited. When the product does not set it, the group is queried,
            // and if it is still false, the subgroup. A null result counts as false, and |= means
            // a true already found is never reset.
            if (!LiberaKitFechado && ID_PRODGRUPO != Guid.Empty)
            {
                object liberaKitFechado = Database.GetPropertyValueFromId<PRODGRUPO>(SQLCommand.SELECT_PRODGRUPO_LIBERAKITFECHADO, ID_PRODGRUPO, true) ?? false;
                LiberaKitFechado |= (bool)liberaKitFechado;
            }
            if (!LiberaKitFechado && ID_PRODSUBGRP != Guid.Empty)
            {
                object liberaKitFechado = Database.GetPropertyValueFromId<PRODSUBGRUPO>(SQLCommand.SELECT_PRODGRUPO_LIBERAKITFECHADO, ID_PRODSUBGRP, true) ?? false;
                LiberaKitFechado |= (bool)liberaKitFechado;
            }

            GradeFechada = level.GRADEFECHADA != 0;
            GradeOcorrenciaInicial = level.OCINICIAL;
            GradeOcorrenciaFinal = level.OCFINAL;
        }

        /// <summary>
        /// With a price table in S.Instance.IDTabPreco, the four lists query that table for this
        /// product. Without one, PRECO and PRECOQNT take a single row of any table, and promotions
        /// use the variant queries without a table id. Every promotion query passes DateTime.Today
        /// twice along with the ids.
        /// </summary>
        private void precoDeCarga()
        {
            if (S.Instance.IDTabPreco != Guid.Empty)
            {
                // Each list opens its own connection and holds the lock named by
                // SQL_SELECT_PRECOTABELA while its query runs.
                PRECO = new DeferredList<PRECO>(() =>
                {
                    var dbsqlite = Database.GetConnection(false);
                    using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                    {
                        return dbsqlite.Table<PRECO>().Where(i => i.ID_TAB == S.Instance.IDTabPreco && i.ID_PROD == PRODUTO_ID).ToList();
                    }
                });

                PRECOQNT = new DeferredList<PRECOQNT>(() =>
                {
                    var dbsqlite = Database.GetConnection(false);
                    using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                    {
                        // Tiers are ordered by QNTMIN ascending; LoadEstatisticas sorts by QNTMIN
                        // descending when choosing a tier.
                        return dbsqlite.Table<PRECOQNT>().Where(i => i.ID_TAB == S.Instance.IDTabPreco && i.ID_PROD == PRODUTO_ID).OrderBy(i => i.QNTMIN).ToList();
                    }
                });

                PRECOPROMO = new DeferredList<PROMO>(() =>
                {
                    var dbsqlite = Database.GetConnection(false);
                    using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                    {
                        return dbsqlite.Query<PROMO>(SQLCommand.SQL_SELECT_PRECOTABELAPROMO, DateTime.Today, DateTime.Today, S.Instance.IDTabPreco, PRODUTO_ID);
                    }
                });

                PRECOPROMOQNT = new DeferredList<PROMOQNT>(() =>
                {
                    var dbsqlite = Database.GetConnection(false);
                    using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                    {
                        return dbsqlite.Query<PROMOQNT>(SQLCommand.SQL_SELECT_PRECOTABELAPROMOQNT, DateTime.Today, DateTime.Today, S.Instance.IDTabPreco, PRODUTO_ID);
                    }
                });

                // Reading PRECO.Count needs the client table's rows. When there are none and the
                // TABPRECO_CLIENTE_DEFAULT terminal parameter is non-zero, all four lists are
                // replaced by the same queries against that default table, whose id is converted
                // from the stored long. Only PRECO decides this, so the client table's promotions
                // are dropped as well.
                if (PRECO.Count == 0 && TerminalParams.Instance.getLong(SQLCommand.TABPRECO_CLIENTE_DEFAULT) != 0L)
                {
                    var tabPrecoClienteDefault = TerminalParams.Instance.getLong(SQLCommand.TABPRECO_CLIENTE_DEFAULT).ToGuid();

                    PRECO = new DeferredList<PRECO>(() =>
                    {
                        var dbsqlite = Database.GetConnection(false);
                        using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                        {
                            return dbsqlite.Table<PRECO>().Where(i => i.ID_TAB == tabPrecoClienteDefault && i.ID_PROD == PRODUTO_ID).ToList();
                        }
                    });

                    PRECOQNT = new DeferredList<PRECOQNT>(() =>
                    {
                        var dbsqlite = Database.GetConnection(false);
                        using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                        {
                            return dbsqlite.Table<PRECOQNT>().Where(i => i.ID_TAB == tabPrecoClienteDefault && i.ID_PROD == PRODUTO_ID).OrderBy(i => i.QNTMIN).ToList();
                        }
                    });

                    PRECOPROMO = new DeferredList<PROMO>(() =>
                    {
                        var dbsqlite = Database.GetConnection(false);
                        using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                        {
                            return dbsqlite.Query<PROMO>(SQLCommand.SQL_SELECT_PRECOTABELAPROMO, DateTime.Today, DateTime.Today, tabPrecoClienteDefault, PRODUTO_ID);
                        }
                    });

                    PRECOPROMOQNT = new DeferredList<PROMOQNT>(() =>
                    {
                        var dbsqlite = Database.GetConnection(false);
                        using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                        {
                            return dbsqlite.Query<PROMOQNT>(SQLCommand.SQL_SELECT_PRECOTABELAPROMOQNT, DateTime.Today, DateTime.Today, tabPrecoClienteDefault, PRODUTO_ID);
                        }
                    });
                }
            }
            else
            {
                PRECO = new DeferredList<PRECO>(() =>
                {
                    var dbsqlite = Database.GetConnection(false);
                    using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                    {
                        return dbsqlite.Table<PRECO>().Where(i => i.ID_PROD == PRODUTO_ID).OrderBy(i => i.PRECO_ID).Take(1).ToList();
                    }
                });

                PRECOQNT = new DeferredList<PRECOQNT>(() =>
                {
                    var dbsqlite = Database.GetConnection(false);
                    using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                    {
                        // Orders by PRECOQNT_ID, then QNTMIN, and keeps one row, so without a
                        // table only a single quantity tier is available.
                        return dbsqlite.Table<PRECOQNT>().Where(i => i.ID_PROD == PRODUTO_ID).OrderBy(i => i.PRECOQNT_ID).ThenBy(i => i.QNTMIN).Take(1).ToList();
                    }
                });

                PRECOPROMO = new DeferredList<PROMO>(() =>
                {
                    var dbsqlite = Database.GetConnection(false);
                    using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                    {
                        return dbsqlite.Query<PROMO>(SQLCommand.SQL_SELECT_PRECOTABELAPROM0, DateTime.Today, DateTime.Today, PRODUTO_ID);
                    }
                });

                PRECOPROMOQNT = new DeferredList<PROMOQNT>(() =>
                {
                    var dbsqlite = Database.GetConnection(false);
                    using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRECOTABELA))
                    {
                        return dbsqlite.Query<PROMOQNT>(SQLCommand.SQL_SELECT_PRECOTABELAPROMOQNT0, DateTime.Today, DateTime.Today, PRODUTO_ID);
                    }
                });
            }

            // Per-product settings come from the first PRECO row. After the fallback above, that
            // row belongs to the default table.
            if (PRECO.Count > 0)
            {
                PrecoFlex = PRECO[0].FLEX;
                PrecoFator = PRECO[0].FATORDESC;
                PrecoComis = PRECO[0].COMIS;
                PrecoDescAut = PRECO[0].DESCAUT;
                // For example, QNTMAX 0 becomes 9999999, while QNTMAX 50 stays 50.
                PrecoQntMax = PRECO[0].QNTMAX == 0 ? 9999999 : PRECO[0].QNTMAX;
                PrecoCor = PRECO[0].COR;
                PrecoAtributo = PRECO[0].ATRIB;
            }
            else
            {
                PrecoQntMax = 9999999;
            }
        }

        private void embalagensDeCarga()
        {
            // Sorting by QUANTIDADE makes index 0 the smallest packaging, which PRODEMB shows.
            EMBALAGENS = new DeferredList<PRODEMB>(() =>
            {
                var dbsqlite = Database.GetConnection(false);
                using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRODUTOEMBALAGEM))
                {
                    return dbsqlite.Table<PRODEMB>().Where(i => i.ID_PRODUTO == PRODUTO_ID).OrderBy(i => i.QUANTIDADE).ToList();
                }
            });
        }

        /// <summary>
        /// Lists the product's photo file names in ORDEM order. The main image is the first photo
        /// when that file exists under the PRODUTO_IMAGEPATH folder from AppConfig; otherwise the
        /// no-image file stays.
        /// </summary>
        private void produtoImagemDeCarga()
        {
            var dbsqlite = Database.GetConnection(false);
            using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRODUTOIMAGEM_WHERE))
            {
                ProdutosImagens = dbsqlite
                    .Table<PRODUTO_FOTO>()
                    .Where(i => i.ID_PRODUTO == PRODUTO_ID)
                    .OrderBy(i => i.ORDEM)
                    .Select(m => new ProdutoFoto { ProdutoImagemFileName = m.ARQUIVO })
                    .ToList();
            }

            Notify(() => FOTOS); 

            // The no-image source is set before the checks, so every failure path below keeps it.
            ProdutoImagem = ImageSource.FromFile(SQLCommand.FILE_NOIMAGE);
            if (ProdutosImagens.Count > 0)
            {
                // Errors from building the path or checking the file, such as a null ARQUIVO
                // rejected by Path.Combine, are logged and leave the no-image source in place.
                try
                {
                    var fileName = ProdutosImagens[0].ProdutoImagemFileName;
                    var imagePath = System.IO.Path.Combine(AppConfig.Instance[SQLCommand.PRODUTO_IMAGEPATH], fileName);

                    if (System.IO.File.Exists(imagePath))
                        ProdutoImagem = ImageSource.FromFile(imagePath);
                }
                catch (Exception ex)
                {
                    Log.AppendError(ex.Message, SQLCommand.SQL_SELECT_PRODUTOIMAGEM_WHERE, nameof(Produto), 608);
                }
            }

            Notify(() => ProdutosImagens);
        }

        /// <summary>
        /// Builds the variant query from thirty fragments plus a filter. The filter selects every
        /// product sharing this CODIGOALT when it has one, and otherwise filters by this product's
        /// id. The rows then feed both the colour list and the grade list.
        /// </summary>
        private void gradesCoresDeCarga(PRODUTO level)
        {
            var sQueryProdutosGrades = SQLCommand.SQL_PRODUTOSGRADES_01;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_02;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_03;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_04;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_05;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_06;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_07;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_08;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_09;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_10;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_11;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_12;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_13;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_14;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_15;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_16;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_17;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_18;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_19;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_20;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_21;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_22;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_23;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_24;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_25;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_26;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_27;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_28;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_29;
            sQueryProdutosGrades += SQLCommand.SQL_PRODUTOSGRADES_30;
            // Single quotes in CODIGOALT are doubled so the value stays inside its quoted SQL
            // literal.
            sQueryProdutosGrades += !string.IsNullOrEmpty(CODIGOALT)
                ? string.Format(SQLCommand.FORMATTER_Produtos_WhereCodigoAlt, CODIGOALT.Replace("'", "''"))
                : string.Format(SQLCommand.FORMATTER_Produtos_WhereProdutoId, level.PRODUTO_ID);

            // When S.Instance.Aberto is set, entries of S.Instance.E().dg whose Item1 equals this
            // product's ID_MARCA supply Item2 ids. These are joined with SPLIT_IN_SEPARATOR and
            // excluded through FORMATTER_Produtos_And_NotInMarcas.
            if (S.Instance.Aberto && S.Instance.E().dg.Any(m => m.Item1 == level.ID_MARCA))
            {
                var idMarcaProibidas = string.Join(SQLCommand.SPLIT_IN_SEPARATOR, S.Instance.E().dg.Where(m => m.Item1 == level.ID_MARCA).Select(x => x.Item2));
                sQueryProdutosGrades += string.Format(SQLCommand.FORMATTER_Produtos_And_NotInMarcas, idMarcaProibidas);
            }

            var idProdGruposBloqueados = new List<Guid>();
            var idProdSubgruposBloqueados = new List<Guid>();

            // Column positions used below: Item1 product id, Item2 image file, Item3/Item4 colour
            // names, Item5 must be positive for colours, Item6/Item7 colour ids, Item9/Item10
            // positions in Item15's '§' list, Item11–Item13 grade item text, item id and grade id,
            // Item14 '§' numbers, Item16 matched to FiltroComEstoque, Item17 group, Item18
            // subgroup.
            List<Tuple<Guid, string, string, string, int, Guid, Guid, Guid, int, int, string, Guid, Guid, string, string, Guid, Guid, Guid>> produtosGrades;

            var dbsqlite = Database.GetConnection(false);
            using (dbsqlite.Lock(SQLCommand.SQL_SELECT_PRODUTOSCORES))
            {
                produtosGrades = dbsqlite
                    .Query<Tuple<Guid, string, string, string, int, Guid, Guid, Guid, int, int, string, Guid, Guid, string, string, Guid, Guid, Guid>>(sQueryProdutosGrades)
                    .ToList();

                // Blocked groups come from the current client's city (compared upper-cased),
                // concept and activity; blocked subgroups come from concept and activity. With no
                // client, nothing is blocked.
                var cli = S.Instance.Cliente;
                if (cli != null)
                {
                    idProdGruposBloqueados.AddRange(dbsqlite.Table<PRDGRPBCID>().Where(m => m.CIDADE.ToUpper() == cli.CIDADE.ToUpper()).ToList().Select(m => m.ID_PRODGRUPO));
                    idProdGruposBloqueados.AddRange(dbsqlite.Table<PRDGRPCCONC>().Where(m => m.ID_CLICONCEITO == cli.ID_CLICONCEITO).ToList().Select(m => m.ID_PRODGRUPO));
                    idProdGruposBloqueados.AddRange(dbsqlite.Table<PRDGRPRATIV>().Where(m => m.ID_RAMOATIVIDADE == cli.ID_RAMOATIVIDADE).ToList().Select(m => m.ID_PRODGRUPO));
                    idProdSubgruposBloqueados.AddRange(dbsqlite.Table<PRDSUBGCCONC>().Where(m => m.ID_CLICONCEITO == cli.ID_CLICONCEITO).ToList().Select(m => m.ID_PRODSUBGRUPO));
                    idProdSubgruposBloqueados.AddRange(dbsqlite.Table<PRDSUBGRATIV>().Where(m => m.ID_RAMOATIVIDADE == cli.ID_RAMOATIVIDADE).ToList().Select(m => m.ID_PRODSUBGRUPO));
                }
            }

            var prods = new List<Tuple<Guid, string, string, string, int, Guid, Guid, Guid, int, int, string, Guid, Guid, string, string, Guid, Guid, Guid>>();
            // With S.Instance.Aberto and a FiltroComEstoque set, rows must also have Item16 equal
            // to it. In both branches, rows in a blocked group or subgroup are dropped.
            if (S.Instance.Aberto && S.Instance.FiltroComEstoque != default(Guid))
            {
                prods.AddRange(produtosGrades.Where(m => m.Item16 == S.Instance.FiltroComEstoque && !idProdGruposBloqueados.Contains(m.Item17) && !idProdSubgruposBloqueados.Contains(m.Item18)));
            }
            else
            {
                prods.AddRange(produtosGrades.Where(m => !idProdGruposBloqueados.Contains(m.Item17) && !idProdSubgruposBloqueados.Contains(m.Item18)));
            }

            // Colours are built from every kept row. Grades are built only from rows with this
            // product's two colour ids.
            coresDeCarga(prods);
            gradesDeCarga(prods);
        }

        /// <summary>
        /// Adds one grade entry per product whose colour ids equal this product's. A product
        /// already present is skipped when Item9 is non-zero.
        /// </summary>
        private void gradesDeCarga(List<Tuple<Guid, string, string, string, int, Guid, Guid, Guid, int, int, string, Guid, Guid, string, string, Guid, Guid, Guid>> produtosGrades)
        {
            ProdutosGrades = new List<ProdutoGrade>();

            foreach (var prod in produtosGrades.Where(m => m.Item6 == ID_PRODCOR1 && m.Item7 == ID_PRODCOR2))
            {
                if (prod.Item9 != 0)
                {
                    if (!ProdutosGrades.Any(m => m.PRODUTO_ID.Equals(prod.Item1.ToString())))
                    {
                        var desc = SQLCommand.EMPTY;
                        var gradesDescricao = prod.Item15?.Split('§');

                        // Item9 and Item10 are 1-based positions in the '§'-split Item15. For
                        // example, "P§M§G§GG" with Item9 2 and Item10 4 gives "M", the dash
                        // separator, then "GG". The separator is skipped when the first part is
                        // empty, and nothing is added when the list has fewer than Item10 entries.
                        if (gradesDescricao?.Length >= prod.Item10)
                        {
                            desc += gradesDescricao[prod.Item9 - 1];
                            desc += !string.IsNullOrEmpty(desc) ? SQLCommand.SPACE_EM_DASH_SPACE : SQLCommand.EMPTY;
                            desc += gradesDescricao[prod.Item10 - 1];
                        }

                        desc += SQLCommand.SPACE;

                        var codigo = prod.Item14?.Split('§');
                        if (codigo != null)
                        {
                            desc = codigo.Select(m => Convert.ToDouble(m, CultureInfo.InvariantCulture)).Where(m => m > 0).Aggregate(desc, (current, m) => current + string.Format(SQLCommand.FORMATTER_Produto_ProdutoGrade3, m));
                        }

                        ProdutosGrades.Add(new ProdutoGrade
                        {
                            DESCRICAO_GRADEITEM = prod.Item11,
                            ID_GRADEITEM = prod.Item12,
                            ID_GRADE = prod.Item13,
                            PRODUTO_ID = prod.Item1.ToString(),
                            DESCRICAO = desc,
                        });
                    }
                }
                else
                {
                    // An Item9 of zero gives an ND entry with an empty grade item. Such entries
                    // are added without the duplicate check.
                    ProdutosGrades.Add(new ProdutoGrade
                    {
                        DESCRICAO_GRADEITEM = string.Empty,
                        ID_GRADEITEM = Guid.Empty,
                        ID_GRADE = prod.Item13,
                        PRODUTO_ID = prod.Item1.ToString(),
                        DESCRICAO = AppResources.ND,
                    });
                }

                // With an empty CODIGOALT, the loop stops after the first row that matches the
                // colour filter.
                if (String.IsNullOrEmpty(this.CODIGOALT))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps one entry per COR1/COR2 pair among rows with a positive Item5, with nulls counted
        /// as empty text. The first row seen for a pair supplies the product id and image, so Cor
        /// is null for a product whose pair was taken by an earlier row.
        /// </summary>
        private void coresDeCarga(List<Tuple<Guid, string, string, string, int, Guid, Guid, Guid, int, int, string, Guid, Guid, string, string, Guid, Guid, Guid>> produtosGrades)
        {
            ProdutosCores = new List<ProdutoCor>();

            foreach (var v in produtosGrades.Where(m => m.Item5 > 0))
            {
                if (!ProdutosCores.Any(m => m.COR1.Equals(v.Item3 ?? SQLCommand.EMPTY) && m.COR2.Equals(v.Item4 ?? SQLCommand.EMPTY)))
                {
                    ProdutosCores.Add(new ProdutoCor
                    {
                        PRODUTO_ID = v.Item1,
                        ProdutoImagemFileName = v.Item2,
                        COR1 = v.Item3 ?? SQLCommand.EMPTY,
                        COR2 = v.Item4 ?? SQLCommand.EMPTY,
                    });
                }
            }
            Notify(() => ProdutosCores);
        }

        /// <summary>
        /// Prepares the stock-location query text now and wraps the database work in the
        /// LocaisDeEstoques factory. ESTOQUE_FORMATADO is filled immediately for the location held
        /// in S.Instance.D().A().
        /// </summary>
        private void estoqueProdutoDeCarga(PRODUTO level)
        {
            var sQueryEdicaoPedido = null as string;
            var sQuery2 = SQLCommand.SQL_SELECT_ESTOQUELOC_WITH_VISIVEL + string.Format(SQLCommand.FORMATTER_EstoqueLoc_Produto, PRODUTO_ID) + SQLCommand.SQL_SELECT_ESTOQUELOC_WITH_VISIVEL_WHERE_2;
            // Under S.Instance.Aberto, locations are narrowed to FiltroComEstoque when it is set,
            // and marca ids listed for this product's ID_MARCA are excluded. A second query is
            // also prepared using S.Instance.IDPedido, PRODUTO_ID and the current
            // S.Instance.D().A(), whose value is fixed into the text here.
            if (S.Instance.Aberto)
            {
                if (S.Instance.FiltroComEstoque != default(Guid))
                {
                    sQuery2 += string.Format(SQLCommand.FORMATTER_AND_IDESTOQUELOC, S.Instance.FiltroComEstoque);
                }

                if (S.Instance.E().dg.Count > 0)
                {
                    var idMarcaProibidas = S.Instance.E().dg.Where(m => m.Item1 == level.ID_MARCA)
                                                            .Select(x => x.Item2)
                                                            .ToArray();

                    if (idMarcaProibidas.Any())
                    {
                        sQuery2 += string.Format(SQLCommand.FORMAT_EstoqueLoc_NotInMarcas, string.Join(SQLCommand.SPLIT_IN_SEPARATOR, idMarcaProibidas));
                    }
                }

                sQueryEdicaoPedido = SQLCommand.SQL_QUERY_PQEMWHERE + string.Format(SQLCommand.FORMATTER_AND_ID_PEDIDO, S.Instance.IDPedido, PRODUTO_ID) + string.Format(SQLCommand.FORMATTER_AND_ID_SESSAO, S.Instance.D().A());
            }

            LocaisDeEstoques = new DeferredList<ESTOQUELOC>(() =>
            {
                var dbsqlite = Database.GetConnection(false);
                using (dbsqlite.Lock(SQLCommand.SQL_SELECT_ESTOQUE))
                {
                    decimal quantidadeEmPedidoEditado = default(decimal);
                    // Outside S.Instance.Aberto, the quantity passed as the parameter of sQuery2
                    // stays 0.
                    if (sQueryEdicaoPedido != null)
                    {
                        // The scalar from sQueryEdicaoPedido becomes the single parameter of
                        // sQuery2.
                        quantidadeEmPedidoEditado = dbsqlite.ExecuteScalar<decimal>(sQueryEdicaoPedido);
                    }

                    var queryRetorno = SQLCommand.SQL_SELECT_FROM_ESTOQUELOC;
                    IEnumerable<Guid> ee = null;

                    var estoqueLocDoPrdouto = dbsqlite.Query<commerce.Infrastructure.Tuple<Guid, bool>>(sQuery2, quantidadeEmPedidoEditado)?.Select(m => new { EstoquelocId = m.Item1, Visivel = m.Item2 });
                    // Visible locations win: if any returned row is VISIVEL, only those ids are
                    // used; otherwise every returned id is used.
                    var estoqueLocMarcasNaoProibidasDoProduto = estoqueLocDoPrdouto.Any(m => m.Visivel) ?
                                                                estoqueLocDoPrdouto.Where(m => m.Visivel).Select(m => m.EstoquelocId) :
                                                                estoqueLocDoPrdouto.Select(m => m.EstoquelocId);

                    // With ids, the final query is limited to them through an IN list joined with
                    // SPLIT_IN_SEPARATOR. With none, no limit clause is added before the closing
                    // fragment.
                    if (estoqueLocMarcasNaoProibidasDoProduto != null && estoqueLocMarcasNaoProibidasDoProduto.Any())
                    {
                        ee = estoqueLocMarcasNaoProibidasDoProduto;
                        queryRetorno += string.Format(SQLCommand.FORMAT_EstoqueLoc_And_In_LocaisDeEstoques, string.Join(SQLCommand.SPLIT_IN_SEPARATOR, ee));
                    }
                    else
                    {
                        queryRetorno += SQLCommand.EMPTY;
                    }

                    queryRetorno += SQLCommand.SQL_SELECT_FROM_ESTOQUELOC_WHERE_END;
                    return dbsqlite.Query<ESTOQUELOC>(queryRetorno);
                }
            });

            // Uses the two-argument leEstoqueStr with the location currently in
            // S.Instance.D().A().
            ESTOQUE_FORMATADO = string.Format(SQLCommand.FORMATTER_ESTOQUEAVK_UNIDADEMEDIDA, S.Instance.D().leEstoqueStr(PRODUTO_ID, S.Instance.D().A()), UNIDADEMEDIDA);
        }

        /// <summary>
        /// Sets the three discount factors, then chooses the price by precedence: kit promotion
        /// item, promotion by quantity, first promotion, table by quantity, then first table price.
        /// The first source yielding a row wins, and later sources are skipped through
        /// precoDefinido.
        /// </summary>
        internal void LoadEstatisticas(decimal quantidade, Guid idKitPromo)
        {
            const int PERCENT_FULL = 100;
            const int PERCENT_BASE = 1;

            // DESCONTO / 100 is null when no row exists, so the subtraction is null and ?? gives
            // 1. For example, DESCONTO 10 gives 1 - 0.10 = 0.90. The holding getters read
            // EstoqueLoc, and ClienteDesc needs S.Instance.Cliente to be set.
            DescontoHoldingMarca = (PERCENT_BASE - (HoldingDescMarca?.DESCONTO / PERCENT_FULL)) ?? Decimal.One;
            DescontoHoldingProdGrupo = (PERCENT_BASE - (HoldingDescProdgrupo?.DESCONTO / PERCENT_FULL)) ?? Decimal.One;
            DescontoCli = (PERCENT_BASE - (ClienteDesc?.DESCONTO / PERCENT_FULL)) ?? Decimal.One;

            // precos hierarquia
            bool precoDefinido = false;

            // Prices reset to zero first, so with no source at all they end at zero.
            PrecoTab = 0;
            PrecoTabOriginal = 0;
            PrecoTabST = 0;

            if (idKitPromo != Guid.Empty)
            { 
                var dbsqlite = Database.GetConnection(false);
                using (dbsqlite.Lock(SQLCommand.SQL_SELECT_KITPROMOPRODUTO))
                {
                    // Only a benefit item of this kit for this product, with a VALOR of at least
                    // 0.01, counts.
                    var kitPromoProduto = dbsqlite.Table<KITPROMITM>().Where(i => i.ID_PRODUTO == PRODUTO_ID && i.ID_KITPROM == idKitPromo && i.BENEFICIO && i.VALOR >= 0.01m).FirstOrDefault();

                    if (kitPromoProduto != null)
                    {
                        precoDefinido = true;
                        // The kit price receives the discount factors but no flex, because
                        // DescontoComEFlex's flex defaults to 0. PrecoTabST also uses VALOR here.
                        PrecoTab = DescontoComEFlex(kitPromoProduto.VALOR);
                        PrecoTabOriginal = kitPromoProduto.VALOR;
                        PrecoTabST = DescontoComEFlex(kitPromoProduto.VALOR);
                        PrecoAcresMax = kitPromoProduto.ACRESMAX;
                        PrecoDescMax = kitPromoProduto.DESCMAX;
                    }
                }
            }

            if (!precoDefinido && PRECOPROMOQNT.Count > 0)
            {
                // Picks the highest tier whose QNTMIN is at or below the quantity. For example,
                // tiers 1, 10 and 50 with quantity 12 give the 10 tier. Quantity 0 with a lowest
                // tier of 1 finds none and falls through.
                var precoPromo = PRECOPROMOQNT.Where(x => x.QNTMIN <= quantidade).OrderByDescending(x => x.QNTMIN).FirstOrDefault();
                if (precoPromo != null)
                {
                    precoDefinido = true;
                    _usaPrecoQnt = true;
                    PrecoTab = DescontoComEFlex(precoPromo.VALOR, PrecoFlex);
                    PrecoTabOriginal = precoPromo.VALOR;
                    PrecoTabST = DescontoComEFlex(precoPromo.SUBST, PrecoFlex);
                    PrecoAcresMax = precoPromo.ACRESMAX;
                    PrecoDescMax = precoPromo.DESCMAX;
                }
            }

            // The plain promotion and the plain table price ignore quantity and use the first row
            // of their list.
            if (!precoDefinido && PRECOPROMO.Count > 0)
            {
                precoDefinido = true;
                var precoPromo = PRECOPROMO[0];
                PrecoTab = DescontoComEFlex(precoPromo.VALOR, PrecoFlex);
                PrecoTabOriginal = precoPromo.VALOR;
                PrecoTabST = DescontoComEFlex(precoPromo.SUBST, PrecoFlex);
                PrecoDescMax = precoPromo.DESCMAX;
                PrecoAcresMax = precoPromo.ACRESMAX;
            }

            if (!precoDefinido && PRECOQNT.Count > 0)
            {
                var preco = PRECOQNT.Where(x => x.QNTMIN <= quantidade).OrderByDescending(x => x.QNTMIN).FirstOrDefault();
                if (preco != null)
                {
                    precoDefinido = true;
                    _usaPrecoQnt = true;
                    PrecoTab = DescontoComEFlex(preco.VALOR, PrecoFlex);
                    PrecoTabOriginal = preco.VALOR;
                    PrecoTabST = DescontoComEFlex(preco.SUBST, PrecoFlex);
                    PrecoAcresMax = preco.ACRESMAX;
                    PrecoDescMax = preco.DESCMAX;
                }
            }

            if (!precoDefinido && PRECO.Count > 0)
            {
                var preco = PRECO[0];
                PrecoTab = DescontoComEFlex(preco.VALOR, PrecoFlex);
                PrecoTabOriginal = preco.VALOR;
                PrecoTabST = DescontoComEFlex(preco.SUBST, PrecoFlex);
                PrecoAcresMax = preco.ACRESMAX;
                PrecoDescMax = preco.DESCMAX;
            }

            // Bit value 2 of PrecoAtributo, taken from the first PRECO row, zeroes both the
            // discount and the increase limits of whichever source was chosen.
            if ((this.PrecoAtributo & 2) == 2)
            {
                PrecoDescMax = 0;
                PrecoAcresMax = 0;
            }

            // All three prices pass through TruncateDigits(2) as the last step, after discounts
            // and flex have been applied.
            PrecoTab = PrecoTab.TruncateDigits(2);
            PrecoTabOriginal = PrecoTabOriginal.TruncateDigits(2);
            PrecoTabST = PrecoTabST.TruncateDigits(2);
        }

        /// <summary>
        /// Multiplies by the three factors, then adds flex. For example, 20.00 × 0.9 × 0.95 × 1 +
        /// 0.50 = 17.60.
        /// </summary>
        private decimal DescontoComEFlex(decimal valor, decimal flex = 0)
        {
            // Aplicar os descontos recebidos diretamente ao preco.
            return valor * DescontoHoldingMarca * DescontoHoldingProdGrupo * DescontoCli + flex;
        }

        /// <summary>
        /// True when the PRECO list, after any default-table fallback, holds at least one row.
        /// </summary>
        internal bool TemPreco => PRECO.Count > 0;

        public List<PRODUTO_FOTO> FOTOS
        {
            get
            {
                return _produtoFotos;
            }
            private set
            {
                _produtoFotos = value;
            }
        }

        /// <summary>
        /// Photo file names loaded in ORDEM order by produtoImagemDeCarga, and notified after
        /// loading and after each image swap.
        /// </summary>
        [Obfuscation(Exclude = true )]
        public List<ProdutoFoto> ProdutosImagens
        {
            get
            {
                return _produtoImagens;
            }
            private set
            {
                _produtoImagens = value;
            }
        }

        /// <summary>
        /// Main image shown. The setter raises no notification, so callers notify it themselves.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ImageSource ProdutoImagem
        {
            get
            {
                return _produtoImagem;
            }
            set
            {
                _produtoImagem = value;
            }
        }

        public List<ProdutoCor> ProdutosCores
        {
            get
            {
                return _produtoCores;
            }
            private set
            {
                _produtoCores = value;
            }
        }

        /// <summary>
        /// Finds the colour entry whose PRODUTO_ID is this product. The result is null when the
        /// list is unset or the pair was recorded under another product.
        /// </summary>
        public ProdutoCor Cor
        {
            get
            {
                return ProdutosCores?.Find(m => m.PRODUTO_ID == PRODUTO_ID);
            }
        }

        /// <summary>
        /// Genre name looked up like the group names, with ND when the lookup gives null.
        /// </summary>
        public string Genero => Property.Get(() => (string)Database.GetPropertyValueFromId<PRODGENERO>(SQLCommand.SELECT_NOME_DESCRICAO, ID_PRODGENERO, true) ?? AppResources.ND);

        public List<ProdutoGrade> ProdutosGrades
        {
            get
            {
                return _produtoGrades;
            }
            private set
            {
                _produtoGrades = value;
            }
        }

        /// <summary>
        /// The first read looks up this product's grade and caches it, null included. A value set
        /// before that first read is overwritten by the lookup.
        /// </summary>
        public ProdutoGrade Grade
        {
            get
            {
                if (_gradeAtualizada)
                {
                    return _grade;
                }

                _gradeAtualizada = true;

                return _grade = ProdutosGrades.Find(m => m.PRODUTO_ID == PRODUTO_ID.ToString());
            }
            set
            {
                SetProperty(ref _grade, value);
            }
        }

        /// <summary>
        /// ND appears only when no grade entry exists; a grade with a null DESCRICAO gives null.
        /// </summary>
        public string GRADEDESCRICAO => Grade == null ? AppResources.ND : Grade.DESCRICAO;

        /// <summary>
        /// Starts white, then checks the five operations in order, each match overwriting the
        /// previous one. Brinde therefore beats comodato, bonificacao, troca and venda (gray). The
        /// other colours come from integer terminal parameters reinterpreted as uint for
        /// Color.FromUint.
        /// </summary>
        private void CarregarEstatisticas(Guid produtoId, Guid clienteId, Guid estoqueLocId)
        {
            // Reset background color
            BackgroundColor = Color.White;

            if (S.Instance.g().ProdutoInclusoSemRegras(PRODUTO_ID, Operacao.Venda, default(Guid), estoqueLocId))
            {
                // pedido
                BackgroundColor = Color.Gray;
            }

            if (S.Instance.g().ProdutoInclusoSemRegras(PRODUTO_ID, Operacao.Troca, default(Guid), estoqueLocId))
            {
                // troca
                BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt("BKCOLORTROCA"));
            }

            if (S.Instance.g().ProdutoInclusoSemRegras(PRODUTO_ID, Operacao.Bonificacao, default(Guid), estoqueLocId))
            {
                // bonificacao
                BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt("BKCOLORBONIFICACAO"));
            }

            if (S.Instance.g().ProdutoInclusoSemRegras(PRODUTO_ID, Operacao.Comodato, default(Guid), estoqueLocId))
            {
                // comodato
                BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt("BKCOLORCOMODATO"));
            }

            if (S.Instance.g().ProdutoInclusoSemRegras(PRODUTO_ID, Operacao.Brinde, default(Guid), estoqueLocId))
            {
                // brinde
                BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt("BKCOLORBRINDE"));
            }
        }

        /// <summary>
        /// Reads S.Instance.Cliente.CLIENTE_ID, so a client must be set. Returns the first discount
        /// row for that client, the current price table and this product's group, or null.
        /// </summary>
        public CLIENTE_DESC ClienteDesc
        {
            get
            {
                var w = Database.GetConnection(false);
                using (w.Lock(SQLCommand.SELECT_ClienteDesc_ID_CLIENTE_ID_TABPRECO_ID_PRODGRUPO))
                {
                    return w.Table<CLIENTE_DESC>().Where(m =>
                        m.ID_CLIENTE == S.Instance.Cliente.CLIENTE_ID &&
                        m.ID_TABPRECO == S.Instance.IDTabPreco &&
                        m.ID_PRODGRUPO == this.ID_PRODGRUPO).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Queries this client's earlier sales of the product, newest first, and maps them in a
        /// continuation. Reading Result there rethrows a failed query wrapped in an
        /// AggregateException.
        /// </summary>
        private Task<List<UltimasVendas>> GetUltimasVendas()
        {
            return Database.GetAsyncConnection(false)
                .Table<PEDIDO_PRODUTO_ANT>()
                .Where(m => m.ID_CLIENTE == S.Instance.Cliente.CLIENTE_ID && m.ID_PRODUTO == this.PRODUTO_ID)
                .OrderByDescending(i => i.DATA)
                .ToListAsync()
                .ContinueWith(x => x.Result.Select(m => new UltimasVendas(){DATA  = m.DATA, PRECOUNIT = m.PRECOUNIT, QUANTIDADE = m.QUANTIDADE}).ToList());
        }

        /// <summary>
        /// Both properties hand the task-returning loaders to Property.Get.
        /// </summary>
        public List<UltimasVendas> ULTIMASVENDAS => Property.Get(GetUltimasVendas);

        public CLIINFOPROD CliInfoProd => Property.Get(GetInfoProd);

        public Command EstatisticasCommand
        {
            get
            {
                return _estatisticasCommand;
            }
            private set
            {
                _estatisticasCommand = value;
            }
        }

        /// <summary>
        /// Opens the product history report for the current client and this product, guarded by the
        /// tap lock like the other commands.
        /// </summary>
        private async void EstatisticasCommand_()
        {
            if (AcquireTapLock())
            {
                await ((App)Application.Current).PushAsync(new Relatorio_HistoricoDeProdutosPage(S.Instance.Cliente.CLIENTE_ID, this.PRODUTO_ID));
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// With an empty client id, a completed task holding null is returned and no query runs.
        /// </summary>
        private Task<CLIINFOPROD> GetInfoProd()
        {
            if (S.Instance.Cliente.CLIENTE_ID == Guid.Empty)
            {
                return Task.FromResult<CLIINFOPROD>(null);
            }

            return Database.GetAsyncConnection(false)
                .Table<CLIINFOPROD>()
                .Where(m => m.ID_CLIENTE == S.Instance.Cliente.CLIENTE_ID && m.ID_PRODUTO == this.PRODUTO_ID)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Finds the row keyed by the client's holding, the selected stock location (Guid.Empty
        /// when none), the price table and this product's marca. Key values are read into locals
        /// before the query expression is built. Reading EstoqueLoc here may select a location and
        /// store it in shared state.
        /// </summary>
        public HOLDING_DESCMARCA HoldingDescMarca
        {
            get
            {
                var dbsqlite = Database.GetConnection(false);
                using (dbsqlite.Lock(SQLCommand.SELECT_HoldingDescMarca_ID_HOLDING_ID_ESTOQUELOC_ID_TABPRECO_ID_MARCA))
                {
                    var caseDescFornecedor = S.Instance.Cliente.ID_HOLDING;
                    var caseDescEstoqueLoc = EstoqueLoc?.ESTOQUELOC_ID ?? Guid.Empty;
                    var caseDescTabpreco = S.Instance.IDTabPreco;
                    var marca = ID_MARCA;

                    return dbsqlite
                        .Table<HOLDING_DESCMARCA>()
                        .Where(m => m.ID_HOLDING == caseDescFornecedor &&
                                    m.ID_ESTOQUELOC == caseDescEstoqueLoc &&
                                    m.ID_TABPRECO == caseDescTabpreco &&
                                    m.ID_MARCA == marca).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Same key as HoldingDescMarca, with the product group in place of the marca. It has the
        /// same possible side effect through EstoqueLoc.
        /// </summary>
        public HOLDING_DESCPRODGRUPO HoldingDescProdgrupo
        {
            get
            {
                var dbsqlite = Database.GetConnection(false);
                using (dbsqlite.Lock(SQLCommand.SELECT_HoldingDescProdGrupo_ID_HOLDING_ID_ESTOQUELOC_ID_TABPRECO_ID_PRODGRUPO))
                {
                    var caseDescFornecedor = S.Instance.Cliente.ID_HOLDING;
                    var caseDescEstoqueLoc = EstoqueLoc?.ESTOQUELOC_ID ?? Guid.Empty;
                    var caseDescTabpreco = S.Instance.IDTabPreco;
                    var prodGrupo = ID_PRODGRUPO;

                    return dbsqlite
                        .Table<HOLDING_DESCPRODGRUPO>()
                        .Where(m => m.ID_HOLDING == caseDescFornecedor &&
                                    m.ID_ESTOQUELOC == caseDescEstoqueLoc &&
                                    m.ID_TABPRECO == caseDescTabpreco &&
                                    m.ID_PRODGRUPO == prodGrupo).FirstOrDefault();
                }
            }
        }
    }
}
