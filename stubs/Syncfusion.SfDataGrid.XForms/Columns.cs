// Stand-in for Syncfusion.SfDataGrid.XForms: the grid's columns, cell, grouping and summary rows
// (settings only, as the callers in src set them).
using System.Collections.ObjectModel;
using Syncfusion.Data;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    /// <summary>
    /// Position here has only Top, while Syncfusion's enum also has Bottom, for a summary row below
    /// the records.
    /// </summary>
    public enum Position { Top }

    public class GridColumn : BindableObject
    {
        static BindableProperty P<T>(string name, T value = default) =>
            BindableProperty.Create(name, typeof(T), typeof(GridColumn), value);

        public static readonly BindableProperty MappingNameProperty = P<string>(nameof(MappingName));
        public static readonly BindableProperty HeaderTextProperty = P<string>(nameof(HeaderText));
        public static readonly BindableProperty WidthProperty = P(nameof(Width), double.NaN);
        public static readonly BindableProperty MinimumWidthProperty = P(nameof(MinimumWidth), double.NaN);
        public static readonly BindableProperty MaximumWidthProperty = P(nameof(MaximumWidth), double.NaN);
        public static readonly BindableProperty FormatProperty = P<string>(nameof(Format));
        public static readonly BindableProperty CellStyleProperty = P<Style>(nameof(CellStyle));
        public static readonly BindableProperty TextAlignmentProperty = P(nameof(TextAlignment), TextAlignment.Start);
        public static readonly BindableProperty ColumnSizerProperty = P(nameof(ColumnSizer), ColumnSizer.None);
        public static readonly BindableProperty LineBreakModeProperty = P(nameof(LineBreakMode), LineBreakMode.NoWrap);
        public static readonly BindableProperty IsHiddenProperty = P(nameof(IsHidden), false);
        public static readonly BindableProperty RecordFontProperty = P<string>(nameof(RecordFont));
        public static readonly BindableProperty PaddingProperty = P(nameof(Padding), default(Thickness));

        public string MappingName { get => (string)GetValue(MappingNameProperty); set => SetValue(MappingNameProperty, value); }
        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        /// <summary>NaN: the grid's DefaultColumnWidth and ColumnSizer decide.</summary>
        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public double MinimumWidth { get => (double)GetValue(MinimumWidthProperty); set => SetValue(MinimumWidthProperty, value); }
        public double MaximumWidth { get => (double)GetValue(MaximumWidthProperty); set => SetValue(MaximumWidthProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Style CellStyle { get => (Style)GetValue(CellStyleProperty); set => SetValue(CellStyleProperty, value); }
        public TextAlignment TextAlignment { get => (TextAlignment)GetValue(TextAlignmentProperty); set => SetValue(TextAlignmentProperty, value); }
        /// <summary>None: the grid's ColumnSizer applies.</summary>
        public ColumnSizer ColumnSizer { get => (ColumnSizer)GetValue(ColumnSizerProperty); set => SetValue(ColumnSizerProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public bool IsHidden { get => (bool)GetValue(IsHiddenProperty); set => SetValue(IsHiddenProperty, value); }
        public string RecordFont { get => (string)GetValue(RecordFontProperty); set => SetValue(RecordFontProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    /// <summary>
    /// The typed columns here differ from GridColumn only in their class, while Syncfusion's show
    /// their cells by data type, such as an image in a GridImageColumn.
    /// </summary>
    public class GridTextColumn : GridColumn { }

    public class GridNumericColumn : GridColumn { }

    public class GridDateTimeColumn : GridColumn { }

    public class GridImageColumn : GridColumn { }

    /// <summary>A cell of the grid; column CellStyles target it.</summary>
    public class GridCell : View { }

    public class GroupColumnDescription
    {
        public string ColumnName { get; set; }

        /// <summary>Turns a record into its group key.</summary>
        public IValueConverter Converter { get; set; }
    }

    public class GridTableSummaryRow
    {
        /// <summary>Text of the row; {Name} places the value of the summary column of that Name.</summary>
        public string Title { get; set; }
        public bool ShowSummaryInRow { get; set; }
        public Position Position { get; set; }
        public ObservableCollection<ISummaryColumn> SummaryColumns { get; set; } = new ObservableCollection<ISummaryColumn>();
    }

    public class GridSummaryColumn : ISummaryColumn
    {
        public string Name { get; set; }
        public string MappingName { get; set; }
        public string Format { get; set; }
        public SummaryType SummaryType { get; set; }
    }
}
