/*
 * Backs a product detail page. CarregaDados reads a PRODUTO row by id from the local SQLite
 * database. It then fills the favourite icon, a multi-line title, the stock list and the formatted
 * price list, and raises change notifications for the bound properties. Several loaders write
 * backing fields directly, so NotificaPropriedades and the explicit OnPropertyChanged calls are
 * what refresh the view. The product command reloads this same view model for another product and
 * passes the new id to the open tab page and photo page. The favourite command pops the page and
 * completes the task returned by Result with the tapped id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Util;
using commerce.ViewModels.Produtos;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using PD = commerce.Pages.Produtos;
using System.Reflection;
using SQLiteConnectionWithLock = commerce.Infrastructure.SQLite.SQLiteConnectionWithLock;

namespace commerce.ViewModels
{
    class ProdutoPageViewModel : Base
    {
        #region Propriedades

        /// <summary>
        /// Whether the favourite star is shown. CarregaFavorito fills it from the favourites
        /// settings only while those are open; otherwise it stays false.
        /// </summary>
        private bool mm_hasIconFav = false;
        public bool HasIconFav
        {
            get { return this.mm_hasIconFav; }
            set { this.SetProperty(ref this.mm_hasIconFav, value, nameof(HasIconFav)); }
        }

        /// <summary>
        /// Starts as the filled star. CarregaFavorito swaps it for CustomConfig.StarProdutoOff when
        /// the product is not in the favourites list.
        /// </summary>
        private ImageSource mm_imgFavorite = ImageSource.FromFile("favoritefull.png");
        public ImageSource IMG_FAVORITE
        {
            get { return this.mm_imgFavorite; }
            set { this.SetProperty(ref this.mm_imgFavorite, value, nameof(IMG_FAVORITE)); }
        }

        /// <summary>
        /// Favourite product ids grouped by key. Unlike the other properties, the setter raises no
        /// change notification.
        /// </summary>
        private Dictionary<string, List<Guid>> mm_lFavProds;
        public Dictionary<string, List<Guid>> LFavoritoProdutos
        {
            get { return this.mm_lFavProds; }
            set
            {
                this.mm_lFavProds = value;
            }
        }


        private string mm_Titulo = string.Empty;
        public string TITULO
        {
            get { return mm_Titulo; }
            set { this.SetProperty(ref this.mm_Titulo, value, nameof(TITULO)); }
        }

        private string mm_Estoque_Titulo = string.Empty;
        public string ESTOQUE_TITULO
        {
            get { return mm_Estoque_Titulo; }
            set { this.SetProperty(ref this.mm_Estoque_Titulo, value, nameof(ESTOQUE_TITULO)); }
        }

        /// <summary>
        /// CarregaDados assigns the backing field directly and announces it through
        /// NotificaPropriedades, so this setter's notification is not what refreshes the view
        /// there.
        /// </summary>
        private Produto mm_Produto;
        public Produto Produto
        {
            get { return this.mm_Produto; }
            set { this.SetProperty(ref this.mm_Produto, value, nameof(Produto)); }
        }

        /// <summary>
        /// Rows of the FIL query for the product, mapped to pairs of text and quantity. It is
        /// filled only when the terminal's stock flag is on.
        /// </summary>
        private List<Infrastructure.Tuple<string, double>> mm_ListaEstoque;
        public List<Infrastructure.Tuple<string, double>> LISTA_ESTOQUE
        {
            get { return mm_ListaEstoque; }
            set { this.SetProperty(ref mm_ListaEstoque, value, nameof(LISTA_ESTOQUE)); }
        }

        /// <summary>
        /// Price rows whose value CarregaListaPreco has already formatted as text.
        /// </summary>
        private List<Infrastructure.Tuple<string, string>> mm_ListaPreco;
        public List<Infrastructure.Tuple<string, string>> LISTA_PRECO
        {
            get { return mm_ListaPreco; }
            set { this.SetProperty(ref mm_ListaPreco, value, nameof(LISTA_PRECO)); }
        }

        /// <summary>
        /// Completed by TapIconFavorite with the tapped Guid; callers await it through Result.
        /// </summary>
        private TaskCompletionSource<object> mTaskCompletionSourceFavorite = new TaskCompletionSource<object>();
        #endregion

        #region Comandos
        public Command TapImageLittleCommand { get; set; }

        /// <summary>
        /// Comando para abrir a página do produto
        /// </summary>
        public Command ProdutoCommand { get; private set; }

        /// <summary>
        /// Comando para selecionar como favorito
        /// </summary>
        public Command FavoriteCommand { get; private set; }

        #endregion

        /// <summary>
        /// Only wires the three commands to their handlers. Product data is loaded by a separate
        /// call to CarregaDados.
        /// </summary>
        public ProdutoPageViewModel(Guid PRODUTO_ID)
        {
            FavoriteCommand = new Command<object>(TapIconFavorite);

            TapImageLittleCommand = new Command<object>(el_TapImagemPequena);

            ProdutoCommand = new Command(TapNavigateToProduto, ProdutoCanExecute);
        }

        #region Métodos
        /// <summary>
        /// Looks the product up by primary key while holding the connection lock. When no row
        /// matches, nothing is changed and the previously loaded product stays on screen.
        /// </summary>
        public void CarregaDados(Guid PRODUTO_ID)
        {
            PRODUTO iPRODUTO = null;

            // Procura o produto pelo codigo informado
            SQLiteConnectionWithLock conn = Database.GetConnection(false);
            using (conn.Lock())
            {
                iPRODUTO = conn.Find<PRODUTO>(PRODUTO_ID);
            }


            if (iPRODUTO != null)
            {

                // Favourite, title, stock and prices are all computed from the raw row before one
                // batch of notifications. The title and prices go to backing fields, so
                // NotificaPropriedades must run last for them to appear.
                this.mm_Produto = new Produto(PRODUTO_ID);

                CarregaFavorito(iPRODUTO);

                CarregaBind(iPRODUTO);

                CarregaListaEstoque(iPRODUTO);

                CarregaListaPreco(iPRODUTO);

                NotificaPropriedades();
            }
        }


        private void CarregaFavorito(PRODUTO iPRODUTO)
        {
            // Without open favourites settings, neither the icon flag nor the image is touched.
            if (Extensions.FavoritosExtensions.Aberto)
            {
                this.mm_hasIconFav = Extensions.FavoritosExtensions.Instance.MostrarIconeFavorito;
                if (mm_hasIconFav)
                {
                    // Favourite ids are grouped by CODIGOALT (the product id as text when it has
                    // none). A product counts as favourite only if its id is in the list under its own key.
                    var l_Check = Extensions.FavoritosExtensions.Instance.LFavoritoProdutosMem;
                    var l_Codigo = string.IsNullOrEmpty(iPRODUTO.CODIGOALT) ? iPRODUTO.PRODUTO_ID.ToString() : iPRODUTO.CODIGOALT;
                    if (l_Check != null && l_Check.Count > 0 && l_Check.ContainsKey(l_Codigo))
                    {
                        // Example: a product with no CODIGOALT and id G shows the full star only
                        // if the list stored under key G.ToString() contains G.
                        if (l_Check[l_Codigo].Contains(iPRODUTO.PRODUTO_ID))
                        {
                            this.mm_imgFavorite = ImageSource.FromFile("favoritefull.png");
                        }
                        else
                        {
                            this.mm_imgFavorite = ImageSource.FromFile(CustomConfig.StarProdutoOff);
                        }
                    }
                    else
                    {
                        this.mm_imgFavorite = ImageSource.FromFile(CustomConfig.StarProdutoOff);
                    }
                    // Raised by hand because the backing fields were set directly rather than
                    // through the setters.
                    this.OnPropertyChanged(nameof(IMG_FAVORITE));
                }

                this.OnPropertyChanged(nameof(HasIconFav));
            }
        }

        private void NotificaPropriedades()
        {
            this.OnPropertyChanged(nameof(Produto));
            this.OnPropertyChanged(nameof(TITULO));
            this.OnPropertyChanged(nameof(LISTA_ESTOQUE));
            this.OnPropertyChanged(nameof(LISTA_PRECO));
        }

        private void CarregaListaEstoque(PRODUTO iPRODUTO)
        {
            // Se o estoque deve ser exibido ou não
            bool hasEstoque = Terminal.TerminalParams.Instance.getBooleanArray("booleanArr")[7];

            // When the flag is off, the list is not reset and keeps its earlier contents.
            if (hasEstoque)
            {
                SQLiteConnectionWithLock conn = Database.GetConnection(false);
                using (conn.Lock("0"))
                {
                    LISTA_ESTOQUE = conn.Query<Infrastructure.Tuple<string, double>>("SELECT * FROM FIL WHERE PRODUTO_ID = ?", iPRODUTO.PRODUTO_ID).ToList();
                }
            }

        }

        private void CarregaListaPreco(PRODUTO iPRODUTO)
        {
            // The query text is built from constants in this order: the base price selection, then
            // optionally UNION ALL with the second price source when precoMenos1 is set, then the
            // product filter with its single parameter, then the grouping clause.
            bool hasPrecoMenos1 = Terminal.TerminalParams.Instance.getBoolean("precoMenos1", false);
            var mLPreco = string.Empty;
            mLPreco = Constantes.PrecoFrom;
            mLPreco = mLPreco + (hasPrecoMenos1 ? "UNION ALL " + Constantes.PrecoMenos1From : string.Empty) + " WHERE PRODUTO_ID = ? ";
            mLPreco += Constantes.PrecoGroupBy;

            SQLiteConnectionWithLock conn = Database.GetConnection(false);
            using (conn.Lock("1"))
            {
                // Each number is formatted with "n2", which gives two decimals and group
                // separators in the current culture; 1234.5 becomes 1,234.50 under en-US. The
                // field is set without notification, which NotificaPropriedades later supplies.
                this.mm_ListaPreco = conn.Query<Infrastructure.Tuple<string, double>>(mLPreco, iPRODUTO.PRODUTO_ID).
                                                     Select(cs => new Infrastructure.Tuple<string, string>(cs.Item1, cs.Item2.ToString("n2"))).
                                                     ToList(); 
            }

        }

        /// <summary>
        /// Builds the title as lines joined by Constantes.strBreakLine, in a fixed order controlled
        /// by terminal flags. The returned string is the same one stored in mm_Titulo.
        /// </summary>
        private string CarregaBind(PRODUTO iPRODUTO)
        {
            var l_booleanArr = Terminal.TerminalParams.Instance.getBooleanArray("booleanArr");

            mm_Titulo = "";

            SQLiteConnectionWithLock conn = Database.GetConnection(false);
            using (conn.Lock("2"))
            {
                // Flag indexes do not follow display order: index 1 adds CODIGO, then 4
                // REFERENCIA, 3 NOME, 2 CODB, 5 UNIDADEMEDIDA and 6 the packaging text. A line
                // break is inserted only once the title is non-empty, so with only flags 1 and 3
                // set the result is CODIGO, break, NOME.
                if (l_booleanArr[1])
                    mm_Titulo = mm_Titulo + iPRODUTO.CODIGO;
                if (l_booleanArr[4])
                {
                    mm_Titulo = mm_Titulo + (string.IsNullOrEmpty(mm_Titulo) ? "" : Constantes.strBreakLine) + iPRODUTO.REFERENCIA;
                }
                if (l_booleanArr[3])
                {
                    mm_Titulo = mm_Titulo + (string.IsNullOrEmpty(mm_Titulo) ? "" : Constantes.strBreakLine) + iPRODUTO.NOME;
                }
                if (l_booleanArr[2])
                {
                    mm_Titulo = mm_Titulo + (string.IsNullOrEmpty(mm_Titulo) ? "" : Constantes.strBreakLine) + iPRODUTO.CODB;
                }
                if (l_booleanArr[5])
                {
                    mm_Titulo = mm_Titulo + (string.IsNullOrEmpty(mm_Titulo) ? "" : Constantes.strBreakLine) + iPRODUTO.UNIDADEMEDIDA;
                }
                if (l_booleanArr[6])
                {
                    mm_Titulo += (string.IsNullOrEmpty(mm_Titulo) ? "" : Constantes.strBreakLine) + Util.Util.EstoqueToString(iPRODUTO.EMBALAGEM, null);
                }

                if (iPRODUTO.ID_PRODGRADE != Guid.Empty)
                {
                    var mPRODGRADE = conn.Find<PRODGRADE>(iPRODUTO.ID_PRODGRADE);
                    if (mPRODGRADE != null)
                    {
                        // Grade property names are built at run time as VALOR plus the product's
                        // start and end positions; OCINICIAL 2 and OCFINAL 4 read VALOR2 and
                        // VALOR4. The "a → b " range is added only when both properties exist and
                        // the positions differ.
                        var mPropertyInfoTMP = typeof(PRODGRADE).GetRuntimeProperty(string.Format("VALOR{0}", iPRODUTO.OCINICIAL));
                        var mPropertyInfoTMP2 = typeof(PRODGRADE).GetRuntimeProperty(string.Format("VALOR{0}", iPRODUTO.OCFINAL));
                        var mStr = string.Empty;
                        if (mPropertyInfoTMP != null && mPropertyInfoTMP2 != null && iPRODUTO.OCINICIAL != iPRODUTO.OCFINAL)
                        {
                            mStr = string.Format("{0} → {1} ", mPropertyInfoTMP.GetValue(mPRODGRADE), mPropertyInfoTMP2.GetValue(mPRODGRADE));
                        }


                        // Only the first PRODGRADE_ITM row found for the product is used.
                        var mPRODGRADE_ITM = conn.Table<PRODGRADE_ITM>().Where(X => X.ID_PRODUTO == iPRODUTO.PRODUTO_ID).FirstOrDefault();
                        if (mPRODGRADE_ITM != null)
                        {
                            mStr += !string.IsNullOrEmpty(mStr) ? "\n\n" : "";

                            // Appends TAM{i} for every position in the inclusive range, each
                            // followed by a space, so 2 to 4 yields the values of TAM2, TAM3 and
                            // TAM4. Names with no matching property are skipped, and an end below
                            // the start adds nothing.
                            for (int i = iPRODUTO.OCINICIAL; i <= iPRODUTO.OCFINAL; i++)
                            {
                                var mPropertyInfo = typeof(PRODGRADE_ITM).GetRuntimeProperty(string.Format("TAM{0}", i));
                                if (mPropertyInfo != null)
                                {
                                    mStr += string.Format("{0} ", mPropertyInfo.GetValue(mPRODGRADE_ITM));
                                }
                            }
                        }

                        // The grade label is appended whenever the grade row exists, even if mStr
                        // stayed empty.
                        mm_Titulo = mm_Titulo + (string.IsNullOrEmpty(mm_Titulo) ? "" : Constantes.strBreakLine) + Constantes.Grade + mStr;
                    }
                }

                if (iPRODUTO.ID_SUBG != Guid.Empty)
                {
                    // When the subgroup is not found, the null description concatenates as empty,
                    // so only the separator is added.
                    mm_Titulo = mm_Titulo + (string.IsNullOrEmpty(mm_Titulo) ? "" : Constantes.strBreakLine) + (conn.Find<PRODSUBGRUPO>(iPRODUTO.ID_SUBG))?.DESCRICAO;
                }

                // Flag 15 appends the origin straight after the previous text with
                // Constantes.strOrigem as prefix, not after a line break.
                if (l_booleanArr[15] && iPRODUTO.ID_PRODORIGEM != Guid.Empty)
                {
                    var mPRODORIG = conn.Find<PRODORIG>(iPRODUTO.ID_PRODORIGEM);
                    if (mPRODORIG != null)
                        mm_Titulo = mm_Titulo + Constantes.strOrigem + mPRODORIG.DESCRICAO;
                }
            }

            return mm_Titulo;
        }

        #endregion

        #region Comandos

        /// <summary>
        /// Pops the current page first, then completes the favourite task with the identifier. The
        /// identifier must be a boxed Guid, since the cast throws for any other type.
        /// </summary>
        void TapIconFavorite(object fIdentificador)
        {
            if (this.AcquireTapLock())
            {
                Guid mTMP = (Guid)fIdentificador;
                base.GetNavigation().PopAsync();
                this.mTaskCompletionSourceFavorite.SetResult(mTMP);
            }
        }

        /// <summary>
        /// Accepts either a ready ImageSource or a file name, and does nothing when no product is
        /// loaded. A name ending in _thumb has those six characters removed to show the full image,
        /// so "foto_thumb" loads "foto" while "foto_thumb.png" is used unchanged.
        /// </summary>
        void el_TapImagemPequena(object fIdentificador)
        {
            if (Produto != null)
            {

                if (fIdentificador is ImageSource)
                {
                    this.Produto.ProdutoImagem = ((ImageSource)fIdentificador);
                    this.OnPropertyChanged(nameof(Produto));
                }
                else
                {
                    string url = fIdentificador as string;
                    if (!string.IsNullOrEmpty(url))
                    {
                        if (url.EndsWith("_thumb"))
                        {
                            url = url.Substring(0, url.Length - 6);
                        }
                        this.Produto.ProdutoImagem = ImageSource.FromFile(url);

                        this.OnPropertyChanged(nameof(Produto));
                    }
                }
            }
        }

        private bool ProdutoCanExecute(object fIdentificador)
        {
            return this.CN_NavegarProduto(fIdentificador);
        }

        /// <summary>
        /// Returns false when the identifier names the product already shown, and true for any
        /// other id or unknown type. ProdutoGrade and string ids are compared as text against
        /// Guid.ToString(), while ProdutoCor is compared as a Guid. With no product loaded, every
        /// non-null id compares unequal and passes.
        /// </summary>
        private bool CN_NavegarProduto(object fIdentificador)
        {
            if (fIdentificador is ProdutoGrade)
            {
                return (fIdentificador as ProdutoGrade).PRODUTO_ID != (this.Produto?.PRODUTO_ID.ToString());
            }
            else if (fIdentificador is ProdutoCor)
            {
                return (fIdentificador as ProdutoCor).PRODUTO_ID != (this.Produto?.PRODUTO_ID);
            }
            else if (fIdentificador is string)
            {
                return (fIdentificador as string) != (this.Produto?.PRODUTO_ID.ToString());
            }

            return true;
        }

        /// <summary>
        /// Comando que abre um produto
        /// </summary>
        private void TapNavigateToProduto(object fIdentificador)
        {
            if (AcquireTapLock())
            {
                // Takes the page on top of the main navigation stack, which decides which pages
                // are updated after the reload.
                var l_Current = (Xamarin.Forms.Application.Current.MainPage).Navigation.NavigationStack.ToList().Last();

                // An identifier of any other type leaves the id as Guid.Empty.
                Guid PRODUTO_ID = default(Guid);

                if (fIdentificador is ProdutoGrade)
                {
                    PRODUTO_ID = new Guid((fIdentificador as ProdutoGrade).PRODUTO_ID);
                }
                else if (fIdentificador is ProdutoCor)
                {
                    PRODUTO_ID = (fIdentificador as ProdutoCor).PRODUTO_ID;
                }
                else if (fIdentificador is string)
                {
                    PRODUTO_ID = new Guid(fIdentificador as string);
                }

                // The tab page is told about the new product before this view model reloads its
                // own data.
                if (l_Current is PD.ProdutoTabPage)
                {
                    (l_Current as PD.ProdutoTabPage).TrocaInfoGeralProduto(PRODUTO_ID, false);
                }

                CarregaDados(PRODUTO_ID);

                // The photo page is found either among the tab page's children or as the top page
                // itself, and then receives the same id.
                PD.Produto_FotoDetailPage l_mFoto = null;
                if (l_Current is PD.ProdutoTabPage)
                {
                    l_mFoto = (l_Current as PD.ProdutoTabPage).Children.FirstOrDefault(X => X is PD.Produto_FotoDetailPage) as PD.Produto_FotoDetailPage;
                }
                else if (l_Current is PD.Produto_FotoDetailPage)
                {
                    l_mFoto = l_Current as PD.Produto_FotoDetailPage;
                }

                if (l_mFoto != null)
                {
                    l_mFoto.SetProduto(PRODUTO_ID);

                }

                // Lets the next tap through once all pages have been updated.
                ReleaseTapLock();
            }
        }
        #endregion

        #region AsyncCalls

        /// <summary>
        /// Returns the task that TapIconFavorite completes with the chosen Guid, boxed as object.
        /// Since a TaskCompletionSource completes only once, it yields a single result for this
        /// instance.
        /// </summary>
        public Task<object> Result()
        {
            return this.mTaskCompletionSourceFavorite.Task;
        }

        #endregion
    }
}
