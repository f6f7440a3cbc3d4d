/*
 * Shows favourite products in a MultiView and handles two actions from it. The filter menu item
 * copies the current filter into a new filter view model, opens it as a modal page and, if a
 * result comes back, replaces the filter's Dictionary with it. Tapping a product opens its photo
 * detail page, and any Guid that page returns is passed to the favourites view model's
 * _AddFavoritoCommand.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Infrastructure;

using ViewModel = commerce.ViewModels.Favoritos.FavoritoEdicao;
using ViewModelAux = commerce.ViewModels.ProdutoPageViewModel;
using Dependencies = commerce.Common.PageName;

namespace commerce.Pages.Produtos
{
    public partial class ProdutosFavoritos : ContentPage
    {
        #region Property

        public Controls.MultiView mView { get; set; }

        #endregion Property

        #region Constructor

        public ProdutosFavoritos()
        {
            InitializeComponent();
            // Exposes the MultiView control declared in the XAML, which becomes available only
            // after InitializeComponent runs.
            mView = MultiView;
        }

        private async void FiltroMenuItem_OnClicked(object sender, EventArgs e)
        {
            ViewModel vm = (ViewModel)BindingContext;

            var pesq = vm.Produtos.Filtro;

            // Copies each field of the current filter, except the tenth argument, which is always
            // false.
            var mFiltro = new commerce.ViewModels.Produtos.ProdutosFiltro(pesq.Estoque, pesq.Repres, pesq.Grupo, pesq.Subgrupo, pesq.GrupoEspecial, pesq.Kit, pesq.Genero, pesq.Linha, pesq.AgruparPorCodigoAlt, false, pesq.Favorito, pesq.PerfilCliente, pesq.CaixaAberta, pesq.Operacao, pesq.Marca, pesq.Preco, pesq.PrecoIntervalo, pesq.Colecao);
            mFiltro.PERFILCLIENTEIsVisible = true;

            await DependencyService.Get<ViewModels.Services.INavigationService>().PushModalAsync(Dependencies.ProdutosFiltroPage, mFiltro, true);

            // Waits for the modal page to finish; null leaves the current filter unchanged.
            var filtro = await mFiltro.Result();

            if (filtro != null)
                vm.Produtos.Filtro.Dictionary = filtro;
        }

        private async void MultiView_ItemTapped(object sender, Infrastructure.EventArgs<object> e)
        {
            if (MultiView.SelectedItem != null)
            {
                // Stops a second detail page from being pushed when that page is already on top,
                // such as after a repeated tap.
                if (Navigation.NavigationStack.Last() is Produto_FotoDetailPage _) return;

                var vmAtual = BindingContext as ViewModel;
                var pId = ((ViewModels.ProdutoLst)MultiView.SelectedItem).PRODUTO_ID;
                var vm = new ViewModelAux(pId);
                vm.CarregaDados(pId);

                var pageFoto = new Produto_FotoDetailPage(pId);
                pageFoto.BindingContext = vm;
                await ((App)Application.Current).PushAsync(pageFoto);

                // Any non-null result must be a boxed Guid, or the cast below throws.
                var result = await vm.Result();
                if (result != null)
                    vmAtual._AddFavoritoCommand(((Guid)result));
            }
        }

        #endregion Constructor
    }
}
