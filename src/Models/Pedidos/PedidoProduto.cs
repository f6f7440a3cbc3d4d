/*
 * Represents one product line of an order or quote while it is being edited: it holds quantities,
 * prices, discounts, billing data and payment data, and fills in catalog data from the local
 * SQLite database. Assigning ID_PRODUTO runs SetProduto, which loads the PRODUTO row and copies
 * its fields into this line. The color, grade, name and image properties read more tables on
 * demand and cache what they build. ConvertTo and the implicit operator move the line to and from
 * the stored row types. initGlobais sets the static default billing window that SetProduto uses,
 * so it has to run before products are assigned.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Linq;
using System.Reflection;
using commerce.Resources;
using Xamarin.Forms;
using commerce.Util;
using commerce.Terminal;
using commerce.DB;
using commerce.Models.Sistema.Pagamentos;
using A;

namespace commerce.Models.Pedidos
{
    /// <summary>
    /// Besides the copies in its own fields, the line keeps the loaded PRODUTO row in _produto, and
    /// the display getters below read from it.
    /// </summary>
    public class PedidoProduto : Base
    {
        /// <summary>
        /// The catalog row last loaded by SetProduto. It is null until ID_PRODUTO is set, and it
        /// stays null when the lookup finds no row.
        /// </summary>
        DB.PRODUTO _produto;
        decimal _quantidade;
        public decimal QUANTIDADE
        {
            get { return _quantidade; }
            set { _quantidade = value; }
        }
        decimal _precounit;
        public decimal PRECOUNIT
        {
            get { return _precounit; }
            set { _precounit = value; }
        }
        public Guid ID_TABPRECO = Guid.Empty;
        decimal _precoven;
        public decimal PRECOVEN
        {
            get { return _precoven; }
            set { _precoven = value; }
        }
        decimal _precocusto;
        public decimal PRECOCUSTO
        {
            get { return _precocusto; }
            set { _precocusto = value; }
        }
        decimal _precoreposicao;
        public decimal PRECOREPOSICAO
        {
            get { return _precoreposicao; }
            set { _precoreposicao = value; }
        }
        public decimal PRECOTAB; //PRECO DA TABELA SELECIONADA
        decimal _precotab_original;
        public decimal PRECOTAB_ORIGINAL
        {
            get { return _precotab_original; }
            set { _precotab_original = value; }
        }
        decimal _desccli;
        public decimal DESCCLI
        {
            get { return _desccli; }
            set { _desccli = value; }
        }
        decimal _precoflex;
        public decimal PRECOFLEX
        {
            get { return _precoflex; }
            set { _precoflex = value; }
        }
        public Guid ID_COR1 = Guid.Empty;
        public Guid ID_COR2 = Guid.Empty;
        /// <summary>
        /// A null value means the colors have not been built yet. Once built, the value is a
        /// string, which may be empty, and later reads return it without querying again.
        /// </summary>
        string _cores = null;
        public string CORES
        {
            // Builds a list of up to two color descriptions, such as "Red, Blue", from the
            // product's ID_PRODCOR1 and ID_PRODCOR2. An empty id skips that slot. The comma goes
            // in only when the first slot wrote some text.
            get
            {
                // A promotional kit line shows no colors while the kit feature is enabled. The
                // cache is cleared to empty on every read, so the lookup below never runs for such
                // a line.
                if (ID_KITPROM != Guid.Empty
                    && TerminalParams.Instance.getBoolean(TerminalParams.HABILITAR_KIT_PROMOCIONAL))
                    _cores = string.Empty;

                // With no product loaded there is nothing to look up. Setting the cache to empty
                // makes the check below return right away.
                if (_produto == null)
                    _cores = string.Empty;

                if (_cores != null)
                    return _cores;

                _cores = string.Empty;

                var connection = Database.GetConnection();

                if (_produto.ID_PRODCOR1 != Guid.Empty)
                {
                    // The connection is locked around each Find so that other threads using the
                    // shared synchronous connection cannot interleave with it.
                    using(connection.Lock())
                    {
                        var cor = connection.Find<PRODCOR>(_produto.ID_PRODCOR1);
                        _cores = cor.DESCRICAO;
                    }
                }
                if (_produto.ID_PRODCOR2 != Guid.Empty)
                {
                    using (connection.Lock())
                    {
                        var cor = connection.Find<PRODCOR>(_produto.ID_PRODCOR2);
                        if (!String.IsNullOrWhiteSpace(_cores))
                            _cores += ", ";
                        _cores += cor.DESCRICAO;
                    }
                }
                return _cores;
            }
            // A value assigned here is what later reads return, unless the kit or no-product
            // checks above replace it with empty.
            set { _cores = value; }
        }
        string _cores2 = null;
        /// <summary>
        /// Builds the same color text as CORES but skips the kit check, so a kit line still shows
        /// its product's colors. It has no setter, so its cache fills only from the database.
        /// </summary>
        public string CORES2
        {
            get
            {
                if (_produto == null)
                    _cores2 = string.Empty;

                if (_cores2 != null)
                    return _cores2;

                _cores2 = string.Empty;

                var connection = Database.GetConnection();

                if (_produto.ID_PRODCOR1 != Guid.Empty)
                {
                    using (connection.Lock())
                    {
                        var cor = connection.Find<PRODCOR>(_produto.ID_PRODCOR1);
                        _cores2 = cor.DESCRICAO;
                    }
                }

                if (_produto.ID_PRODCOR2 != Guid.Empty)
                {
                    using (connection.Lock())
                    {
                        var cor = connection.Find<PRODCOR>(_produto.ID_PRODCOR2);
                        if (!String.IsNullOrWhiteSpace(_cores2))
                            _cores2 += ", ";
                        _cores2 += cor.DESCRICAO;
                    }
                }

                return _cores2;
            }
        }
        public Guid ID_GRADE = Guid.Empty;
        string _grade = null;
        /// <summary>
        /// Builds a grade label from the product's grade range OCINICIAL..OCFINAL. For example,
        /// with OCINICIAL 2 and OCFINAL 4 it reads PRODGRADE.DESCRICAO2 and DESCRICAO4, joins them
        /// as "A - B", and then adds ": " and "[v] " for each PRODGRADE_ITM property whose name
        /// starts with TAM and whose number, read from the fifth character onward, lies between 2
        /// and 4.
        /// </summary>
        public string GRADE
        {
            get
            {
                // Like CORES, a kit line shows an empty grade while the kit feature is enabled.
                if (ID_KITPROM != Guid.Empty
                    && TerminalParams.Instance.getBoolean(TerminalParams.HABILITAR_KIT_PROMOCIONAL))
                    _grade = string.Empty;

                if (_produto == null)
                    _grade = string.Empty;

                if (_grade != null)
                    return _grade;

                var connection = Database.GetConnection();

                using (connection.Lock())
                {
                    // An OCINICIAL of 0 means the product has no grade, so the label is cached as
                    // empty.
                    if (_produto.OCINICIAL != 0)
                    {
                        _grade = "";
                        var g = connection.Find<PRODGRADE>(_produto.ID_PRODGRADE);

                        var props = typeof(PRODGRADE).GetRuntimeProperties();
                        // First throws if PRODGRADE has no DESCRICAO property for the range
                        // number, so the range values must match existing property names. A null
                        // property value is shown as AppResources.ND.
                        var prodGrdDesc = props?.First(x => x.Name == $"DESCRICAO{_produto.OCINICIAL}");
                        _grade += prodGrdDesc?.GetValue(g) ?? AppResources.ND;
                        // The separator is added only when something was written before it. When
                        // OCFINAL is 0, the second description is skipped and the text is left
                        // ending in " - ".
                        _grade += String.IsNullOrEmpty(_grade) ? "" : " - ";

                        if (_produto.OCFINAL != 0)
                        {
                            var prodGrdDesc2 = props?.First(x => x.Name == $"DESCRICAO{_produto.OCFINAL}");
                            _grade += prodGrdDesc2?.GetValue(g) ?? AppResources.ND;
                        }
                        // This uses the first PRODGRADE_ITM row for the product, if any. Without a
                        // row the label ends after the descriptions, with no ": " part.
                        var gradeItm = connection.Table<PRODGRADE_ITM>().Where(i => i.ID_PRODUTO == ID_PRODUTO).FirstOrDefault();
                        if (gradeItm != null)
                        {
                            _grade += ": ";
                            // Aggregate starts from the text built so far, so the values are
                            // appended after it. Int32.Parse throws on any TAM property whose name
                            // does not have a number from its fifth character on. When OCFINAL is
                            // 0 and OCINICIAL is positive, no TAM number passes the range, so only
                            // ": " is added.
                            _grade = typeof(PRODGRADE_ITM).GetRuntimeProperties()
                                .Where(x => x.Name.StartsWith("TAM")
                                    && Int32.Parse(x.Name.Substring(4)) >= _produto.OCINICIAL
                                    && Int32.Parse(x.Name.Substring(4)) <= _produto.OCFINAL)
                                .Select(x => x.GetValue(gradeItm))
                                .ToList()
                                .Aggregate(_grade, (tmp, cur) => tmp + $"[{cur}] ");
                        }
                    }
                    else
                        _grade = string.Empty;
                }

                return _grade;
            }
            set { _grade = value; }
        }
        string _grade2 = null;
        /// <summary>
        /// Builds the same label as GRADE with three differences: there is no kit check, ": " is
        /// added even when no PRODGRADE_ITM row exists, and there is no setter. A product with
        /// OCINICIAL 0 leaves the cache at null, so each read of such a product locks and checks
        /// again.
        /// </summary>
        public string GRADE2
        {
            get
            {
                if (_produto == null)
                    _grade2 = string.Empty;

                if (_grade2 != null)
                    return _grade2;

                var connection = Database.GetConnection();

                using (connection.Lock())
                {
                    if (_produto != null && _produto.OCINICIAL != 0)
                    {
                        _grade2 = "";
                        var g = connection.Find<PRODGRADE>(_produto.ID_PRODGRADE);

                        var props = typeof(PRODGRADE).GetRuntimeProperties();
                        var prodGrdDesc = props?.First(x => x.Name == $"DESCRICAO{_produto.OCINICIAL}");
                        _grade2 += prodGrdDesc?.GetValue(g) ?? AppResources.ND;
                        _grade2 += String.IsNullOrEmpty(_grade2) ? "" : " - ";

                        if (_produto.OCFINAL != 0)
                        {
                            var prop2 = props?.First(x => x.Name == $"DESCRICAO{_produto.OCFINAL}");
                            _grade2 += prop2?.GetValue(g) ?? AppResources.ND;
                        }

                        _grade2 += ": ";

                        var gradeItm = connection.Table<PRODGRADE_ITM>().Where(i => i.ID_PRODUTO == ID_PRODUTO).FirstOrDefault();

                        if (gradeItm != null)
                            _grade2 = typeof(PRODGRADE_ITM).GetRuntimeProperties()
                                .Where(x => x.Name.StartsWith("TAM")
                                    && Int32.Parse(x.Name.Substring(4)) >= _produto.OCINICIAL
                                    && Int32.Parse(x.Name.Substring(4)) <= _produto.OCFINAL)
                                .Select(x => x.GetValue(gradeItm))
                                .ToList()
                                .Aggregate(_grade2, (tmp, cur) => tmp + $"[{cur}] ");
                    }
                }

                return _grade2;
            }
        }
        public decimal DESCABS;
        public decimal DESC1;
        public decimal DESC2;
        public decimal DESC3;
        public decimal DESC4;
        public decimal DESC5;
        public decimal DESC6;
        public decimal DESC7;
        public decimal DESC8;
        public decimal DESC9;
        public decimal DESC10;
        public Guid ID_PEDPRODOPERACAO = Guid.Empty;
        decimal _qntatend = decimal.Zero;
        public decimal QNTATEND
        {
            get { return _qntatend; }
            set { _qntatend = value; }
        }
        Guid _id_cond_pgto;
        public Guid ID_COND_PGTO
        {
            get { return _id_cond_pgto; }
            set { _id_cond_pgto = value; }
        }
        Guid _id_portador;
        public Guid ID_PORTADOR
        {
            get { return _id_portador; }
            set { _id_portador = value; }
        }
        public decimal MULT;
        public string CODPROMO;
        public decimal BONIF;
        public string OBS;
        DateTime _datafat;
        public DateTime DATAFAT
        {
            get { return _datafat; }
            set { _datafat = value; }
        }
        uint _datasemanafat;
        public uint DATASEMANAFAT
        {
            get { return _datasemanafat; }
            set { _datasemanafat = value; }
        }
        int _fatprog_anomes;
        public int FATPROG_ANOMES
        {
            get { return _fatprog_anomes; }
            set { _fatprog_anomes = value; }
        }
        bool _pedincompleto;
        public bool PEDINCOMPLETO
        {
            get { return _pedincompleto; }
            set { _pedincompleto = value; }
        }
        public string CODIGOALT { get { return _produto == null ? String.Empty : _produto.CODIGOALT; } }
        public decimal SUBST;
        public decimal PRECOCOMIS = 0.0M;
        public decimal PRECODESCAUT = 0.0M;
        public decimal PRECOFATORDESC = 0.0M;
        public Guid ID_KITPROM = Guid.Empty;
        decimal _flex = decimal.Zero;
        public decimal FLEX
        {
            get { return _flex; }
            set { _flex = value; }
        }
        decimal _precovenst = 0.0M;
        public decimal PRECOVENST
        {
            get { return _precovenst; }
            set { _precovenst = value; }
        }
        Guid _id_estoqueloc = Guid.Empty;
        public Guid ID_ESTOQUELOC
        {
            get { return _id_estoqueloc; }
            set { _id_estoqueloc = value; }
        }
        /// <summary>
        /// Reads the DESCRICAO of the ESTOQUELOC row with ID_ESTOQUELOC on every access, with no
        /// caching, and falls back to AppResources.ND when the lookup yields null.
        /// </summary>
        public string ID_ESTOQUELOC_DESCRICAO
        {
            get
            {
                return (string)Database.GetPropertyValueFromId<ESTOQUELOC>(
                            nameof(ESTOQUELOC.DESCRICAO),
                            ID_ESTOQUELOC, true) ?? AppResources.ND;
            }
        }
        string _pedido_obs;
        public string PEDIDO_OBS
        {
            get { return _pedido_obs; }
            set
            {
                _pedido_obs = value;
            }
        }
        string _ordemc;
        public string ORDEMC
        {
            get { return _ordemc; }
            set { _ordemc = value; }
        }
        Guid _id_supervisor = Guid.Empty;
        public Guid ID_SUPERVISOR
        {
            get { return _id_supervisor; }
            set { _id_supervisor = value; }
        }
        Guid _id_vendedor = Guid.Empty;
        public Guid ID_VENDEDOR
        {
            get { return _id_vendedor; }
            set { _id_vendedor = value; }
        }
        int _subpedido = 0;
        public int SUBPEDIDO
        {
            get { return _subpedido; }
            // Unlike the other setters, this one goes through Base.SetProperty instead of writing
            // the field directly.
            set { SetProperty(ref _subpedido, value); }
        }

        /// <summary>
        /// QNTGRADE gets 21 slots so that indexes 1 to 20 line up with the QNT_1 to QNT_20 columns
        /// used in the conversions below.
        /// </summary>
        public PedidoProduto() : base()
        {
            QNTGRADE = new decimal[21];
        }

        public string REFERENCIA { get { return _produto?.REFERENCIA; } }
        /// <summary>
        /// The getter comes from the loaded product row, not from a stored id. Setting an id that
        /// has no PRODUTO row therefore reads back as Guid.Empty.
        /// </summary>
        public Guid ID_PRODUTO
        {
            get { return _produto?.PRODUTO_ID ?? Guid.Empty; }
            set { SetProduto(value); }
        }

        public Gateway PAGAMENTOGATEWAY { get; set; }
        public DateTime PAGAMENTOTOKENDATA { get; set; }
        public string PAGAMENTOTOKEN { get; set; }
        public string CODIGO
        {
            get { return _produto?.CODIGO; }
        }

        bool _imageSourceSet;
        ImageSource _imagesource;
        /// <summary>
        /// The first read starts PopulateImageSource and marks the image as requested. Until that
        /// load finishes, reads return the placeholder file. When the load ends it raises
        /// PropertyChanged so that bound views read the property again.
        /// </summary>
        public ImageSource IMAGESOURCE
        {
            get
            {
                if(!_imageSourceSet)
                    try
                    {
                        PopulateImageSource();
                    }
                    catch (Exception ex)
                    {
                        Log.AppendError(ex, nameof(IMAGESOURCE), nameof(PedidoProduto), 369);
                    }
                return _imagesource ?? ImageSource.FromFile("sem_foto_produto.png");
            }
        }

        /// <summary>
        /// Chooses the product's photo with the lowest PRODUTOFOTO_ID. The file path is
        /// FOTOPROD_DIR joined with ARQUIVO plus the configured extension; for example, ARQUIVO
        /// "123" with extension ".jpg" gives "&lt;dir&gt;/123.jpg".
        /// </summary>
        private async void PopulateImageSource()
        {
            // The flag is set before any await so that reads made while the query runs do not
            // start a second load.
            _imageSourceSet = true;

            // Kit lines always use the placeholder image while the kit feature is enabled.
            if (ID_KITPROM != Guid.Empty
                && TerminalParams.Instance.getBoolean(TerminalParams.HABILITAR_KIT_PROMOCIONAL))
            {
                _imagesource = ImageSource.FromFile("sem_foto_produto.png");
                OnPropertyChanged(nameof(IMAGESOURCE));
                return;
            }
            // This uses the async connection, so the query runs without the Lock used by the
            // synchronous lookups in this class.
            var connection = Database.GetAsyncConnection();

            var produtoFoto = await connection.
                Table<PRODUTO_FOTO>().
                Where(x => x.ID_PRODUTO == ID_PRODUTO).
                OrderBy(x => x.PRODUTOFOTO_ID).
                FirstOrDefaultAsync();

            if (produtoFoto != null)
                try
                {
                    _imagesource = ImageSource.FromFile(
                        System.IO.Path.Combine(AppConfig.Instance[nameof(AppConfig.FOTOPROD_DIR)],
                        $"{produtoFoto.ARQUIVO}{AppConfig.Instance[nameof(AppConfig.ImageExtension)]}"
                        ));

                }
                catch (Exception ex)
                {
                    Log.AppendError(ex,AppResources.TITLE_ErrorOnLoadingImage,GetType().Name, 411);
                }
            else
                _imagesource = ImageSource.FromFile("sem_foto_produto.png");

            OnPropertyChanged(nameof(IMAGESOURCE));
        }
        /// <summary>
        /// Quantity per grade slot. Only indexes 1 to 20 are read and written by the conversions.
        /// </summary>
        public decimal[] QNTGRADE;
        public string NOME
        {
            // For a kit line with the kit feature enabled, the KITPROM description replaces the
            // product name, unless that description is empty or the kit row is missing. NOME2
            // always gives the product name.
            get
            {
                var name = _produto?.NOME;
                if (ID_KITPROM != Guid.Empty
                    && TerminalParams.Instance.getBoolean(TerminalParams.HABILITAR_KIT_PROMOCIONAL))
                {
                    var connection = Database.GetConnection();

                    using (connection.Lock())
                    {
                        var dbKitProm = connection.Find<KITPROM>(ID_KITPROM);

                        if(!String.IsNullOrEmpty(dbKitProm?.DESCRICAO))
                            return dbKitProm.DESCRICAO;
                    }
                }
                return name;
            }
        }
        public string NOME2 { get { return _produto?.NOME; } }
        public Guid ID_PRODORIGEM = Guid.Empty;
        public decimal QNTKIT = decimal.Zero;
        public bool KITVALIDADO;
        public Color COROPERACAO
        {
            // The checks run in order and the first match wins. A kit line takes the kit color
            // even when the kit feature is off. The kit color comes from a hex string parameter,
            // while the operation colors come from integer parameters converted to uint.
            get
            {
                if (ID_KITPROM != Guid.Empty)
                    return Color.FromHex(TerminalParams.Instance[TerminalParams.HEXCOR_KITPROM]);

                if (ID_PEDPRODOPERACAO == Operacao.Troca)
                    return Color.FromUint((uint)TerminalParams.Instance.getInt(TerminalParams.HEXCOR_OP_TROCA));

                if (ID_PEDPRODOPERACAO == Operacao.Bonificacao)
                    return Color.FromUint((uint)TerminalParams.Instance.getInt(TerminalParams.HEXCOR_OP_BONIFICA));

                if (ID_PEDPRODOPERACAO == Operacao.Comodato)
                    return Color.FromUint((uint)TerminalParams.Instance.getInt(TerminalParams.HEXCOR_OP_COMODATO));

                if (ID_PEDPRODOPERACAO == Operacao.Brinde)
                    return Color.FromUint((uint)TerminalParams.Instance.getInt(TerminalParams.HEXCOR_OP_BRINDE));


                return Color.Transparent;
            }
        }
        public bool INCCXABERTAPED
        {
            // With no product loaded, the lifted comparison of null with 0 is true, so this
            // returns true.
            get { return _produto?.INCCXABERTAPED != 0; }
        }
        public decimal DESCGRP = 0;
        public Guid ID_PRODGRPESP = Guid.Empty;
        public bool CONTROLAFLEX = false;
        public bool CONTROLAFLEXBONIF = false;
        public bool CONTROLAFLEXTROCA = false;
        public bool CONTROLAFLEXKIT = false;
        public bool CONTROLAFLEXCOMODATO = false;
        public bool CONTROLAFLEXBRINDE = false;
        public Guid ID_CLIDSCGPRD = Guid.Empty;
        public Guid ID_CLIENTE = Guid.Empty;
        public Guid ID_PRODGRPDESC = Guid.Empty;
        public Guid ID_PRODGRUPO = Guid.Empty;
        public Guid ID_PRODSUBGRUPO = Guid.Empty;
        public Guid ID_REPRES = Guid.Empty;
        public Guid ID_MARCA = Guid.Empty;
        public decimal VALORPEDMIN = 0;
        public decimal VALORFLEXMIN = 0;
        public decimal ICMS = 0;
        public decimal IPI = 0;
        public DateTime DTINIFAT ;
        public DateTime DTFIMFAT;
        /// <summary>
        /// These are the static fallback billing dates that SetProduto uses when a product's own
        /// dates are before 1980. They are shared by all instances and keep their last value
        /// between calls to initGlobais.
        /// </summary>
        static DateTime dtinicial = DateTime.MinValue; //DEFINIDO EM CONFIGURAÇÃO
        static DateTime dtfinal = DateTime.MinValue; //DEFINIDO EM CONFIGURAÇÃO
        public bool LIBERAKITFECHADO = false;
        public static void disposeClass()
        {

        }
        /// <summary>
        /// dtfinal always starts at 1 January 2030. When the parameter for the current mode (chosen
        /// by S.Instance.Orcamento) is on, both dates become the current month. For example, a call
        /// on 15 March sets 1 March 00:00:00 to 31 March 23:59:59. When the parameter is off,
        /// dtinicial keeps its earlier value, which is DateTime.MinValue if it was never set.
        /// </summary>
        public static void initGlobais()
        {
            dtfinal = new DateTime(2030, 1, 1);

            if (S.Instance.Orcamento)
            {
                if(TerminalParams.Instance.getBoolean(TerminalParams.AUTPED_DTINI_ORC))
                {
                    dtinicial = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    dtfinal = dtinicial.AddMonths(1).AddSeconds(-1);
                }
            }
            else
                if(TerminalParams.Instance.getBoolean(TerminalParams.AUTPED_DTINI_PEDIDO))
                {
                    dtinicial = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    dtfinal = dtinicial.AddMonths(1).AddSeconds(-1);
                }
        }
        /// <summary>
        /// Loads the product under the connection lock and copies its grouping, tax, cost, flex and
        /// billing-date fields into this line. When no row matches, _produto becomes null and the
        /// copied fields keep their previous values.
        /// </summary>
        void SetProduto(Guid id)
        {
            var connection = Database.GetConnection();
            using (connection.Lock())
                _produto = connection.Find<PRODUTO>(f => f.PRODUTO_ID == id);

            if (_produto != null)
            {
                ID_PRODGRPESP = _produto.ID_PRODGRPESP;
                ID_REPRES = _produto.ID_REPRES;
                ID_PRODGRUPO = _produto.ID_GRUPO;
                ID_PRODSUBGRUPO = _produto.ID_SUBG;
                ID_MARCA = _produto.ID_MARCA;
                ICMS = _produto.ICMS;
                IPI = _produto.IPI;
                PRECOCUSTO = _produto.PCUSTO;
                PRECOREPOSICAO = _produto.PREPOSICAO;
                VALORPEDMIN = _produto.VALORPEDMIN;
                VALORFLEXMIN = _produto.VALORFLEXMIN;
                CONTROLAFLEX = _produto.CONTROLAFLEX;
                CONTROLAFLEXBONIF = _produto.CONTROLAFLEXBONIF;
                CONTROLAFLEXTROCA = _produto.CONTROLAFLEXTROCA;
                CONTROLAFLEXCOMODATO = _produto.CONTROLAFLEXCOMODATO;
                CONTROLAFLEXBRINDE = _produto.CONTROLAFLEXBRINDE;
                LIBERAKITFECHADO = _produto.LIBERAKITFECHADO;
                DTINIFAT = _produto.DTINIFAT;
                // A date before 1980 counts as unset and is replaced by the static window from
                // initGlobais. For example, DateTime.MinValue stored in the product becomes
                // dtinicial.
                if (DTINIFAT < new DateTime(1980,1,1))
                    DTINIFAT = dtinicial;
                DTFIMFAT = _produto.DTFIMFAT;
                if (DTFIMFAT < new DateTime(1980, 1, 1))
                    DTFIMFAT = dtfinal;
            }

        }
        /// <summary>
        /// Accepts only PEDIDO_PRODUTO_BCK, PEDIDO_PRODUTO and ORCAMENT_PRODUTO, and throws
        /// NotSupportedException for any other T. The new instance is filled through the
        /// PEDIDO_PRODUTO members and returned as T.
        /// </summary>
        internal T ConvertTo<T>() where T : class, new()
        {
            if (typeof(T) == typeof(PEDIDO_PRODUTO_BCK)
                || typeof(T) == typeof(PEDIDO_PRODUTO)
                || typeof(T) == typeof(ORCAMENT_PRODUTO))
            {
                var polab = (PEDIDO_PRODUTO)(object)new T();

                polab.DESCGRP = this.DESCGRP;

                // Only the id is written for the product. Catalog data stays in the product table
                // and is reloaded when the row converts back.
                polab.ID_PRODUTO = this.ID_PRODUTO;
                polab.ID_TABPRECO = this.ID_TABPRECO;
                polab.QUANTIDADE = this.QUANTIDADE;
                polab.PRECOTAB = this.PRECOTAB;
                polab.PRECOUNIT = this.PRECOUNIT;
                polab.PRECOVEN = this.PRECOVEN;
                polab.PRECOVENST = this.PRECOVENST;
                polab.PRECOCUSTO = this.PRECOCUSTO;
                polab.PRECOREPOSICAO = this.PRECOREPOSICAO;
                polab.SUBST = this.SUBST;
                polab.ID_GRADE = this.ID_GRADE;
                polab.DESCABS = this.DESCABS;
                polab.DESC1 = this.DESC1;
                polab.DESC2 = this.DESC2;
                polab.DESC3 = this.DESC3;
                polab.DESC4 = this.DESC4;
                polab.DESC5 = this.DESC5;
                polab.DESC6 = this.DESC6;
                polab.DESC7 = this.DESC7;
                polab.DESC8 = this.DESC8;
                polab.DESC9 = this.DESC9;
                polab.DESC10 = this.DESC10;
                polab.ID_PEDPRODOPERACAO = this.ID_PEDPRODOPERACAO;
                polab.QNTATEND = this.QNTATEND;
                polab.CODPROMO = this.CODPROMO;
                polab.ID_KITPROM = this.ID_KITPROM;
                polab.CONTROLAFLEX = this.CONTROLAFLEX;
                polab.CONTROLAFLEXBONIF = this.CONTROLAFLEXBONIF;
                polab.CONTROLAFLEXBRINDE = this.CONTROLAFLEXBRINDE;
                polab.CONTROLAFLEXCOMODATO = this.CONTROLAFLEXCOMODATO;
                polab.CONTROLAFLEXTROCA = this.CONTROLAFLEXTROCA;
                polab.CONTROLAFLEXKIT = this.CONTROLAFLEXKIT;

                polab.ID_CLIDSCGPRD = this.ID_CLIDSCGPRD;
                polab.ID_PRODGRPDESC = this.ID_PRODGRPDESC;
                polab.ID_PRODORIGEM = this.ID_PRODORIGEM;
                polab.QNTKIT = this.QNTKIT;
                polab.KITVALIDADO = this.KITVALIDADO;
                polab.ID_ESTOQUELOC = this.ID_ESTOQUELOC;
                polab.SUBPEDIDO = this.SUBPEDIDO;

                polab.ID_COND_PGTO = this.ID_COND_PGTO;
                polab.ID_PORTADOR = this.ID_PORTADOR;

                polab.DATAFAT = this.DATAFAT;
                polab.DATASEMANAFAT = this.DATASEMANAFAT;
                polab.FATPROG_ANOMES = this.FATPROG_ANOMES;

                polab.PEDIDO_OBS = this.PEDIDO_OBS;

                polab.ORDEMC = this.ORDEMC;
                polab.ID_SUPERVISOR = this.ID_SUPERVISOR;
                polab.ID_VENDEDOR = this.ID_VENDEDOR;
                polab.ID_CLIENTE = this.ID_CLIENTE;

                polab.PEDINCOMPLETO = this.PEDINCOMPLETO;

                polab.PAGAMENTOGATEWAY = this.PAGAMENTOGATEWAY;
                polab.PAGAMENTOTOKEN = this.PAGAMENTOTOKEN;
                polab.PAGAMENTOTOKENDATA = this.PAGAMENTOTOKENDATA;
                polab.PRECOTAB_ORIGINAL = this.PRECOTAB_ORIGINAL;

                // FLEX, PRECOCOMIS, PRECODESCAUT, PRECOFATORDESC and ID_COR1/ID_COR2 are not
                // written. The reverse conversion rebuilds the first four from the PRECO table.
                polab.DESCCLI = this.DESCCLI;
                polab.PRECOFLEX = this.PRECOFLEX;

                // Grade slot 0 of QNTGRADE is never copied; only slots 1 to 20 map to QNT_1
                // through QNT_20, so the array must keep at least 21 entries.
                for (int i = 1; i < 21; i++)
                {
                    var prop = polab.GetType().GetRuntimeProperty($"QNT_{i}");
                    prop.SetValue(polab, this.QNTGRADE[i]);
                }
                polab.OBS = this.OBS;

                return (T)(object)polab;
            }
            else
                throw new NotSupportedException();
        }
        /// <summary>
        /// Setting ID_PRODUTO first runs SetProduto. If the product row is missing, the getter
        /// returns Guid.Empty, the block is skipped, and the result carries no stored values.
        /// Values that SetProduto loaded from the catalog, such as PRECOREPOSICAO and ICMS, remain.
        /// PRECOCUSTO is an exception, because it is overwritten from the stored row further down.
        /// </summary>
        public static implicit operator PedidoProduto(PEDIDO_PRODUTO p)
        {
            var pop = new PedidoProduto();

            pop.ID_PRODUTO = p.ID_PRODUTO;
            if (pop.ID_PRODUTO != Guid.Empty)
            {
                pop.DESCGRP = p.DESCGRP;
                pop.ID_TABPRECO = p.ID_TABPRECO;
                pop.QUANTIDADE = p.QUANTIDADE;
                pop.PRECOTAB = p.PRECOTAB;
                pop.PRECOUNIT = p.PRECOUNIT;
                pop.PRECOVEN = p.PRECOVEN;
                pop.ID_GRADE = p.ID_GRADE;
                pop.DESCABS = p.DESCABS;
                pop.DESC1 = p.DESC1;
                pop.DESC2 = p.DESC2;
                pop.DESC3 = p.DESC3;
                pop.DESC4 = p.DESC4;
                pop.DESC5 = p.DESC5;
                pop.DESC6 = p.DESC6;
                pop.DESC7 = p.DESC7;
                pop.DESC8 = p.DESC8;
                pop.DESC9 = p.DESC9;
                pop.DESC10 = p.DESC10;
                pop.ID_PEDPRODOPERACAO = p.ID_PEDPRODOPERACAO;
                pop.QNTATEND = p.QNTATEND;
                pop.CODPROMO = p.CODPROMO;
                pop.OBS = p.OBS;
                pop.PRECOVENST = p.PRECOVENST;
                pop.SUBST = p.SUBST;
                pop.ID_KITPROM = p.ID_KITPROM;
                pop.CONTROLAFLEX = p.CONTROLAFLEX;
                pop.CONTROLAFLEXBONIF = p.CONTROLAFLEXBONIF;
                pop.CONTROLAFLEXTROCA = p.CONTROLAFLEXTROCA;
                pop.CONTROLAFLEXCOMODATO = p.CONTROLAFLEXCOMODATO;
                pop.CONTROLAFLEXBRINDE = p.CONTROLAFLEXBRINDE;
                pop.CONTROLAFLEXKIT = p.CONTROLAFLEXKIT;

                pop.ID_CLIDSCGPRD = p.ID_CLIDSCGPRD;
                pop.ID_PRODGRPDESC = p.ID_PRODGRPDESC;
                pop.ID_PRODORIGEM = p.ID_PRODORIGEM;
                pop.ID_ESTOQUELOC = p.ID_ESTOQUELOC;
                pop.SUBPEDIDO = p.SUBPEDIDO;

                pop.ID_COND_PGTO = p.ID_COND_PGTO;
                pop.ID_PORTADOR = p.ID_PORTADOR;

                pop.DATAFAT = p.DATAFAT;
                pop.DATASEMANAFAT = p.DATASEMANAFAT;
                pop.FATPROG_ANOMES = p.FATPROG_ANOMES;

                pop.PEDIDO_OBS = p.PEDIDO_OBS;

                pop.ORDEMC = p.ORDEMC;
                pop.ID_SUPERVISOR = p.ID_SUPERVISOR;
                pop.ID_VENDEDOR = p.ID_VENDEDOR;
                pop.ID_CLIENTE = p.ID_CLIENTE;

                pop.PEDINCOMPLETO = p.PEDINCOMPLETO;

                // This replaces the catalog cost that SetProduto loaded, so the line keeps the
                // cost it was saved with.
                pop.PRECOCUSTO = p.PRECOCUSTO;

                pop.PAGAMENTOGATEWAY = p.PAGAMENTOGATEWAY;
                pop.PAGAMENTOTOKEN = p.PAGAMENTOTOKEN;
                pop.PAGAMENTOTOKENDATA = p.PAGAMENTOTOKENDATA;
                pop.PRECOTAB_ORIGINAL = p.PRECOTAB_ORIGINAL;

                pop.DESCCLI = p.DESCCLI;
                pop.PRECOFLEX = p.PRECOFLEX;
                // Same 1 to 20 mapping as ConvertTo, read back by reflection; each QNT_n
                // property must exist and hold a decimal, or the cast and lookup throw.
                for (int i = 1; i < 21; i++)
                {
                    var prop = typeof(PEDIDO_PRODUTO).GetRuntimeProperty($"QNT_{i}");
                    pop.QNTGRADE[i] = (decimal)prop.GetValue(p);
                }
                pop.QNTKIT = p.QNTKIT;
                pop.KITVALIDADO = p.KITVALIDADO;
                var connection = Database.GetConnection();
                using (connection.Lock())
                {
                    // Takes the first PRECO row for this price table and product. When no row
                    // exists, all four values fall back to zero.
                    var preco = connection.Table<PRECO>().Where(f => f.ID_TAB == p.ID_TABPRECO && f.ID_PROD == p.ID_PRODUTO).FirstOrDefault();

                    pop.FLEX = preco?.FLEX ?? 0.0M;
                    pop.PRECOCOMIS = preco?.COMIS ?? 0.0M;
                    pop.PRECODESCAUT = preco?.DESCAUT ?? 0.0M;
                    pop.PRECOFATORDESC = preco?.FATORDESC ?? 0.0M;
                }

            }
            return pop;

        }

        Guid _pedpradebck_ID;
        /// <summary>
        /// The setter is internal, so only code in the same assembly can assign this id. Neither
        /// conversion above copies it.
        /// </summary>
        public Guid PEDPRODBCK_ID
        {
            get { return _pedpradebck_ID; }
            internal set { _pedpradebck_ID = value; }
        }

    }
}
