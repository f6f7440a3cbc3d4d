/*
 * A tappable text cell that shows the current choice in its Detail line and opens a search page to
 * change it. Choices come from the bound ItemsSource list or, when ObjectType is set, from an
 * entity type the search page loads. Multi-selection keeps an IList of items. The SelectedValue
 * setter checks values against ItemsSource, stores them and renders Detail from each item's
 * DisplayMember property, falling back to NoneLabel. OnTapped takes the base cell's tap lock,
 * awaits the modal page's result, writes it back through SelectedValue and raises OnChanged.
 */
using System;
using Xamarin.Forms;
using System.Collections;
using System.Collections.Generic;
using Acr.UserDialogs;
using System.Reflection;
using Syncfusion.Data;
using commerce.Resources;
using commerce.Util;

namespace commerce.Controls
{
    public class PickerCell : TextDetailViewCell
    {
        /// <summary>
        /// Starts with an empty delegate, so raising it needs no subscriber. The argument is the
        /// raw search result, which is a string when the none item was picked.
        /// </summary>
        public event EventHandler<Infrastructure.EventArgs<Object>> OnChanged = delegate { };

        /// <summary>
        /// Two-way. The propertyChanging callback hands each incoming value to the SelectedValue
        /// setter, so bound values also update Detail.
        /// </summary>
        public static readonly BindableProperty SelectedValueProperty =
            BindableProperty.Create(
                propertyName: "SelectedValue",
                returnType: typeof(object),
                declaringType: typeof(PickerCell),
                defaultValue: default(object),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanging: (bindable, oldValue, newValue) => ((PickerCell)bindable).SelectedValue = newValue);

        /// <summary>
        /// Class name appended to Database.ModelPrefix in OnTapped. When empty, the search page
        /// lists ItemsSource instead.
        /// </summary>
        public static readonly BindableProperty ObjectTypeProperty =
            BindableProperty.Create(
                propertyName: "ObjectType",
                returnType: typeof(string),
                declaringType: typeof(PickerCell),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Name of the property read by reflection from each selected item to build the Detail
        /// text.
        /// </summary>
        public static readonly BindableProperty DisplayMemberProperty =
            BindableProperty.Create(
                propertyName: "DisplayMember",
                returnType: typeof(string),
                declaringType: typeof(PickerCell),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ShowNoneProperty =
            BindableProperty.Create(
                propertyName: "ShowNone",
                returnType: typeof(bool),
                declaringType: typeof(PickerCell),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty AllowMultiSelectionProperty =
            BindableProperty.Create(
                propertyName: "AllowMultiSelection",
                returnType: typeof(bool),
                declaringType: typeof(PickerCell),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// If nothing is selected when the label changes, Detail switches to the new label at once.
        /// </summary>
        public static readonly BindableProperty NoneLabelProperty =
            BindableProperty.Create(
                propertyName: "NoneLabel",
                returnType: typeof(string),
                declaringType: typeof(PickerCell),
                defaultValue: "",
                defaultBindingMode: BindingMode.OneWay,
                propertyChanging: (bindable, oldValue, newValue) =>
                    {
                        if (((PickerCell)bindable).SelectedValue == null)
                            ((PickerCell)bindable).Detail = (string)newValue;
                    });

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                propertyName: "ItemsSource",
                returnType: typeof(IList),
                declaringType: typeof(PickerCell),
                defaultValue: default(IList),
                defaultBindingMode: BindingMode.OneWay);

        public object SelectedValue
        {
            get { return GetValue(SelectedValueProperty); }
            set
            {
                // A non-null value is kept only if ItemsSource is null or contains it (for a list,
                // contains every element). Otherwise the setter returns without storing anything
                // or touching Detail.
                if (ItemsSource != null && value != null)
                {
                    if (value is IList)
                    {
                        foreach (object item in value as IList)
                        {
                            if (ItemsSource.Contains(item) == false)
                                return;
                        }
                    }
                    else
                    {
                        if (ItemsSource.Contains(value) == false)
                            return;
                    }
                }
                // Lists are not stored as received. A new instance of a list type is built and
                // stored, and an unchanged list is left as it is.
                if (value is IList)
                {
                    if (SelectedValue == null)
                    {
                        // On the first list assignment, the new instance is of the incoming list's
                        // type, constructed with the value as its argument.
                        object sel = Activator.CreateInstance((value as IList).GetType(), value);
                        SetValue(SelectedValueProperty, sel);
                    }
                    else
                    {
                        // When the counts differ, the setter builds a fresh list of the currently
                        // stored type and adds every incoming item to it.
                        if ((SelectedValue as IList).Count != (value as IList).Count)
                        {
                            object sel = Activator.CreateInstance((SelectedValue as IList).GetType());
                            foreach (object item in value as IList)
                                (sel as IList).Add(item);
                            SetValue(SelectedValueProperty, sel);
                        }
                        else
                        {
                            // When the counts match, the stored list is replaced only if some
                            // incoming item is missing from it. Stored {A,B} with incoming {B,A}
                            // is kept; incoming {A,C} replaces it.
                            if ((value as IList).Count > 0)
                            {
                                bool equals = true;
                                foreach (object item in value as IList)
                                {
                                    if ((SelectedValue as IList).Contains(item) == false)
                                        equals = false;
                                }
                                if (equals == false)
                                {
                                    object sel = Activator.CreateInstance((SelectedValue as IList).GetType());
                                    foreach (object item in value as IList)
                                        (sel as IList).Add(item);
                                    SetValue(SelectedValueProperty, sel);
                                }
                            }
                        }
                    }
                }
                else
                {
                    SetValue(SelectedValueProperty, value);
                }

                // Detail is recomputed from the incoming value whether or not the stored list was
                // replaced.
                if (value == null)
                {
                    Detail = NoneLabel;
                }
                else if(value is IList && (value as IList).Count == 0)
                {
                    Detail = NoneLabel;
                }
                else if(value is IList)
                {
                    if((value as IList).Count == 0)
                    {
                        Detail = NoneLabel;
                        return;
                    }
                    List<string> itensDescription = new List<string>();
                    foreach (object item in value as IList)
                    {
                        // Each item must expose a DisplayMember property with a non-null value.
                        // Labels are joined with commas, for example "Red,Blue".
                        PropertyInfo propertyInfo = item.GetType().GetRuntimeProperty(DisplayMember);
						itensDescription.Add(propertyInfo.GetValue(item).ToString());
                    }
					Detail = String.Join(",", itensDescription);
                }
                else
                {
                    // For a single value, Detail shows its DisplayMember value as text, or
                    // NoneLabel when that property is absent or null.
                    PropertyInfo propertyInfo = value.GetType().GetRuntimeProperty(DisplayMember);
                    if (propertyInfo != null)
                        Detail = propertyInfo.GetValue(value) == null ? NoneLabel : propertyInfo.GetValue(value).ToString();
                    else
                        Detail = NoneLabel;
                }
            }
        }

        public string ObjectType
        {
            get { return (string)GetValue(ObjectTypeProperty); }
            set { SetValue(ObjectTypeProperty, value); }
        }

        public string DisplayMember
        {
            get { return (string)GetValue(DisplayMemberProperty); }
            set { SetValue(DisplayMemberProperty, value); }
        }

        public bool ShowNone
        {
            get { return (bool)GetValue(ShowNoneProperty); }
            set { SetValue(ShowNoneProperty, value); }
        }
        public bool AllowMultiSelection
        {
            get { return (bool)GetValue(AllowMultiSelectionProperty); }
            set { SetValue(AllowMultiSelectionProperty, value); }
        }

        public string NoneLabel
        {
            get { return (string)GetValue(NoneLabelProperty); }
            set { SetValue(NoneLabelProperty, value); }
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The none label defaults to the app resource text, and the disclosure indicator is on.
        /// </summary>
        public PickerCell()
        {
            NoneLabel = AppResources.nenhum;
            ShowDisclousure = true;
        }

        protected override async void OnTapped()
        {
            // A tap that arrives while the lock is held is ignored. The finally block releases the
            // lock even when the checks below throw or the page fails.
            if (AcquireTapLock())
            {
                try
                {
                    // A multi-selection cell must already hold a list. A tap with a null
                    // SelectedValue throws here, and the lock is still released.
                    if (AllowMultiSelection && SelectedValue == null)
                        throw new ArgumentNullException("SelectedValue", "SelectedValue não pode ser nulo para AllowMultiSelection");

                    if (IsEnabled)
                    {
                        BuscaPage searchPage = null;
                        // With no ObjectType, the page searches ItemsSource. Otherwise it loads
                        // the entity type commerce.DB.<ObjectType> and gets no
                        // preselection.
                        if (String.IsNullOrEmpty(ObjectType))
                            searchPage = new BuscaPage(
                                list: ItemsSource,
                                sLabel: DisplayMember,
                                bMultiselect: AllowMultiSelection,
                                selected: SelectedValue as IList,
                                sTitle: Text,
                                IncluirItemNenhum: ShowNone,
                                nomeNenhum: NoneLabel);
                        else
                            searchPage = new BuscaPage(
                                type: Type.GetType(Database.ModelPrefix + ObjectType),
                                sLabel: DisplayMember,
                                bMultiselect: AllowMultiSelection,
                                selected: null,
                                sTitle: Text,
                                IncluirItemNenhum: ShowNone,
                                nomeNenhum: NoneLabel);
                        
                        // Shows the page modally inside a NavigationPage, then awaits its Result
                        // task. A null result leaves the selection and Detail unchanged and raises
                        // no event.
                        await ((App)Application.Current).PushModalAsync(new NavigationPage(searchPage));
                        object search_result = await searchPage.Result();
                        if(search_result != null)
                        {
                            // A string result stands for the none item.
                            if(search_result is string)
                            {
                                //Select none
                                SelectedValue = null;
                                Detail = NoneLabel;
                            } else
                            {
                                // Detail is rewritten below from search_result, after the setter
                                // has set it.
                                SelectedValue = search_result;
                                if (search_result is IList)
                                {
                                    if ((search_result as IList).Count == 0)
                                    {
                                        Detail = NoneLabel;
                                    } else
                                    {
                                        List<string> itensDescription = new List<string>();
                                        foreach (object item in search_result as IList)
                                        {
                                            PropertyInfo propertyInfo = item.GetType().GetRuntimeProperty(DisplayMember);

                                            itensDescription.Add(propertyInfo.GetValue(item).ToString());
                                        }
                                        Detail = String.Join(",", itensDescription);
                                    }
                                }
                                else
                                {
                                    PropertyInfo propertyInfo = search_result.GetType().GetRuntimeProperty(DisplayMember);

                                    // Reads the label from SelectedValue, the value just assigned
                                    // above.
                                    Detail = propertyInfo.GetValue(SelectedValue).ToString();
                                }
                            } 
                            // Raised for every non-null result, including the none string.
                            OnChanged?.Invoke(this, new Infrastructure.EventArgs<object>(search_result));
                        }
                        searchPage = null;
                    }
                }
                finally
                {
                    ReleaseTapLock();
                }
            }
        }
    }
}
