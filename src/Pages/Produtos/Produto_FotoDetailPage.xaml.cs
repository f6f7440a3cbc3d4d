/*
 * Shows one product as a zoomable photo with stock and price grids, plus a side menu that fades
 * info panels in and out. The constructor loads the product through SetProduto, which reuses one
 * view model and builds the menu only on the first call, wiring the menu's visibility events to
 * the panels. The previous and next buttons search the navigation stack from the top for a listing
 * whose MultiView has a selected item. They ask that listing for the neighbouring product ID and
 * load it into the topmost page. A width change resets the zoomed image.
 */
using System;
using System.Linq;
using commerce.Controls;
using commerce.Controls.Xaml;
using commerce.Infrastructure;
using commerce.Pages.Pedidos;
using commerce.ViewModels;
using Xamarin.Forms;

namespace commerce.Pages.Produtos
{
    public partial class Produto_FotoDetailPage
    {
        /// <summary>
        /// Last allocated width, read by OnSizeAllocated to tell a real width change from a repeat
        /// allocation.
        /// </summary>
        double _width;
        public Produto_FotoPage_MenuControl Menu;
        private PinchToZoomContainer pinchimg;

        public Produto_FotoDetailPage(System.Guid ProdutoID)
        {
            InitializeComponent();
            // Kept in a field so OnSizeAllocated can reset the zoom without looking up the named
            // element.
            pinchimg = PinchtoZoomImg;
            _width = Width;
            SetProduto(ProdutoID);
        }

        private void MENUHideableToolbarItem_OnClicked(object sender, System.EventArgs e)
        {
            Menu.IsVisible = !Menu.IsVisible;
        }

        public void SetProduto(System.Guid ProdutoID)
        {
            // After the first call the view model already exists, so only CarregaDados runs with
            // the new ID.
            var vm = this.BindingContext as ProdutoPageViewModel;
            if (vm == null)
            {
                this.BindingContext = vm = new ProdutoPageViewModel(ProdutoID);
            }
            vm.CarregaDados(ProdutoID);
            // The menu is built once, for the first product shown. Later SetProduto calls from the
            // previous and next buttons keep the same menu and switch it to the new product.
            Menu?.TrocaProduto(vm.Produto.PRODUTO_ID);
            if (Menu == null)
            {
                Menu = new Produto_FotoPage_MenuControl(vm.Produto.PRODUTO_ID)
                {
                    IsVisible = false,
                    WidthRequest = 300
                };
                // Each menu event carries a bool, and StackLayoutFadeto turns it into the named
                // panel's opacity.
                Menu.CORESIsVisibleUpdated += (s, e) => StackLayoutFadeto(Cores, e);
                Menu.GRADESIsVisibleUpdated += (s, e) => StackLayoutFadeto(Grade, e);
                Menu.ESTOQUESIsVisibleUpdated += (s, e) => StackLayoutFadeto(Estoque, e);
                Menu.PRECOSIsVisibleUpdated += (s, e) => StackLayoutFadeto(Preco, e);
                Menu.PSUGERIDOIsVisibleUpdated += (s, e) => StackLayoutFadeto(PSugerido, e);
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    // With All flags the rectangle is proportional: x=1 pins the menu to the right
                    // edge, and here it takes 80% of the width and the full height.
                    AbsoluteLayout.SetLayoutBounds(Menu, new Rectangle(1, 1, .8, 1));
                }
                else
                {
                    // On larger screens it is 20% wide and 70% high. y=.3 puts its top at
                    // .3×(1−.7)=9% of the page height.
                    AbsoluteLayout.SetLayoutBounds(Menu, new Rectangle(1, .3, .2, .7));
                }
                AbsoluteLayout.SetLayoutFlags(Menu, AbsoluteLayoutFlags.All);
                // A panel starts visible only if the menu flag and the user setting (default true)
                // are both true.
                StackLayoutFadeto(Preco, new EventArgs<bool>(Menu.mbMostrarPRECOS && Util.UserConfig.Instance.getBoolean(commerce.Util.Constants.Config.MostrarPrecos, true)));
                StackLayoutFadeto(Estoque, new EventArgs<bool>(Menu.mbMostrarESTOQUE && Util.UserConfig.Instance.getBoolean(commerce.Util.Constants.Config.MostrarEstoque, true)));
                StackLayoutFadeto(Cores, new EventArgs<bool>(Menu.mbMostrarCORES && Util.UserConfig.Instance.getBoolean(commerce.Util.Constants.Config.MostrarCores, true)));
                StackLayoutFadeto(Grade, new EventArgs<bool>(Menu.mbMostrarGRADE && Util.UserConfig.Instance.getBoolean(commerce.Util.Constants.Config.MostrarGrades, true)));
                StackLayoutFadeto(PSugerido, new EventArgs<bool>(Menu.mbMostrarPSUGERIDO && Util.UserConfig.Instance.getBoolean(commerce.Util.Constants.Config.MostrarPrecoSugerido, true)));
                // The menu and its toolbar button appear only if at least one flag is set.
                // Otherwise Menu exists but is never added to the layout.
                if (Menu.mbMostrarCORES ||
                    Menu.mbMostrarESTOQUE ||
                    Menu.mbMostrarGENERO ||
                    Menu.mbMostrarGRADE ||
                    Menu.mbMostrarLINHA ||
                    Menu.mbMostrarMARCA ||
                    Menu.mbMostrarPRECOS ||
                    Menu.mbMostrarPSUGERIDO)
                {
                    MENUHideableToolbarItem.IsVisible = true;
                    Abslayout.Children.Add(Menu);
                }
            }
            // The grids are rebound on every call, after CarregaDados has loaded the current
            // product.
            EstoqueGrid.ItemsSource = vm.LISTA_ESTOQUE;
            PrecoGrid.ItemsSource = vm.LISTA_PRECO;
        }

        /// <summary>
        /// Panels are never removed from layout; only their opacity changes, to .7 when shown and 0
        /// when hidden. Senders that are not a StackLayout are ignored.
        /// </summary>
        private void StackLayoutFadeto(object sender, EventArgs<bool> e)
        {
            var control = sender as StackLayout;
            if (sender is StackLayout)
                control.FadeTo(e.Value ? .7 : 0d);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            double oldWidth = this._width;
            base.OnSizeAllocated(width, height);
            this._width = width;

            // Only a width change, such as a rotation, resets the image. A height-only change or a
            // repeat allocation keeps the current zoom.
            if (object.Equals(oldWidth, width))
                return;
            pinchimg.Origem();
        }

        private void Next_OnClicked(object sender, System.EventArgs e)
        {
            NextBeforeProd();
        }

        private void Before_OnClicked(object sender, System.EventArgs e)
        {
            NextBeforeProd(true);
        }

        /// <summary>
        /// bBefore true moves to the previous product. The scan stops at the first page whose
        /// MoveProduto returns true; return and break have the same effect here.
        /// </summary>
        private void NextBeforeProd(bool bBefore = false)
        {
            var list = this.Navigation.NavigationStack;
            for (int i = (list.Count - 1); i > -1; i--)
            {
                var item = list[i];
                if (item is ProdutosPage)
                {
                    if (MoveProduto((item as ProdutosPage).mView, bBefore))
                        return;
                }
                else if (item is ProdutosFavoritos)
                {
                    if (MoveProduto((item as ProdutosFavoritos).mView, bBefore))
                        return;
                }
                else if (item is PedidoListaPrecosPageT)
                {
                    var view = (item as PedidoListaPrecosPageT).Content.FindByName<PedidoListaPrecos_ListagemProdutos>("StackProdutos").mView;
                    if (MoveProduto(view, bBefore))
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true whenever the listing has a selection, even with no neighbour. For example,
        /// at the last item NextAndBeforeProduto gives an empty Guid, nothing loads, and the search
        /// still stops.
        /// </summary>
        private bool MoveProduto(MultiView control, bool bBefore)
        {
            var blret = false;
            if (control != null && control.SelectedItem != null)
            {
                Guid guid = control.NextAndBeforeProduto(((ProdutoLst)control.SelectedItem).PRODUTO_ID, bBefore);
                if (guid != default(Guid))
                {
                    // The product is loaded into the top of the stack, which can be this page or a
                    // ProdutoTabPage.
                    if (this.Navigation.NavigationStack.Last() is Produto_FotoDetailPage)
                    {
                        ((Produto_FotoDetailPage)this.Navigation.NavigationStack.Last()).SetProduto(guid);
                    }
                    else if (this.Navigation.NavigationStack.Last() is ProdutoTabPage)
                    {
                        ((ProdutoTabPage)this.Navigation.NavigationStack.Last()).TrocaInfoGeralProduto(guid,true);
                    }
                }
                blret = true;
            }
            return blret;
        }
    }
}
