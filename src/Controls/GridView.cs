/*
 * Rebuilds every item view from ItemsSource whenever the source, the template or Columns changes,
 * or when the source raises CollectionChanged. SourceChanged moves that subscription from the old
 * source to the new one. A source without INotifyCollectionChanged is drawn only when one of the
 * properties is set.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using commerce.Infrastructure;
using Xamarin.Forms;

namespace commerce.Controls
{
    /// <summary>
    /// Shows the items of ItemsSource through ItemTemplate, Columns cells per row. A tap selects
    /// the item (ItemSelected) and reports it (ItemTapped).
    /// </summary>
    public class GridView : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(GridView), null, propertyChanged: (b, o, n) => ((GridView)b).SourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(GridView), null, propertyChanged: (b, o, n) => ((GridView)b).Fill());
        /// <summary>
        /// Columns defaults to 2; Fill treats any value below 1 as 1.
        /// </summary>
        public static readonly BindableProperty ColumnsProperty = BindableProperty.Create(nameof(Columns), typeof(int), typeof(GridView), 2, propertyChanged: (b, o, n) => ((GridView)b).Fill());

        readonly Grid grid = new Grid();

        public GridView()
        {
            Content = grid;
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int Columns { get => (int)GetValue(ColumnsProperty); set => SetValue(ColumnsProperty, value); }

        public event EventHandler<EventArgs<object>> ItemSelected;
        public event EventHandler<EventArgs<object>> ItemTapped;

        void SourceChanged(INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
        {
            if (oldSource != null) oldSource.CollectionChanged -= OnCollectionChanged;
            if (newSource != null) newSource.CollectionChanged += OnCollectionChanged;
            Fill();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Fill();

        void Fill()
        {
            // Each fill starts from an empty grid, discarding the previous views and their tap
            // handlers. A change to one item rebuilds them all.
            grid.Children.Clear();
            if (ItemsSource == null)
                return;
            var columns = Math.Max(1, Columns);
            int i = 0;
            foreach (var item in ItemsSource)
            {
                var content = ItemTemplate?.CreateContent();
                // A template may yield a View or a ViewCell, whose View is used. With no template,
                // or any other content, a Label shows the item's text.
                var view = content as View ?? (content as Xamarin.Forms.ViewCell)?.View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                var tap = new TapGestureRecognizer();
                // The item captured here is the one this view shows. ItemSelected is raised before
                // ItemTapped.
                tap.Tapped += (s, e) =>
                {
                    ItemSelected?.Invoke(this, new EventArgs<object>(item));
                    ItemTapped?.Invoke(this, new EventArgs<object>(item));
                };
                view.GestureRecognizers.Add(tap);
                // Items fill the grid row by row: with 3 columns, index 7 goes to column 1 of row
                // 2.
                grid.Children.Add(view, i % columns, i / columns);
                i++;
            }
        }
    }
}
