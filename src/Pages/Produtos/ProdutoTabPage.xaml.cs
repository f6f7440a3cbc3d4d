/*
 * Builds a tabbed page for one product and can switch it to another product while keeping the
 * existing tabs. Flags read from terminal configuration decide which optional tabs are created.
 * Each refresh either reuses a matching tab or replaces it in place, so tabs are never duplicated.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Util;
using commerce.Terminal;

namespace commerce.Pages.Produtos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProdutoTabPage : TabbedPage
    {
        public ProdutoTabPage(Guid produtoId)
        {
            // Must run first so that any children declared in XAML exist before the lookups below.
            InitializeComponent();

            this.TrocaInfoGeralProduto(produtoId);
        }

        /// <summary>
        /// Tabs are added in this order on the first call: photo, details, prices, stock. Later
        /// calls keep their positions.
        /// </summary>
        public void TrocaInfoGeralProduto(Guid PRODUTO_ID, bool bLimpaImagem = true)
        {
            // Flags are read again on every call. Indices 3, 1 and 4 control the photo, prices and
            // stock tabs. The details tab is always present.
            ConfigBooleanArray configBooleanArray = TerminalParams.Instance.getBooleanArray(aka.bje.gP());

            if (configBooleanArray[3])
            {
                // Passing false leaves any existing photo tab unchanged, still showing the
                // previous product.
                if (bLimpaImagem == true)
                {
                    Produto_FotoDetailPage produtoPageFotosPage = (Produto_FotoDetailPage)this.Children.FirstOrDefault(w => w is Produto_FotoDetailPage);
                    
                    if(produtoPageFotosPage != null)
                    {
                        produtoPageFotosPage.SetProduto(PRODUTO_ID);
                    }
                    else
                    {
                        this.Children.Add(new Produto_FotoDetailPage(PRODUTO_ID));
                    }
                }
            }

            Produto_DetalhesPage produtoPageDetalhesPage = (Produto_DetalhesPage)this.Children.FirstOrDefault(w => w is Produto_DetalhesPage);
            if (produtoPageDetalhesPage != null)
            {
                // Inserting the new page at the old index keeps the tab order stable.
                var index = this.Children.IndexOf(produtoPageDetalhesPage);
                this.Children.Remove(produtoPageDetalhesPage);
                this.Children.Insert(index, new Produto_DetalhesPage(PRODUTO_ID));
            }
            else
            {
                this.Children.Add(new Produto_DetalhesPage(PRODUTO_ID));
            }

            if (configBooleanArray[1] == true)
            {

                // Unlike the other tabs, the prices page is reused rather than recreated.
                ProdutoTabPrecosPage produtoPagePrecosPage = (ProdutoTabPrecosPage)this.Children.FirstOrDefault(w => w is ProdutoTabPrecosPage);
                if(produtoPagePrecosPage == null)
                {
                    produtoPagePrecosPage = new ProdutoTabPrecosPage();
                    this.Children.Add(produtoPagePrecosPage);
                }

                // Only the binding context changes, which is enough to show the new product's
                // prices.
                produtoPagePrecosPage.BindingContext = new ProdutosPrecosViewModel(PRODUTO_ID);
            }

            if (configBooleanArray[4])
            {
                Produto_EstoquesPage produtoPageEstoquesPage = (Produto_EstoquesPage)this.Children.FirstOrDefault(w => w is Produto_EstoquesPage);
                if (produtoPageEstoquesPage != null)
                {
                    var index = this.Children.IndexOf(produtoPageEstoquesPage);
                    this.Children.Remove(produtoPageEstoquesPage);
                    this.Children.Insert(index, new Produto_EstoquesPage(PRODUTO_ID));
                }
                else
                {
                    this.Children.Add(new Produto_EstoquesPage(PRODUTO_ID));
                }
            }

        }

        /// <summary>
        /// Only Produto_FotoDetailPage children are rebound here. All other tabs keep their current
        /// product.
        /// </summary>
        public void TrocaProduto(Guid produtoId)
        {
            foreach (var i in this.Children)
            {
                if (i is Produto_FotoDetailPage)
                {
                    ViewModels.ProdutoPageViewModel produtoFotoDetailViewModel = new ViewModels.ProdutoPageViewModel(produtoId);

                    ((Produto_FotoDetailPage)i).BindingContext = produtoFotoDetailViewModel;
                }
            }
        }

    }
}
