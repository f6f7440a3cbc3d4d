/*
 * Shows each element of ItemsSource as a view built from ItemTemplate. The views are stacked in a
 * StackLayout, which is the scroll view's only content. Setting ItemsSource or ItemTemplate
 * rebuilds every child through Fill, and so does any change raised by a source that implements
 * INotifyCollectionChanged. ListOrientation sets both the stack's direction and the scroll
 * direction, so the two stay the same. Taps are wired to each child and pass that child's item to
 * SelectedCommand.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace commerce.Controls
{
    /// <summary>
    /// Scrolling strip of ItemsSource shown through ItemTemplate, laid out along ListOrientation.
    /// A tap on an item runs SelectedCommand with that item.
    /// </summary>
    public class XScrollView : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(XScrollView), null, propertyChanged: (b, o, n) => ((XScrollView)b).SourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(XScrollView), null, propertyChanged: (b, o, n) => ((XScrollView)b).Fill());
        public static readonly BindableProperty ListOrientationProperty = BindableProperty.Create(nameof(ListOrientation), typeof(StackOrientation), typeof(XScrollView), StackOrientation.Vertical, propertyChanged: (b, o, n) => ((XScrollView)b).SetOrientation((StackOrientation)n));
        public static readonly BindableProperty SelectedCommandProperty = BindableProperty.Create(nameof(SelectedCommand), typeof(ICommand), typeof(XScrollView));

        readonly StackLayout stack = new StackLayout();

        public XScrollView()
        {
            Content = stack;
            // The property-changed callback runs only when the value changes, so the default
            // orientation is applied here once.
            SetOrientation(ListOrientation);
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public StackOrientation ListOrientation { get => (StackOrientation)GetValue(ListOrientationProperty); set => SetValue(ListOrientationProperty, value); }
        public ICommand SelectedCommand { get => (ICommand)GetValue(SelectedCommandProperty); set => SetValue(SelectedCommandProperty, value); }

        void SetOrientation(StackOrientation orientation)
        {
            stack.Orientation = orientation;
            Orientation = orientation == StackOrientation.Horizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical;
        }

        void SourceChanged(INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
        {
            // Unsubscribing keeps a replaced collection from still rebuilding this view. A source
            // without change notification is shown only as it was when it was set.
            if (oldSource != null) oldSource.CollectionChanged -= OnCollectionChanged;
            if (newSource != null) newSource.CollectionChanged += OnCollectionChanged;
            Fill();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Fill();

        void Fill()
        {
            // Every call throws away all children and builds new ones, so adding a single item
            // still rebuilds the whole list.
            stack.Children.Clear();
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                var content = ItemTemplate?.CreateContent();
                // A template that yields a View is used as it is, and one that yields a ViewCell
                // gives its View. With no template or other content, the item's ToString text goes
                // in a Label, and nothing is shown when the item is null.
                var view = content as View ?? (content as Xamarin.Forms.ViewCell)?.View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    // SelectedCommand is read at tap time, so a command bound after Fill still
                    // applies. CanExecute gets the same item that Execute receives.
                    if (SelectedCommand?.CanExecute(item) == true)
                        SelectedCommand.Execute(item);
                };
                view.GestureRecognizers.Add(tap);
                stack.Children.Add(view);
            }
        }
    }
}
