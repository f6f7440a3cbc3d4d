/*
 * Shows a product's photos as a master-detail page whose menu and detail pages are built for the
 * same product; TrocaProduto switches both to another product.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using commerce.Util;
using commerce.Controls;
using SQLite;
using commerce.Infrastructure.SQLite;

namespace commerce.Pages.Produtos
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class Produto_FotoPage : MasterDetailPage
  {
    public Produto_FotoPage(Guid PRODUTO_ID)
    {
      InitializeComponent();

      Master = new Produto_FotoMenuPage(PRODUTO_ID);
      Detail = new Produto_FotoDetailPage(PRODUTO_ID);
    }

    private void MENU_ToolbarItem_OnClick(object sender, EventArgs e)
    {
      IsPresented = !IsPresented;
    }

    public void TrocaProduto(Guid PRODUTO_ID)
    {
      ((Produto_FotoMenuPage)Master).TrocaProduto(PRODUTO_ID);
      // Loads the data into a new view model and replaces the detail page's BindingContext, so its
      // bindings refresh for the new product.
      var data = new ViewModels.ProdutoPageViewModel(PRODUTO_ID);
      data.CarregaDados(PRODUTO_ID);
      ((Produto_FotoDetailPage)Detail).BindingContext = data;
    }
  }
}
