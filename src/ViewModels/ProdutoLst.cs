/*
 * Presents product rows for list screens and keeps per-row display state: font size, image,
 * highlight color and favorite icon. The row image is read lazily from the local image folder.
 * When the file is missing, a download is requested, a placeholder is shown and the cached image
 * is invalidated once a matching download event arrives. The highlight color is computed on the
 * first read from the current order and price-color tables, then cached until the setter replaces
 * it. The smaller classes at the end are plain rows for recent sales, grid items and stock
 * locations.
 */
using commerce.DB;
using commerce.Extensions;
using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using commerce.Services;
using commerce.Util;
using SQLite;
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using A;

namespace commerce.ViewModels
{
    /// <summary>
    /// Maps the class to the PRODUTO table for sqlite-net queries, so the column-named properties
    /// below are filled straight from query results.
    /// </summary>
    [TableAttribute("PRODUTO")]
	public class ProdutoLst : Base
	{
        private Color _cor = Color.Transparent;
        /// <summary>
        /// Set once COR has been computed or assigned; while true, the getter returns the cached
        /// _cor instead of recomputing it.
        /// </summary>
        private bool _corShowed;

        public Guid PRODUTO_ID { get; set; }
		public string CODIGO { get; set; }
		public string REFERENCIA { get; set; }
		public string NOME { get; set; }
		public string CODIGOALT { get; set; }
		public decimal EMBALAGEM { get; set; }
		public decimal PRECO { get; set; }
		public string UNIDADEMEDIDA { get; set; }
		public string CODB { get; set; }
		public int ATRIB { get; set; }
        public double FontSize
        {
            get
            {
                // The configuration key depends on S.Instance.Aberto, and a stored value of
                // exactly 1 selects the Micro size; any other value, such as 0 or 2, gives the
                // Default size.
                return Terminal.TerminalParams.Instance.getInt(S.Instance.Aberto ? CustomConfig.FONTE_TAMANHO_OPERACAO.Trim() : CustomConfig.FONTE_TAMANHO_CONFIG.Trim()) == 1
                    ? Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                    : Device.GetNamedSize(NamedSize.Default, typeof(Label));
            }
        }

        private string _imagemPrincipal;
		public string IMAGEM_PRINCIPAL
        {
            get
            {
                return this._imagemPrincipal;
            }
            set
            {
                if (this.SetProperty(ref this._imagemPrincipal, value, "IMAGEM_PRINCIPAL"))
                {
                    // Drops the cached image so the next read of IMAGEM_PRINCIPAL2 rebuilds it
                    // from the new file name.
                    Property.Invalidate("IMAGEM_PRINCIPAL2");
                }
            }
        }
        
		public ImageSource IMAGEM_PRINCIPAL2 { get { 
                // The factory runs only when no cached value exists under "IMAGEM_PRINCIPAL2", so
                // the file check and any download request happen once per invalidation rather than
                // on every binding read.
                return Property.Get<ImageSource>(
                    () =>
                    {
                        if (!string.IsNullOrEmpty(this.IMAGEM_PRINCIPAL))
                        {
                            try
                            {
                                // Images are stored as "<IMAGEM_PRINCIPAL>.png" inside the folder
                                // configured under PATH_IMAGES.
                                string file = this.IMAGEM_PRINCIPAL + ".png";
                                string fullPath = Path.Combine(AppConfig.Instance[CustomConfig.PATH_IMAGES], file);
                                
                                if (File.Exists(fullPath))
                                {
                                    return ImageSource.FromFile(fullPath);
                                }
                                else
                                {
                                    // Returns the placeholder at once; the real image appears only
                                    // after FileSync_FileDownloaded invalidates the cache and the
                                    // binding reads again.
                                    this.DownloadBDImage();
                                    return ImageSource.FromFile("tile.png");
                                }
                            }
                            catch (Exception ex)
                            {
                                // An error building the path or image is logged and the code falls
                                // through to the placeholder below.
                                Log.AppendError(ex.Message, "IMAGEM_PRINCIPAL2", "ProdutoLst.cs", 1270);
                            }                            
                        }

                        return ImageSource.FromFile("tile.png");
                    }
                    , null, "IMAGEM_PRINCIPAL2");

            }
        }

        private void DownloadBDImage()
        {
            FileSync.Instance.DownloadProdutoImage(FileSync.EnumFileForDownload.Product, this.IMAGEM_PRINCIPAL);
            FileSync.FileDownloaded += FileSync_FileDownloaded;
        }

        private void FileSync_FileDownloaded(object d, FileSync.FileSyncProgressEventArgs e)
        {
            // Matching is a substring test on the downloaded file name, so any file whose name
            // contains IMAGEM_PRINCIPAL triggers the refresh.
            if (e.File != null && e.File.FilenameAndExtension.Contains(this.IMAGEM_PRINCIPAL))
            {
                // Unsubscribes on the first match so this row stops reacting to later downloads.
                FileSync.FileDownloaded -= FileSync_FileDownloaded;
                Property.Invalidate("IMAGEM_PRINCIPAL2");
            }
        }

        public Color COR
        {
            get
            {
                // Mudar cor produto se já lançado na operação
                if (!this._corShowed)
                {
                    var cor = Color.Transparent;
                    
                    // Se estiver aberto
                    if (S.Instance.Aberto)
                    {
                        // An exact product match in the order takes priority over the CODIGOALT
                        // grouping match checked next.
                        var produto = S.Instance.Pedido
                                .Any(c => (c.ID_PRODUTO == this.PRODUTO_ID));

                        if (produto)
                        {
                            var prod = S.Instance.Pedido.First(c => c.ID_PRODUTO == this.PRODUTO_ID);
                            cor = S.CorProdutoOperacao(prod, false);
                        }
                        else if (S.Instance.FiltroComAgrupagmento && S.Instance.Pedido.Any(c => c.CODIGOALT == this.CODIGOALT))
                        {
                            var prod = S.Instance.Pedido.First(c => c.CODIGOALT == this.CODIGOALT);
                            cor = S.CorProdutoOperacao(prod, false);
                        }
                        else
                        {
                            // ORing in 0xFF000000 sets the alpha byte to opaque, so a stored RGB
                            // value of 0x00FF00 becomes 0xFF00FF00. An ATRIB of 1 wins over a
                            // price color.
                            if (this.ATRIB == 1)
                                cor = Color.FromUint((uint)(0xFF000000 | Terminal.TerminalParams.Instance.getInt(CustomConfig.CORATRIBURADO)));
                            else if (S.CoresPreco.ContainsKey(this.PRODUTO_ID))
                                cor = Color.FromUint((uint)(0xFF000000 | S.CoresPreco[this.PRODUTO_ID]));
                        }
                    }

                    // Set before SetProperty so any re-read triggered by the change notification
                    // returns the cached value instead of recomputing it. When S.Instance.Aberto
                    // is false, Transparent is cached the same way.
                    this._corShowed = true;
                    this.SetProperty(ref this._cor, cor, "COR");
                }

                return this._cor;
            }
            set
            {
                // An assigned color is treated as already computed, so later reads never replace
                // it with the derived color.
                this._corShowed = true;
                this.SetProperty(ref this._cor, value, "COR");
            }
        }

        ImageSource _produtoFavorito;
        public ImageSource ProdutoFavorito
        {
            get
            {
                // Returned unchanged when favorites are not open, or when no explicit image and no
                // favorites list is present.
                var imageItem = ImageSource.FromFile(CustomConfig.StarProdutoOff);

                if (FavoritosExtensions.Aberto)
                {
                    // Updates the backing field directly, so no HasIconFavorito change
                    // notification is raised from here.
                    this._hasIconFavorito = FavoritosExtensions.Instance.MostrarIconeFavorito;

                    if (this._produtoFavorito != null)
                    {
                        // An image assigned through the setter takes precedence over the one
                        // derived from the favorites list.
                        imageItem = this._produtoFavorito;
                    }
                    else if ((FavoritosExtensions.Instance.LFavoritoProdutosMem != null) && (FavoritosExtensions.Instance.LFavoritoProdutosMem.Count > 0))
                    {
                        imageItem = FavoritosExtensions.Instance.AlteraImagem(this.PRODUTO_ID, this.CODIGOALT);
                    }
                }
                
                return imageItem;
            }
            set
            {
                this.SetProperty(ref this._produtoFavorito, value, "ProdutoFavorito");
            }
        }

        private bool _hasIconFavorito;
        public bool HasIconFavorito
        {
            get
            {
                return this._hasIconFavorito;
            }
            set
            {
                this.SetProperty(ref this._hasIconFavorito, value, "HasIconFavorito");
            }
        }
        public int CST { get; set; }
        public string CST_FORMATADO {
            get
            {
                // "D3" left-pads to three digits, so the switch reads the middle and last digits.
                // For example, CST 40 gives "040" and "04000", and since the last digit is '0',
                // the text is "04000 - Substituição".
                var csta = this.CST.ToString("D3");
                var csts = csta + "00";

                // Codes 4x and 5x are split further on the third digit; digits not listed, such as
                // 8 or 9, fall to " - Isenta".
                switch (csta[1])
                {
                    case '0':
                        return csts = csts + " - Trib. Origem";
                    case '1':
                        return csts = csts + " - Isenta";
                    case '2':
                        return csts = csts + " - Reduzida Base";
                    case '3':
                        return csts = csts + " - RED BC + ST";
                    case '4':
                        if (csta[2] == '0')
                            return csts = csts + " - Substituição";
                        return csts = csts + " - Não Tributada";
                    case '5':
                        if (csta[2] == '0')
                            return csts = csts + " - Reduzida BC ST";
                        return csts = csts + " - Diferimento";
                    case '6':
                        return csts = csts + " - Suspensa";
                    case '7':
                        return csts = csts + " - Simples Nac.";
                    default:
                        return csts = csts + " - Isenta";
                }
            }
        }
        public string NCM { get; set; }

        internal T ToEntity<T>() where T : class
        {
            // Only PRODUTO is supported; any other type argument throws NotSupportedException.
            if (typeof(T) == typeof(PRODUTO))
            {
                var db = Util.Database.GetConnection(false);

                // The named lock serializes this lookup with other users of the shared connection.
                using (db.Lock("ProdutoLst"))
                {
                    // The lookup uses the primary key PRODUTO_ID, and sqlite-net's Find returns
                    // null when no row matches.
                    PRODUTO prod = db.Find<PRODUTO>(this.PRODUTO_ID);
                    // The cast goes through object because a PRODUTO cannot be cast directly to an
                    // unconstrained generic T.
                    return (T)(object)prod;
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

    }

    /// <summary>
    /// Holds one recent sale of a product: its date, quantity and unit price.
    /// </summary>
    public class UltimasVendas
    {
        [System.Reflection.Obfuscation(Exclude = true)]
        public DateTime DATA { get; set; }
        [System.Reflection.Obfuscation(Exclude = true)]
        public Decimal QUANTIDADE { get; set; }
        [System.Reflection.Obfuscation(Exclude = true)]
        public Decimal PRECOUNIT { get; set; }
    }

    /// <summary>
    /// Holds one product grid entry, linking the product id to a grid and one of its items, with
    /// their descriptions.
    /// </summary>
    public class ProdutoGrade
    {
        [System.Reflection.Obfuscation(Exclude = true)]
        public String PRODUTO_ID { get; set; }
        [System.Reflection.Obfuscation(Exclude = true)]
        public String DESCRICAO { get; set; }
        [System.Reflection.Obfuscation(Exclude = true)]
        public Guid ID_GRADE { get; set; }
        [System.Reflection.Obfuscation(Exclude = true)]
        public Guid ID_GRADEITEM { get; set; }
        [System.Reflection.Obfuscation(Exclude = true)]
        public String DESCRICAO_GRADEITEM { get; set; }

        /// <summary>
        /// Pickers and list controls that call ToString show DESCRICAO, not DESCRICAO_GRADEITEM.
        /// </summary>
        public override string ToString()
        {
            // Mostrar lista de itens
            return DESCRICAO;
        }
    }

    /// <summary>
    /// Pairs a stock location id with its description, and ToString returns that description for
    /// display in lists.
    /// </summary>
    public class ProdutoEstoqueLoc
    {
        [System.Reflection.Obfuscation(Exclude = true)]
        public Guid ESTOQUELOC_ID { get; set; }
        [System.Reflection.Obfuscation(Exclude = true)]
        public String DESCRICAO { get; set; }

        public override string ToString()
        {
            // Mostrar lista
            return DESCRICAO;
        }
    }
}
