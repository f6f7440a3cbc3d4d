/*
 * Report page that lists one client's history for one product in a data grid and filters it by
 * search-bar text. Typed text is stored in the view model's FilterText, then FilerRecords is
 * reinstalled as the grid view's filter and refreshed.
 */
using System;
using commerce.ViewModels.Relatorios;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Predicate = System.Predicate<object>;

namespace commerce.Pages.Relatorios
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class Relatorio_HistoricoDeProdutosPage : ContentPage
  {
    private vm_Relatorio_HistoricoDeProdutosPage vmRelatorio;
    public Relatorio_HistoricoDeProdutosPage(Guid CLIENTE_ID, Guid PRODUTO_ID)
    {
      InitializeComponent();
      vmRelatorio = new vm_Relatorio_HistoricoDeProdutosPage();
      vmRelatorio.CarregarTabelaInfoProd(CLIENTE_ID, PRODUTO_ID, dgHistoricoProdutos);

      // The filter is applied only once the grid has a view to filter.
      if (dgHistoricoProdutos.View != null)
      { 
        dgHistoricoProdutos.View.Filter = new Predicate(vmRelatorio.FilerRecords);
        dgHistoricoProdutos.View.RefreshFilter();
      }
    }

    void searchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
    {
      // Null text resets FilterText to empty and returns before OnFilterChanged, so the grid is
      // not refreshed on this path.
      if (e.NewTextValue == null)
      {
        vmRelatorio.FilterText = String.Empty;
        return;
      }

      vmRelatorio.FilterText = e.NewTextValue;
      OnFilterChanged();
    }

    private void OnFilterChanged()
    {
      if (dgHistoricoProdutos.View != null)
      {
        dgHistoricoProdutos.View.Filter = new Predicate(vmRelatorio.FilerRecords);
        dgHistoricoProdutos.View.RefreshFilter();
      }
    }
  }
}
