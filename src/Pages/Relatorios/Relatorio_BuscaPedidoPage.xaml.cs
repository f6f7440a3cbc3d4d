using commerce.Controls;
using commerce.Services;
using commerce.ViewModels;
using commerce.ViewModels.Relatorios;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Relatorios
{
    public partial class Relatorio_BuscaPedidoPage : BasePage
    {
        public Relatorio_BuscaPedidoPage()
        {
            InitializeComponent();
            dataGrid.GridDoubleTapped += DataGrid_GridDoubleTapped;
            dataGrid.GridTapped += DataGrid_GridTapped;
        }

        void DataGrid_GridDoubleTapped(object sender, GridDoubleTappedEventArgs e) => (BindingContext as BaseRelatorioDataGrid)?.ItemDoubleTapped(e.RowData, "G");

        void DataGrid_GridTapped(object sender, GridTappedEventArgs e) => (BindingContext as BaseRelatorioDataGrid)?.ItemTapped(e.RowData, "G");

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var viewmodel = BindingContext as BaseRelatorioDataGrid;

            // A non-empty column list fully replaces the grid's current columns, so
            // auto-generation is switched off first.
            if (viewmodel?.Columns != null && viewmodel?.Columns?.Count > 0)
            {
                dataGrid.AutoGenerateColumns = false;

                dataGrid.Columns.Clear();

                foreach (var item in viewmodel.Columns)
                    dataGrid.Columns.Add(item);          
            }
            else
            {
                // This branch also runs when the binding context is not a BaseRelatorioDataGrid,
                // and in that case the handler keeps generated columns unchanged.
                dataGrid.AutoGeneratingColumn += GridAutoGeneratingColumns;
            }



            // Summary rows are replaced only when the view model has at least one; otherwise the
            // grid's existing rows stay.
            if (viewmodel?.SummaryRows?.Count > 0)
            {
                dataGrid.TableSummaryRows.Clear();
                foreach (var item in viewmodel.SummaryRows)
                    dataGrid.TableSummaryRows.Add(item);
            }
        }

        void GridAutoGeneratingColumns(object sender, AutoGeneratingColumnEventArgs e)
        {
            // A non-null but empty Columns list makes Find return null for every column, so all
            // generated columns are cancelled.
            if (BindingContext is BaseRelatorioDataGrid viewmodel && viewmodel.Columns != null)
            {
                var col = viewmodel.Columns.Find(t => t.MappingName == e.Column.MappingName);
                if (col != null)
                    e.Column = col;
                else
                    e.Cancel = true;
            }
        }
    }
}
