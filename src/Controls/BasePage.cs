/*
 * Base page that keeps its own list of toolbar items, copies only the visible ones into the
 * platform toolbar, and passes page lifecycle and navigation events to a bound ViewModels.Base.
 * The page's own ToolbarItems collection is the source of truth. Any change to that list, or to an
 * item's visibility, rebuilds or patches base.ToolbarItems and then raises ToolbarChanged. The
 * ShowOkCommand and ShowCancelCommand properties, or the matching flags of the view model, add or
 * remove ready-made Ok and Cancel items in that list. The collection handler is attached only in
 * OnPropertyChanged, so items added before then are copied over by the rebuild it starts.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using commerce.DB;
using commerce.Resources;
using commerce.ViewModels;
using Xamarin.Forms;

namespace commerce.Controls
{
    public class BasePage : ContentPage
    {
        /// <summary>
        /// OnShowOkCommandChanged is registered as the property-changed callback, so the Ok item
        /// follows every change of the value.
        /// </summary>
        public static readonly BindableProperty ShowOkCommandProperty = BindableProperty.Create(aka.bje.NL(), typeof(bool), typeof(BasePage), false, BindingMode.OneWay, null, OnShowOkCommandChanged
                    );
        /// <summary>
        /// Here the callback sits in the propertyChanging slot of BindableProperty.Create, so it
        /// runs before the new value is stored. It reads only newValue, so the effect on the item
        /// list matches the Ok case.
        /// </summary>
        public static readonly BindableProperty ShowCancelCommandProperty = BindableProperty.Create(aka.bje.Nl(), typeof(bool), typeof(BasePage), false, BindingMode.OneWay, null, null, OnShowCancelCommandChanged);

        public bool ShowOkCommand
        {
            get => (bool)base.GetValue(ShowOkCommandProperty);
            set => base.SetValue(ShowOkCommandProperty, value);
        }

        public bool ShowCancelCommand
        {
            get => (bool)base.GetValue(ShowCancelCommandProperty);
            set => base.SetValue(ShowCancelCommandProperty, value);
        }

        /// <summary>
        /// Raised with null event args after each full rebuild and after each visibility patch of
        /// the platform toolbar.
        /// </summary>
        public event EventHandler ToolbarChanged;

        private ObservableCollection<ToolbarItem> _toolbarItems = new ObservableCollection<ToolbarItem>();

        /// <summary>
        /// Hides Page.ToolbarItems: code that uses this property edits this list, and only its
        /// visible items reach base.ToolbarItems.
        /// </summary>
        public ObservableCollection<ToolbarItem> ToolbarItems
        {
            get => _toolbarItems;
            protected set => _toolbarItems = value;
        }

        /// <summary>
        /// Created on demand by OnShowCancelCommandChanged and set back to null when hidden, so
        /// null means the item is not in the list.
        /// </summary>
        protected ToolbarItem CancelCommand { get; private set; }

        /// <summary>
        /// Created on demand by OnShowOkCommandChanged and set back to null when hidden, so null
        /// means the item is not in the list.
        /// </summary>
        protected ToolbarItem OkCommand { get; private set; }

        /// <summary>
        /// On true, the Ok item is built once and added to the own list unless it is already there.
        /// Adding it raises CollectionChanged, which starts a rebuild once the handler is attached.
        /// On false, the item is removed and dropped, so the next true builds a new item with a new
        /// binding.
        /// </summary>
        private static void OnShowOkCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = bindable as BasePage;
            var addFlag = (bool)newValue;
            if (addFlag)
            {
                if (page.OkCommand == null)
                {
                    page.OkCommand = new ToolbarItem()
                    {
                        Text = AppResources.Ok,
                        Icon = (FileImageSource)aka.bje.ae(),
                        Order = ToolbarItemOrder.Primary,
                        Priority = 99
                    };
                    // Binds the item's Command through the path from aka.bje.Nj(), resolved
                    // against the page's BindingContext.
                    page.OkCommand.SetBinding(MenuItem.CommandProperty, aka.bje.Nj());
                }
                if (!page.ToolbarItems.Contains(page.OkCommand))
                    page.ToolbarItems.Add(page.OkCommand);
            }
            else
            {
                if (page.OkCommand == null)
                    return;
                if (page.ToolbarItems.Contains(page.OkCommand))
                    page.ToolbarItems.Remove(page.OkCommand);
                page.OkCommand = null;
            }
        }

        /// <summary>
        /// Follows the same pattern as the Ok callback, with Priority 98, IsLeftItem set and the
        /// command bound through aka.bje.NK().
        /// </summary>
        private static void OnShowCancelCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = bindable as BasePage;
            if ((bool)newValue)
            {
                if (page.CancelCommand == null)
                {
                    page.CancelCommand = new ToolbarItem()
                    {
                        Text = AppResources.Cancelar,
                        Icon = (FileImageSource)aka.bje.ad(),
                        Order = ToolbarItemOrder.Primary,
                        Priority = 98,
                        IsLeftItem = true,
                        IsVisible = true
                    };
                    page.CancelCommand.SetBinding(MenuItem.CommandProperty, aka.bje.NK());
                }
                if (!page.ToolbarItems.Contains(page.CancelCommand))
                    page.ToolbarItems.Add(page.CancelCommand);
            }
            else
            {
                if (page.CancelCommand == null)
                    return;
                if (page.ToolbarItems.Contains(page.CancelCommand))
                    page.ToolbarItems.Remove(page.CancelCommand);
                page.CancelCommand = null;
            }
        }

        private ObservableCollection<ToolbarItem> leftToolbarItems;
        public ObservableCollection<ToolbarItem> LeftToolbarItems
        {
            get => leftToolbarItems; set => leftToolbarItems = value;
        }

        public BasePage()
        {
            LeftToolbarItems = new ObservableCollection<ToolbarItem>();
        }
        /// <summary>
        /// True for a visible item not yet in the platform list, which keeps an item from being
        /// added twice.
        /// </summary>
        private bool IsAdded(ToolbarItem item)
        {
            return item.IsVisible == true && !base.ToolbarItems.Contains(item);
        }

        /// <summary>
        /// True for a hidden item that is still in the platform list.
        /// </summary>
        private bool IsRemoved(ToolbarItem item)
        {
            return item.IsVisible == false && base.ToolbarItems.Contains(item);
        }

        /// <summary>
        /// Held weakly, so the page does not keep its NavigationPage alive; OnNavigationPagebPopped
        /// uses it to unsubscribe.
        /// </summary>
        protected WeakReference<NavigationPage> NavPage;

        /// <summary>
        /// When the name equals aka.bje.DA() or aka.bje.Nk(), the collection handler is detached
        /// and then attached again. This leaves exactly one subscription on whatever list
        /// ToolbarItems holds now, and the toolbar is then rebuilt. Any other name changes nothing
        /// here.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == aka.bje.DA())
            {

                this.ToolbarItems.CollectionChanged -= this.OnToolbarCollectionChanged;
                this.ToolbarItems.CollectionChanged += this.OnToolbarCollectionChanged;

                this.InitializeToollBar();
            }
            else if (propertyName == aka.bje.Nk())
            {

                this.ToolbarItems.CollectionChanged -= this.OnToolbarCollectionChanged;
                this.ToolbarItems.CollectionChanged += this.OnToolbarCollectionChanged;

                this.InitializeToollBar();
            }
        }
        private void InitializeToollBar()
        {
            // Full rebuild: clearing first means the platform list ends up with each visible own
            // item once, in list order. For example, own items [Ok visible, Edit hidden] give a
            // platform toolbar of [Ok].
            base.ToolbarItems.Clear();

            foreach (ToolbarItem item in this.ToolbarItems)
            {
                // Detaching before the final attach leaves each item with a single visibility
                // handler, however many rebuilds run.
                item.PropertyChanged -= this.OnToolbarPropertyChanged;
            }

            // ToList fixes the selection before the loop changes base.ToolbarItems, which IsAdded
            // reads.
            foreach (ToolbarItem item in this.ToolbarItems.Where(this.IsAdded).ToList())
            {
                base.ToolbarItems.Add(item);
            }

            foreach (ToolbarItem item in this.ToolbarItems.Where(this.IsRemoved).ToList())
            {
                base.ToolbarItems.Remove(item);
            }

            foreach (ToolbarItem item in this.ToolbarItems)
            {
                item.PropertyChanged += this.OnToolbarPropertyChanged;
            }
            //调用 toolbar 改变事件
            this.ToolbarChanged?.Invoke(this, null);
        }
        /// <summary>
        /// Any add, remove or replace in the own list leads to a full rebuild rather than a patch.
        /// </summary>
        private void OnToolbarCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.InitializeToollBar();
        }
        /// <summary>
        /// When an item's property named by aka.bje.dr() changes, only that item is added to or
        /// removed from the platform list. ToolbarChanged is raised even when nothing moved.
        /// </summary>
        private void OnToolbarPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == aka.bje.dr())
            {
                var item = sender as ToolbarItem;
                if (item.IsVisible == false && base.ToolbarItems.Contains(item))
                {
                    base.ToolbarItems.Remove(item);

                }
                else if (item.IsVisible == true && !base.ToolbarItems.Contains(item))
                {
                    base.ToolbarItems.Add(item);
                }
                //调用 toolbar 改变事件
                this.ToolbarChanged?.Invoke(this, null);
            }
        }

        #region OnBindingContextChanged, OnAppearing, OnDisappearing, OnBackButtonPressed, NavPage

        /// <summary>
        /// The view model's ShowToolbarOkCommand and ShowToolbarCancelCommand flags add the items
        /// by calling the callbacks directly with true. The ShowOkCommand and ShowCancelCommand
        /// values stay unchanged, and a false flag never removes an item.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(base.BindingContext is ViewModels.Base vm))
                return;
            if (vm.ShowToolbarOkCommand && this.OkCommand == null)
                OnShowOkCommandChanged(this, null, vm.ShowToolbarOkCommand);
            if (vm.ShowToolbarCancelCommand && this.CancelCommand == null)
                OnShowCancelCommandChanged(this, null, vm.ShowToolbarCancelCommand);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Only a NavigationPage parent is tracked; for any other parent, NavPage keeps its
            // previous value.
            if (!(base.Parent is NavigationPage navPage))
                return;
            NavPage = new WeakReference<NavigationPage>(navPage);
            // Removing before adding keeps a single subscription if the parent is set again.
            navPage.Popped -= OnNavigationPagebPopped;
            navPage.Pushed -= OnNavigationPagebPushed;
            navPage.Popped += OnNavigationPagebPopped;
            navPage.Pushed += OnNavigationPagebPushed;
        }

        /// <summary>
        /// Pushed and Popped fire for every page on that navigation stack, so only events for this
        /// page reach the view model.
        /// </summary>
        void OnNavigationPagebPushed(object sender, NavigationEventArgs e)
        {
            if (e.Page == this)
            {
                (base.BindingContext as ViewModels.Base)?.OnPushed(sender, e);
            }
        }

        void OnNavigationPagebPopped(object sender, NavigationEventArgs e)
        {
            if (e.Page == this)
            {
                (base.BindingContext as ViewModels.Base)?.OnPopped(sender, e);
                // Once this page is popped, its handlers are removed from the navigation page; if
                // that page has already been collected, nothing is done.
                if (NavPage != null && NavPage.TryGetTarget(out var navPage))
                {
                    navPage.Popped -= OnNavigationPagebPopped;
                    navPage.Pushed -= OnNavigationPagebPushed;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (base.BindingContext as ViewModels.Base)?.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (base.BindingContext as ViewModels.Base)?.OnDisappearing();
        }

        /// <summary>
        /// Without a ViewModels.Base binding context, the null result falls back to the default
        /// handling; otherwise the view model's answer is returned as is.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return (base.BindingContext as ViewModels.Base)?.OnBackButtonPressed(this, new EventArgs()) ??
                   base.OnBackButtonPressed();
        }

        #endregion

        #region Tap lock

        public struct TapLockedVars
        {
            public bool Locked;
        }

        private TapLockedVars __tapLockedVars;

        /// <summary>
        /// Sets the lock and returns true only when it was free. A second call returns false until
        /// ReleaseTapLock runs, so a tap handler can ignore taps while one is in progress.
        /// </summary>
        protected bool AcquireTapLock()
        {
            if (!__tapLockedVars.Locked)
            {
                return (__tapLockedVars.Locked = true);
            }
            return false;
        }

        /// <summary>
        /// Must follow each successful AcquireTapLock, or every later acquire returns false.
        /// </summary>
        protected void ReleaseTapLock()
        {
            __tapLockedVars.Locked = false;
        }

        #endregion

    }
}
