/*
 * Shows a product list in a MultiView and opens a product's tab page when one is tapped, passing
 * that product's PRODUTO_ID. Both construction and each appearance close any open favorites
 * instance.
 */
using System;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using commerce.Infrastructure;

using commerce.Controls;
using commerce.Extensions;
using commerce.ViewModels;
using commerce.ViewModels.Services;
using Syncfusion.Data;
using Plugin.ExternalMaps;
using commerce.Common;


namespace commerce.Pages.Produtos
{
    public partial class ProdutosPage : BasePage
    {
        public MultiView mView { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (FavoritosExtensions.Aberto)
                FavoritosExtensions.DisposeInstance();
        }

        public ProdutosPage()
        {
            InitializeComponent();

            mView = MultiView;


            if (FavoritosExtensions.Aberto)
                FavoritosExtensions.DisposeInstance();
        }


        private async void MultiView_ItemTapped(object sender, commerce.Infrastructure.EventArgs<object> e)
        {
            // The tap lock stops rapid repeat taps from starting more than one navigation; it is
            // released only after the awaited push returns.
            if (AcquireTapLock())
            {
                var produtoLst = MultiView.SelectedItem as ProdutoLst;
                // When the selection is not a ProdutoLst, nothing is pushed but the lock is still
                // released.
                if (produtoLst != null)
                {
                    await DependencyService.Get<INavigationService>().PushAsync(PageName.ProdutoTabPage, produtoLst.PRODUTO_ID, true);
                }
                ReleaseTapLock();
            }
        }
    }
}
