/*
 * Xamarin.Forms page that has its favorites view model reload the favorites every time the page
 * appears.
 */
using Xamarin.Forms;

namespace commerce.Pages.Produtos
{
    public partial class ProdutosListagemFavoritos : ContentPage
    {
        public ProdutosListagemFavoritos()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If BindingContext is unset or of another type, the null-conditional call skips loading.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

			(BindingContext as commerce.ViewModels.Produtos.ProdutoListaFavorito)?.CarregarFavoritos();
        }
    }
}
