// Stand-in for Syncfusion.SfDataGrid.XForms (SfDataGrid): a Xamarin.Forms view that keeps the grid's
// settings and columns, a filtered view of its items, and builds columns from the item type when
// AutoGenerateColumns is on. Written from the callers in src; there is no drawing here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Syncfusion.Data;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public enum ColumnSizer { None, Star, SizeToCells, SizeToHeader, LastColumnFill, Auto }

    /// <summary>
    /// SelectionMode here has only None and Multiple, while Syncfusion's enum also has Single and
    /// SingleDeselect.
    /// </summary>
    public enum SelectionMode { None, Multiple }

    /// <summary>Reset (the default) replaces only the columns generated before; ResetAll clears every column first.</summary>
    public enum AutoGenerateColumnsMode { Reset, None, ResetAll }

    public class SfDataGrid : View
    {
        static BindableProperty P<T>(string name, T value = default, BindingMode mode = BindingMode.OneWay,
            BindableProperty.BindingPropertyChangedDelegate changed = null) =>
            BindableProperty.Create(name, typeof(T), typeof(SfDataGrid), value, mode, propertyChanged: changed);

        public static readonly BindableProperty ItemsSourceProperty =
            P<object>(nameof(ItemsSource), changed: (b, o, n) => ((SfDataGrid)b).OnItemsSourceChanged());
        public static readonly BindableProperty ColumnSizerProperty = P(nameof(ColumnSizer), ColumnSizer.None);
        public static readonly BindableProperty AutoGenerateColumnsProperty =
            P(nameof(AutoGenerateColumns), true, changed: (b, o, n) => ((SfDataGrid)b).GenerateColumns());
        public static readonly BindableProperty AutoGenerateColumnsModeProperty =
            P(nameof(AutoGenerateColumnsMode), AutoGenerateColumnsMode.Reset);
        public static readonly BindableProperty SelectionModeProperty = P(nameof(SelectionMode), SelectionMode.None);
        public static readonly BindableProperty CurrentItemProperty = P<object>(nameof(CurrentItem), mode: BindingMode.TwoWay);
        public static readonly BindableProperty ShowRowHeaderProperty = P(nameof(ShowRowHeader), false);
        public static readonly BindableProperty AllowSortingProperty = P(nameof(AllowSorting), false);
        public static readonly BindableProperty AllowResizingColumnProperty = P(nameof(AllowResizingColumn), false);
        public static readonly BindableProperty AllowDraggingColumnProperty = P(nameof(AllowDraggingColumn), false);
        public static readonly BindableProperty DefaultColumnWidthProperty = P(nameof(DefaultColumnWidth), 100d);
        public static readonly BindableProperty GroupCaptionTextFormatProperty = P<string>(nameof(GroupCaptionTextFormat));

        readonly HashSet<GridColumn> generated = new HashSet<GridColumn>();

        public SfDataGrid()
        {
            Columns.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (GridColumn column in e.NewItems)
                        SetInheritedBindingContext(column, BindingContext);
            };
        }

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public ColumnSizer ColumnSizer { get => (ColumnSizer)GetValue(ColumnSizerProperty); set => SetValue(ColumnSizerProperty, value); }
        public bool AutoGenerateColumns { get => (bool)GetValue(AutoGenerateColumnsProperty); set => SetValue(AutoGenerateColumnsProperty, value); }
        public AutoGenerateColumnsMode AutoGenerateColumnsMode
        {
            get => (AutoGenerateColumnsMode)GetValue(AutoGenerateColumnsModeProperty);
            set => SetValue(AutoGenerateColumnsModeProperty, value);
        }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public bool ShowRowHeader { get => (bool)GetValue(ShowRowHeaderProperty); set => SetValue(ShowRowHeaderProperty, value); }
        public bool AllowSorting { get => (bool)GetValue(AllowSortingProperty); set => SetValue(AllowSortingProperty, value); }
        public bool AllowResizingColumn { get => (bool)GetValue(AllowResizingColumnProperty); set => SetValue(AllowResizingColumnProperty, value); }
        public bool AllowDraggingColumn { get => (bool)GetValue(AllowDraggingColumnProperty); set => SetValue(AllowDraggingColumnProperty, value); }
        public double DefaultColumnWidth { get => (double)GetValue(DefaultColumnWidthProperty); set => SetValue(DefaultColumnWidthProperty, value); }
        public string GroupCaptionTextFormat { get => (string)GetValue(GroupCaptionTextFormatProperty); set => SetValue(GroupCaptionTextFormatProperty, value); }

        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();
        public ObservableCollection<GroupColumnDescription> GroupColumnDescriptions { get; } = new ObservableCollection<GroupColumnDescription>();
        public ObservableCollection<GridTableSummaryRow> TableSummaryRows { get; } = new ObservableCollection<GridTableSummaryRow>();

        /// <summary>The items of ItemsSource that pass the view's Filter; null while there is no ItemsSource.</summary>
        public RecordsView View { get; private set; }

#pragma warning disable CS0067 // raised by a touch on a row, which only the phone can make
        public event EventHandler<GridTappedEventArgs> GridTapped;
        public event EventHandler<GridDoubleTappedEventArgs> GridDoubleTapped;
#pragma warning restore CS0067
        public event EventHandler<AutoGeneratingColumnEventArgs> AutoGeneratingColumn;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var column in Columns)
                SetInheritedBindingContext(column, BindingContext);
        }

        void OnItemsSourceChanged()
        {
            View = ItemsSource is IEnumerable items ? new RecordsView(items) : null;
            GenerateColumns();
        }

        /// <summary>One column per public property of the item type, each offered to AutoGeneratingColumn,
        /// which may swap it or cancel it; properties that a kept column already maps are skipped.</summary>
        void GenerateColumns()
        {
            var mode = AutoGenerateColumnsMode;
            if (!AutoGenerateColumns || mode == AutoGenerateColumnsMode.None || !(ItemsSource is IEnumerable items))
                return;
            foreach (var old in Columns.Where(c => mode == AutoGenerateColumnsMode.ResetAll || generated.Contains(c)).ToList())
                Columns.Remove(old);
            generated.Clear();
            var type = ItemType(items);
            if (type == null)
                return;
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0 || Columns.Any(c => c.MappingName == p.Name))
                    continue;
                var e = new AutoGeneratingColumnEventArgs(NewColumn(p));
                AutoGeneratingColumn?.Invoke(this, e);
                if (e.Cancel || e.Column == null)
                    continue;
                generated.Add(e.Column);
                Columns.Add(e.Column);
            }
        }

        static Type ItemType(IEnumerable items)
        {
            var t = items.GetType();
            var seq = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? t
                : t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            var item = seq?.GetGenericArguments()[0];
            if (item == null || item == typeof(object) || item.IsInterface)
                item = items.Cast<object>().FirstOrDefault(o => o != null)?.GetType() ?? item;
            return item;
        }

        static GridColumn NewColumn(PropertyInfo p)
        {
            var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            GridColumn column = t == typeof(DateTime) ? new GridDateTimeColumn()
                : (t.IsPrimitive && t != typeof(bool) && t != typeof(char)) || t == typeof(decimal) ? new GridNumericColumn()
                : typeof(ImageSource).IsAssignableFrom(t) ? new GridImageColumn()
                : (GridColumn)new GridTextColumn();
            column.MappingName = column.HeaderText = p.Name;
            return column;
        }
    }

    public class GridTappedEventArgs : EventArgs
    {
        public GridTappedEventArgs(object rowData) => RowData = rowData;

        public object RowData { get; }
    }

    public class GridDoubleTappedEventArgs : GridTappedEventArgs
    {
        public GridDoubleTappedEventArgs(object rowData) : base(rowData) { }
    }

    public class AutoGeneratingColumnEventArgs : System.ComponentModel.CancelEventArgs
    {
        public AutoGeneratingColumnEventArgs(GridColumn column) => Column = column;

        /// <summary>The column to add; a handler may put another in its place.</summary>
        public GridColumn Column { get; set; }
    }
}
