/*
 * Keeps two shadow collections, Children and ToolbarItems, that callers fill, and copies into the
 * inherited TabbedPage collections only the pages and toolbar items whose IsVisible is true.
 * Syncing is wired up when the binding context changes: OnBindingContextChanged raises a
 * ToolbarChanged property change, and OnPropertyChanged then hooks the collection and IsVisible
 * handlers and runs a full sync of both lists. Appearing, disappearing, push, pop and back-button
 * events are passed to the binding context when it is a Base. The ToolbarChanged event fires after
 * toolbar syncs and on every tab switch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using commerce.Resources;
using commerce.ViewModels;
using Xamarin.Forms;

namespace commerce.Controls
{
    public class BaseTabbedPage : TabbedPage
    {
        private ToolbarItem cancelCommand;
        private ToolbarItem okCommand;
        /// <summary>
        /// Backing delegate for the ToolbarChanged event; it is invoked with null EventArgs after
        /// each toolbar sync, each toolbar IsVisible change and each current tab change.
        /// </summary>
        private EventHandler toolbarChanged;
        /// <summary>
        /// Held weakly so this page does not keep its navigation parent alive; set in OnParentSet
        /// and used only to unhook the push and pop handlers once this page is popped.
        /// </summary>
        protected WeakReference<NavigationPage> NavPage;

        protected ToolbarItem CancelCommand
        {
            get { return cancelCommand; }
            private set { cancelCommand = value; }
        }

        protected ToolbarItem OkCommand
        {
            get { return okCommand; }
            private set { okCommand = value; }
        }

        /// <summary>
        /// Shadow list that callers add items to; base.ToolbarItems receives only its visible
        /// items, and a collection swapped in through the setter is only hooked on the next binding
        /// context change.
        /// </summary>
        private ObservableCollection<ToolbarItem> toolbarItems = new ObservableCollection<ToolbarItem>();

        public ObservableCollection<ToolbarItem> ToolbarItems
        {
            get => toolbarItems;
            protected set => toolbarItems = value;
        }

        public event EventHandler ToolbarChanged
        {
            add => toolbarChanged += value;
            remove => toolbarChanged -= value;
        }

        /// <summary>
        /// Hides TabbedPage.Children: callers add pages here, and only pages with IsVisible true
        /// are copied into base.Children, which is what the tab bar shows.
        /// </summary>
        private ObservableCollection<Page> children = new ObservableCollection<Page>();

        public new ObservableCollection<Page> Children
        {
            get => children;
            protected set => children = value;
        }

        /// <summary>
        /// Full page sync, also run after every Children change; subscribing each page's
        /// PropertyChanged right after unsubscribing it keeps a page from getting the handler twice
        /// when this runs repeatedly.
        /// </summary>
        private void AddMissingChildren()
        {
            // Iterates through the list to add back any pages that were meant to be visible
            foreach (Page _ in Children.Where(CanBeAdded).ToList())
            {
                // Appends to the end, so unlike HandleChildPropertyChanged this does not place the
                // page at its position among the visible pages.
                base.Children.Add(_);
            }
            // ToList takes a snapshot of the matches so base.Children can be changed while
            // looping.
            foreach (Page _ in Children.Where(CanBeRemoved).ToList())
            {
                base.Children.Remove(_);
            }

            foreach (var _ in Children)
            {
                _.PropertyChanged -= HandleChildPropertyChanged;
                _.PropertyChanged += HandleChildPropertyChanged;
            }
        }
        
        /// <summary>
        /// A removed page is unhooked and dropped from base.Children only if it is no longer in
        /// Children, since a Replace or Move can report a page that is still present; the full sync
        /// then handles added pages.
        /// </summary>
        private void HandleChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Page _ in e.OldItems)
                {
                    if (!Children.Contains(_))
                    {
                        _.PropertyChanged -= HandleChildPropertyChanged;
                        base.Children.Remove(_);
                    }
                }
            }
            AddMissingChildren();
        }

        private void HandleChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Page.IsVisible))
            {
                var _ = sender as Page;
                if (!_.IsVisible && base.Children.Contains(_))
                {
                    base.Children.Remove(_);
                }
                else if (_.IsVisible && !base.Children.Contains(_))
                {
                    // Inserts at the number of pages ahead of it in Children that are currently
                    // shown, so tab order follows Children. Example: Children is [A, B, C, D] with
                    // B hidden and D becoming visible; Take(3) gives A, B, C, of which A and C are
                    // shown, so D goes in at index 2.
                    base.Children.Insert(Children.Take(Children.IndexOf(_)).Count(base.Children.Contains), _);
                }
            }
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            // Lets listeners refresh the toolbar for the newly selected tab.
            toolbarChanged?.Invoke(this, null);
        }

        /// <summary>
        /// The Ok and Cancel items take their Command and IsVisible by binding paths resolved
        /// against the binding context, so they only act once a view model with those properties is
        /// set; they start in the shadow list and reach base.ToolbarItems at the first sync.
        /// </summary>
        public BaseTabbedPage() : base()
        {
            OkCommand = new ToolbarItem
            {
                Text = AppResources.Ok,
                Icon = "ok.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 99
            };
            OkCommand.SetBinding(MenuItem.CommandProperty, nameof(Base.OkCommand));
            OkCommand.SetBinding(ToolbarItem.IsVisibleProperty, nameof(Base.ShowToolbarOkCommand));
            ToolbarItems.Add(OkCommand);

            CancelCommand = new ToolbarItem
            {
                Text = AppResources.Cancelar,
                Icon = "cancel_up.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 98,
                IsLeftItem = true
            };
            CancelCommand.SetBinding(MenuItem.CommandProperty, nameof(Base.CancelCommand));
            CancelCommand.SetBinding(ToolbarItem.IsVisibleProperty, nameof(Base.ShowToolbarCancelCommand));
            ToolbarItems.Add(CancelCommand);

        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Syncing starts when a property named ToolbarChanged is raised, which the page does
            // once its view model is set (as BasePage sets up its toolbar from the view model).
            if (propertyName == nameof(ToolbarChanged))
            {
                // Each handler is removed before being added so repeated binding context changes
                // leave one subscription per collection.
                ToolbarItems.CollectionChanged -= HandleCollectionChanged;
                ToolbarItems.CollectionChanged += HandleCollectionChanged;
                // Items added before the hook raised no CollectionChanged the handler could see,
                // so an immediate full sync picks them up.
                HandleCollectionChanged();

                Children.CollectionChanged -= HandleChildrenCollectionChanged;
                Children.CollectionChanged += HandleChildrenCollectionChanged;
                AddMissingChildren();
            }
        }

        /// <summary>
        /// Full toolbar sync: hooks IsVisible tracking on every item, copies visible items into
        /// base.ToolbarItems, removes hidden ones, then raises ToolbarChanged.
        /// </summary>
        private void HandleCollectionChanged()
        {
            foreach (var _ in ToolbarItems)
            {
                _.PropertyChanged -= HandleCollectionChanged;
                _.PropertyChanged += HandleCollectionChanged;
            }

            foreach (ToolbarItem _ in ToolbarItems.Where(CanBeAdded).ToList())
            {
                // Appends, so items made visible here land after those already in
                // base.ToolbarItems.
                base.ToolbarItems.Add(_);
            }
            foreach (ToolbarItem _ in ToolbarItems.Where(CanBeRemoved).ToList())
            {
                base.ToolbarItems.Remove(_);
            }
            toolbarChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Same pattern as HandleChildrenCollectionChanged: removed items leave base.ToolbarItems
        /// only when no longer in the shadow list, then the full sync runs.
        /// </summary>
        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (ToolbarItem _ in e.OldItems)
                {
                    if (!ToolbarItems.Contains(_))
                    {
                        _.PropertyChanged -= HandleCollectionChanged;
                        base.ToolbarItems.Remove(_);
                    }
                }
            }
            HandleCollectionChanged();
        }

        /// <summary>
        /// Only IsVisible changes matter; nameof(Page.IsVisible) yields the same "IsVisible" name
        /// that ToolbarItem raises. A newly shown item is appended, and ToolbarChanged fires
        /// whether or not base.ToolbarItems changed.
        /// </summary>
        private void HandleCollectionChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(Page.IsVisible))
            {
                ToolbarItem _ = sender as ToolbarItem;
                if (!_.IsVisible && base.ToolbarItems.Contains(_))
                {
                    base.ToolbarItems.Remove(_);
                }
                else if (_.IsVisible && !base.ToolbarItems.Contains(_))
                {
                    base.ToolbarItems.Add(_);
                }
                toolbarChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Each binding context change re-runs the hook-and-sync path in OnPropertyChanged.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // After the base has handed the view model to the toolbar items shown so far.
            OnPropertyChanged(nameof(ToolbarChanged));
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent is NavigationPage)
            {
                NavigationPage nav = Parent as NavigationPage;
                NavPage = new WeakReference<NavigationPage>(nav);

                // Handlers are removed before being added so setting the same navigation parent
                // again does not subscribe twice.
                nav.Popped -= HandlePagePopped;
                nav.Pushed -= HandlePagePushed;
                nav.Popped += HandlePagePopped;
                nav.Pushed += HandlePagePushed;
            }
        }

        /// <summary>
        /// The navigation page raises Pushed and Popped for every page on its stack, so both
        /// handlers act only when the page is this one.
        /// </summary>
        private void HandlePagePushed(object sender, NavigationEventArgs e)
        {
            if(e.Page == this)
            {
                (BindingContext as Base)?.OnPushed(sender, e);
            }
        }

        private void HandlePagePopped(object sender, NavigationEventArgs e)
        {
            if (e.Page == this)
            {
                (BindingContext as Base)?.OnPopped(sender, e);

                // After this page is popped the navigation page stops holding it through these
                // event delegates.
                if (NavPage != null && NavPage.TryGetTarget(out NavigationPage nav))
                {
                    nav.Popped -= HandlePagePopped;
                    nav.Pushed -= HandlePagePushed;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as Base)?.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as Base)?.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // The bool? cast lets a missing or non-Base binding context give null, which falls
            // back to the default back handling; otherwise the view model's answer decides.
            return (bool?)(BindingContext as Base)?.OnBackButtonPressed(this, new EventArgs()) ?? base.OnBackButtonPressed();
        }

        public struct TapLockedVars
        {
            public bool Locked;
        }


        TapLockedVars TapLocked;

        /// <summary>
        /// Guards against repeated taps: returns true and sets Locked only when it was clear, false
        /// while it is held, so callers must call ReleaseTapLock or every later acquire fails.
        /// </summary>
        protected bool AcquireTapLock()
        {
            if (!TapLocked.Locked)
            {
                // The assignment inside the condition sets the lock and evaluates to true, so this
                // branch returns true.
                if ((TapLocked.Locked = true))
                    return TapLocked.Locked;
            }

            return false;
        }

        protected void ReleaseTapLock()
        {
            TapLocked.Locked = false;
        }

        /// <summary>
        /// The sync predicates: a page or item is added when visible and absent from the base
        /// collection, removed when hidden and present, and otherwise left alone.
        /// </summary>
        bool CanBeAdded(Page page)
        {
            return page.IsVisible && !base.Children.Contains(page);
        }

        bool CanBeRemoved(Page page)
        {
            return !page.IsVisible && base.Children.Contains(page);
        }

        bool CanBeAdded(ToolbarItem _)
        {
            return _.IsVisible && !base.ToolbarItems.Contains(_);
        }

        bool CanBeRemoved(ToolbarItem _)
        {
            return !_.IsVisible && base.ToolbarItems.Contains(_);
        }
    }
}
