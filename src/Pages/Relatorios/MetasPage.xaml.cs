using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace commerce.Pages.Relatorios
{
    /// <summary>
    /// Metas page
    /// </summary>
    public partial class MetasPage : Controls.BasePage
    {
        /// <summary>
        /// Metas page
        /// </summary>
        public MetasPage()
        {
            InitializeComponent();

            // Taps and double taps both pass the row data to the view model with the same key.
            dataGrid.GridDoubleTapped += DataGrid_GridDoubleTapped;
            dataGrid.GridTapped += DataGrid_GridTapped;
        }

        /// <summary>
        /// called when binding context was changed
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            //If the columns need to be static
            if (BindingContext is ViewModels.Relatorios.Metas.Metas @class && @class.Columns != null && @class.Columns.Count > 0)
            {
                // Auto-generation is turned off before adding columns so the grid builds no
                // columns of its own from Items. Clear drops columns left by an earlier binding
                // context.
                dataGrid.AutoGenerateColumns = false;
                dataGrid.Columns.Clear();

                foreach (GridColumn column in @class.Columns)
                    dataGrid.Columns.Add(column);
                // Returning here skips the auto-generating handler, so the configured list is the
                // only source of columns.
                return;
            }

            //Prevent auto genreted column
            dataGrid.AutoGeneratingColumn += GridAutoGeneratingColumns;
        }

        /// <summary>
        /// Called when user has double tap item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DataGrid_GridDoubleTapped(object sender, GridDoubleTappedEventArgs e)
        { 
            (BindingContext as ViewModels.Relatorios.Metas.Metas)
                ?.ItemDoubleTapped(e.RowData, "_381");
        }

        /// <summary>
        /// Called when user has tap item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DataGrid_GridTapped(object sender, GridTappedEventArgs e)
        {
            (BindingContext as ViewModels.Relatorios.Metas.Metas)
                ?.ItemTapped(e.RowData, "_381");
        }

        /// <summary>
        /// called when a column is auto generated
        /// </summary>
        void GridAutoGeneratingColumns(object sender, AutoGeneratingColumnEventArgs e)
        {
            // Without a Metas binding context there is nothing to match against, so the generated
            // column is kept unchanged.
            if (!(BindingContext is ViewModels.Relatorios.Metas.Metas @class))
                return;

            // Columns are matched by MappingName. A match replaces the generated column with the
            // configured one, and a column with no match is cancelled, so only configured columns
            // are shown.
            var column = @class.Columns.Find(t => t.MappingName == e.Column.MappingName);

            if (column != null)
                e.Column = column;
            else
                e.Cancel = true;
        }
    }
}
