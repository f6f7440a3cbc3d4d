/*
 * Runs a modal pick-list page that shows objects of any type as text/detail rows read by
 * reflection, filters them as the user types, and hands the choice back through a task. A caller
 * builds it from a Type (rows are queried from the database) or from a ready list, then calls
 * Result, which loads the rows, pushes the modal page and returns a task. Taps, the OK and Cancel
 * toolbar actions and the back button all end in ResultsClose, which pops the modal and completes
 * that task once. Single-select mode returns one Value; multi-select mode returns the Values of
 * all checked rows.
 */
using commerce.Common;
namespace commerce.ViewModels.Sistema {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using Infrastructure.Mvvm;
    using Syncfusion.Data.Extensions;
    using Util;
    using Xamarin.Forms;

    public class BuscaPage : Base
    {
        private PropertyInfo _tableValueTextProperty;
        private PropertyInfo _tableValueDetailProperty;
        private Type _objectType;
        private bool _isMultiSelect;
        private bool _showNone;
        private string _noneLabel;
        private IList _selectedItemSource;
        private IList<Item> _itemSearchSource;
        private IList<Item> _itemSource;
        private Item _selectedItem;
        private string _search;
        private Command _searchCommand;
        private Command _selectAllCommand;
        private readonly string _propTextKey;
        private readonly string _propDetailKey;
        private readonly IList _selectedItemList;

        public bool IsMultiSelect
        {
            get => _isMultiSelect;
            set => _isMultiSelect = value;
        }

        /// <summary>
        /// Setting a non-empty label turns on the extra "none" row that TabelaValuesInit puts at
        /// the top in single-select mode; an empty or null label turns it off.
        /// </summary>
        public string NoneLabel
        {
            get { return _noneLabel; }
            set
            {
                if (SetProperty(ref _noneLabel, value))
                    _showNone = !string.IsNullOrEmpty(value);
            }
        }

        internal IList CustomSource
        {
            get => _selectedItemSource;
            set => _selectedItemSource = value;
        }

        public IList<Item> ItemSource
        {
            get => _itemSource;
            set => SetProperty(ref _itemSource, value);
        }

        /// <summary>
        /// In single-select mode a tap closes the page with that row. In multi-select mode it flips
        /// the row's check and then resets the selection to null, so the same row can be tapped
        /// again; the nested null assignment stops at the null check.
        /// </summary>
        public Item SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (!SetProperty(ref _selectedItem, value))
                    return;
                if (_selectedItem == null)
                    return;
                if (IsMultiSelect == false)
                {
                    ResultsClose(SelectedItem);
                    return;
                }

                SelectedItem.IsChecked = !SelectedItem.IsChecked;
                SelectedItem = null;
            }
        }

        public string Search
        {
            get { return _search; }
            set
            {
                if (SetProperty(ref _search, value)) SearchBox();
            }
        }

        public Command SearchCommand
        {
            get { return _searchCommand; }
            set { _searchCommand = value; }
        }

        /// <summary>
        /// An empty search restores the full list. Otherwise each Select stamps a tier number onto
        /// the shared Item objects: 0 for Text starting with the search, 1 for Detail starting with
        /// it, and, only for searches longer than two characters, 2 and 3 for a match later in Text
        /// or Detail. The list is then sorted by Ordem, Text, Detail. For example, "ab" finds only
        /// prefix matches, while "abc" also finds "xabc". Case is ignored, and rows with null Text
        /// or Detail never match on that field.
        /// </summary>
        private void SearchBox()
        {
            if (string.IsNullOrEmpty(Search))
            {
                ItemSource = _itemSearchSource;
                return;
            }

            var zeroBegins = _itemSearchSource.Where(d => d.Text?.IndexOf(Search,
                        StringComparison.OrdinalIgnoreCase) == 0)
                    .Select(h => h.SetOrder(0))
                .Union(_itemSearchSource.Where(d => d.Detail?.IndexOf(Search,
                        StringComparison.OrdinalIgnoreCase) == 0)
                    .Select(h => h.SetOrder(1)))
                .Union(_itemSearchSource.Where(d => Search.Length > 2
                        && d.Text?.IndexOf(Search,
                            StringComparison.OrdinalIgnoreCase) > 0)
                    .Select(h => h.SetOrder(2)))
                .Union(_itemSearchSource.Where(d => Search.Length > 2
                        && d.Detail?.IndexOf(Search,
                            StringComparison.OrdinalIgnoreCase) > 0)
                    .Select(h =>
                        h.SetOrder(3)));

            ItemSource = zeroBegins
                .OrderBy(h => h.Ordem).ThenBy(h => h.Text)
                .ThenBy(h => h.Detail)
                .ToList();
        }

        public Command SelectAllCommand
        {
            get { return _selectAllCommand; }
            set { _selectAllCommand = value; }
        }

        /// <summary>
        /// Toggles the whole visible (filtered) list: if any row is unchecked, all rows become
        /// checked; only when every row is already checked are they all cleared.
        /// </summary>
        private void SelectAll()
        {
            if (ItemSource.Any(d => d.IsChecked == false))
                ItemSource.Where(d => d.IsChecked == false)
                    .ForEach(h => h.IsChecked = true);
            else
                ItemSource.Where(d => d.IsChecked)
                    .ForEach(h => h.IsChecked = false);
        }

        /// <summary>
        /// Completed by ResultsClose and handed out by Result; the page is closed once per
        /// instance.
        /// </summary>
        private readonly TaskCompletionSource<object> _taskCompletionSource =
            new TaskCompletionSource<object>();

        /// <summary>
        /// Shared setup for both public constructors: wires the commands to SelectAll and SearchBox
        /// and keeps the property names used later to read each row's text and detail.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantBaseConstructorCall")]
        private BuscaPage(string propTextKey, string propDetailKey = "")
        {
            SelectAllCommand = new Command(SelectAll);
            SearchCommand = new Command(SearchBox);
            _propTextKey = propTextKey;
            _propDetailKey = propDetailKey;
        }

        /// <summary>
        /// Rows will be loaded from the database table named after this type when Result is called.
        /// </summary>
        public BuscaPage(Type type, string textProperty,
            string detailProperty = "") : this(textProperty, detailProperty)
        {
            _objectType = type;
        }

        /// <summary>
        /// Uses the given list as the rows; selectedList marks which of them start checked in
        /// multi-select mode.
        /// </summary>
        public BuscaPage(IList itemSource, string textProperty,
            string detailProperty = "",
            IList selectedList = null) : this(textProperty, detailProperty)
        {
            CustomSource = itemSource ?? throw new ArgumentNullException(
                               nameof(itemSource));
            _selectedItemList = selectedList;
        }

        /// <summary>
        /// Passes the full loaded list, not the filtered one, so checked rows hidden by the current
        /// search still count. In single-select mode the list is not an Item, so the result is "".
        /// </summary>
        protected override void Toolbar_OkCommand(object args)
        {
            if (AcquireTapLock() == false)
                return;
            ResultsClose(_itemSearchSource);
        }

        /// <summary>
        /// Closes with no value, so the awaiting caller gets null.
        /// </summary>
        protected override void Toolbar_CancelCommand(object args)
        {
            if (AcquireTapLock() == false)
                return;
            ResultsClose();
        }

        /// <summary>
        /// Sends the hardware back button through the cancel path and returns true.
        /// </summary>
        internal override bool? OnBackButtonPressed(object sender,
            EventArgs args)
        {
            Toolbar_CancelCommand(null);
            return true;
        }

        /// <summary>
        /// Does nothing once the task has a result. The result is set only after the modal pop
        /// finishes. A null returnValue yields null; a single Item yields its Value, or "" when
        /// Value is null, as for the "none" row; a list yields the Values of its checked rows.
        /// </summary>
        private void ResultsClose(object returnValue = null)
        {
            if (_taskCompletionSource.Task.Status ==
                TaskStatus.RanToCompletion)
                return;
            var dialog = AppCenterNavigation.PopModalAsync();
            dialog.ContinueWith(
                _ =>
                {
                    if (returnValue == null)
                    {
                        _taskCompletionSource.SetResult(null);
                        return;
                    }

                    if (IsMultiSelect == false)
                    {
                        _taskCompletionSource.SetResult(
                            (returnValue as Item)?.Value ?? "");
                    }
                    else
                    {
                        var result = (from checkedItem in
                                (IList<Item>) returnValue
                                where checkedItem.IsChecked
                                select Convert.ChangeType(checkedItem.Value,
                                    checkedItem.Value.GetType()))
                            .ToList();
                        _taskCompletionSource.SetResult(result);
                    }
                });
        }

        /// <summary>
        /// TabelaValuesInit is not awaited here, so the page is pushed while rows are still loading
        /// and shows them when ItemSource changes.
        /// </summary>
        public Task<object> Result()
        {
            TabelaValuesInit();
            AppCenterNavigation.PushModalAsync(PageName.BuscaPage, this,
                true);
            return _taskCompletionSource.Task;
        }

        /// <summary>
        /// Without a given list, a Type is required and the rows are queried for it; with a list,
        /// its element type is taken from the first generic argument, so the list must be a generic
        /// collection.
        /// </summary>
        private async Task TabelaValuesInit()
        {
            if (CustomSource == null)
            {
                if (_objectType == null)
                    throw new ArgumentException(
                        "You did not provide any Type or Collection");

                CustomSource = await Database.GetAsyncConnection(false).QueryAsync(_objectType,
                    $"select * from {_objectType.Name} WHERE {_propTextKey}");
            }
            else
            {
                _objectType = CustomSource.GetType().GenericTypeArguments[0];
            }

            // A name that matches no public property leaves the reader null, so that row field
            // becomes null; for example the default empty detail name gives every row a null
            // Detail.
            if (_objectType.GetProperties().Any(h => h.Name == _propTextKey))
                _tableValueTextProperty = _objectType.GetProperty(_propTextKey);
            if (_objectType.GetProperties().Any(h => h.Name == _propDetailKey))
                _tableValueDetailProperty =
                    _objectType.GetProperty(_propDetailKey);

            // Both fields point to one list object, so the "none" row inserted next is also part
            // of the unfiltered search source.
            _itemSearchSource = ItemSource =
                CustomSource.ToList<object>().Select(GetItem).ToList();

            if (IsMultiSelect == false && _showNone)
                ItemSource.Insert(0, new Item(NoneLabel));
            // Raised again because Insert changes the list's contents but not the reference
            // already assigned.
            OnPropertyChanged(nameof(ItemSource));
        }

        /// <summary>
        /// One row of the list: the wrapped object in Value plus its display strings, check state
        /// and search tier.
        /// </summary>
        public class Item : BindableBase
        {
            private readonly object _value;
            private int _ordem;

            public object Value => _value;

            /// <summary>
            /// Search tier set by SearchBox through SetOrder; lower values sort first.
            /// </summary>
            public int Ordem
            {
                get { return _ordem; }
                private set { _ordem = value; }
            }

            private bool _isChecked;

            public bool IsChecked
            {
                get { return _isChecked; }
                set { SetProperty(ref _isChecked, value); }
            }

            private string _text;

            public string Text
            {
                get { return _text; }
                set { SetProperty(ref _text, value); }
            }

            private string _detail;

            public string Detail
            {
                get { return _detail; }
                set { SetProperty(ref _detail, value); }
            }

            public Item(bool isChecked, object value, string text,
                string detail)
            {
                _isChecked = isChecked;
                _value     = value;
                _text      = text;
                _detail    = detail;
            }

            /// <summary>
            /// Builds the "none" row: unchecked, with a null Value and an empty detail.
            /// </summary>
            public Item(string noneText) : this(false, null, noneText,
                string.Empty)
            {
            }

            /// <summary>
            /// Text and Detail compare without case, and Value by its own Equals.
            /// </summary>
            protected bool Equals(Item other)
            {
                return string.Equals(_text, other._text,
                           StringComparison.OrdinalIgnoreCase)
                       && string.Equals(_detail, other._detail,
                           StringComparison.OrdinalIgnoreCase)
                       && Equals(Value, other.Value);
            }

            /// <summary>
            /// Mixes the same three parts as Equals, hashing strings without case so equal rows
            /// hash alike; unchecked lets the multiply by 397 wrap instead of overflowing.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    var hashCode = _text != null
                        ? StringComparer.OrdinalIgnoreCase.GetHashCode(_text)
                        : 0;
                    hashCode = (hashCode * 397) ^
                               (_detail != null
                                   ? StringComparer.OrdinalIgnoreCase.GetHashCode(
                                       _detail)
                                   : 0);
                    hashCode = (hashCode * 397) ^
                               (Value != null ? Value.GetHashCode() : 0);
                    return hashCode;
                }
            }

            /// <summary>
            /// Returns the same instance so it can be used inside a LINQ Select.
            /// </summary>
            public Item SetOrder(int i)
            {
                Ordem = i;
                return this;
            }
        }

        /// <summary>
        /// A row starts checked only in multi-select mode and only when selectedList holds the same
        /// object; text and detail come from the reflected properties via ToString, null when a
        /// property or its value is missing.
        /// </summary>
        private Item GetItem(object forEachItem)
        {
            var checkHasItem = IsMultiSelect && _selectedItemList?.Count > 0
                               && _selectedItemList.Contains(forEachItem);
            return new Item(checkHasItem, forEachItem,
                _tableValueTextProperty?.GetValue(forEachItem)?.ToString(),
                _tableValueDetailProperty?.GetValue(forEachItem)?.ToString());
        }
    }
}
