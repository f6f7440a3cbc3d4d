using commerce.Controls;
using commerce.ViewModels.Relatorios;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Relatorios
{
    public partial class Relatorio_DataGrid : BasePage
    {
        public Relatorio_DataGrid()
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

            if (viewmodel != null && viewmodel.Columns != null && viewmodel.Columns.Count > 0)
            {
                // Auto-generation is turned off before the view model's columns replace the grid's
                // current set.
                dataGrid.AutoGenerateColumns = false;

                dataGrid.Columns.Clear();

                foreach (var item in viewmodel.Columns)
                    dataGrid.Columns.Add(item);
            }
            else
            {
                // The handler is attached again each time this branch runs, including when the
                // binding context is null or of another type.
                dataGrid.AutoGeneratingColumn += GridAutoGeneratingColumns;
            }
        }

        void GridAutoGeneratingColumns(object sender, AutoGeneratingColumnEventArgs e)
        {
            if (BindingContext is BaseRelatorioDataGrid viewmodel && viewmodel.Columns != null)
            {
                // Generated columns are matched by MappingName, and one with no match is
                // cancelled. When the context is not a BaseRelatorioDataGrid or Columns is null,
                // the generated column is kept as is.
                var col = viewmodel.Columns.Find(t => t.MappingName == e.Column.MappingName);
                if (col != null)
                    e.Column = col;
                else
                    e.Cancel = true;
            }
        }


    }
}
