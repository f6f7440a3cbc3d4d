/*
 * Shows a list of records in a searchable modal page and hands the user's choice back through a
 * task instead of a return value. Callers build the page from a list or from a database query,
 * push it modally and await Result(). The shared constructor code wraps items in selectable
 * wrappers for multiselect or binds them directly otherwise, and it keeps the unfiltered source so
 * the search bar can rebuild filtered views. Tapping, OK, Cancel and the back button each pop the
 * page when it is on top and complete the task exactly once.
 */
using commerce.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace commerce
{
    [Obsolete]
    public partial class BuscaPage : BasePage
    {
        /// <summary>
        /// Chosen at construction and fixed afterwards; it decides whether ItemsSource holds
        /// SelectableItemWrapper objects or raw items.
        /// </summary>
        bool isMultiselect;
        /// <summary>
        /// The synthetic "Nenhum" item, or null when none was added; taps are compared against it
        /// to return an empty string.
        /// </summary>
        object defaultValue;
        /// <summary>
        /// Unfiltered ItemsSource captured at the end of construction; search and select-all read
        /// from it.
        /// </summary>
        IList PesquisaPadraoSemBusca;
        string labelCampoFiltro;
        /// <summary>
        /// Completed by whichever handler closes the page; Result() hands out its task.
        /// </summary>
        private readonly TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();
        private Type ItemType;

        /// <summary>
        /// Carries an item plus its check state; the change notifications let bound check cells
        /// refresh when isOn is set in code.
        /// </summary>
        class SelectableItemWrapper : System.ComponentModel.INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            object _obj;
            public object obj { get { return _obj; } set { _obj = value; NotifyPropertyChanged("item"); } }

            bool _isOn;
            public bool isOn { get { return _isOn; } set { _isOn = value; NotifyPropertyChanged("isOn"); } }

            public SelectableItemWrapper(bool isOn, object obj)
            {
                this.isOn = isOn;
                this.obj = obj;
            }

            private void NotifyPropertyChanged(String propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        public BuscaPage(IList list, string sLabel, bool bMultiselect, IList selected, string sTitle, bool IncluirItemNenhum = false, string nomeNenhum = "Nenhum")
        {
            // For a List<T> this uses its copy constructor, so inserting the "Nenhum" item later
            // does not alter the caller's list.
            IList data = (IList)Activator.CreateInstance(list.GetType(), list);
            CommonConstructorCode(data, sLabel, bMultiselect, selected, sTitle, IncluirItemNenhum, nomeNenhum);
        }

        public BuscaPage(Type type, string sLabel, bool bMultiselect, IList selected, string sTitle, bool IncluirItemNenhum = false, string nomeNenhum = "Nenhum")
        {
            IList data = null;
            ItemType = type;

            var conexao = Util.Database.GetConnection(false);
            using (conexao.Lock())
            {
                var tbInstance = conexao.GetMapping(type);
                data = (List<object>)conexao.Query(tbInstance, "SELECT * FROM " + type.Name + " WHERE BAIRRO_ID = " + sLabel);
            }
            CommonConstructorCode(data, sLabel, bMultiselect, selected, sTitle, IncluirItemNenhum, nomeNenhum);
        }

        void CommonConstructorCode(IList c, string sLabel, bool bMultiselect, IList selected, string sTitle, bool IncluirItemNenhum = false, string nomeNenhum = "Nenhum")
        {
            InitializeComponent();
            isMultiselect = bMultiselect;
            Title = sTitle;
            // Requires a generic list: for List<Cliente> this gives Cliente, which later drives
            // reflection for the label property and filtering.
            if (ItemType == null) ItemType = c.GetType().GenericTypeArguments[0];

            var cancelItem = new Controls.ToolbarItem { Text = commerce.Resources.AppResources.Cancelar, Order = ToolbarItemOrder.Primary, Priority = 98, IsLeftItem = true, Icon = "ic_cancel.png" };
            cancelItem.Clicked += CANCELAR_OnClick;
            ToolbarItems.Add(cancelItem);

            if (IncluirItemNenhum)
            {
                if (bMultiselect)
                {
                    var todosItem = new Controls.ToolbarItem { Text = commerce.Resources.AppResources.SelecionarTodos, Order = ToolbarItemOrder.Primary, Priority = 0, Icon = "ic_select_all_white.png" };
                    todosItem.Clicked += SelectAll_OnClick;
                    ToolbarItems.Add(todosItem);
                }
                else
                {
                    // The "Nenhum" entry is a blank instance whose label property holds
                    // nomeNenhum, so the same text binding shows it; it goes first in the list.
                    Object newInstance = Activator.CreateInstance(ItemType);
                    PropertyInfo newInstanceProp = newInstance.GetType().GetRuntimeProperty(sLabel);
                    newInstanceProp.SetValue(newInstance, nomeNenhum);
                    defaultValue = newInstance;
                    c.Insert(0, newInstance);
                }
            }

            if (bMultiselect)
            {
                //multiselecao
                var okItem = new Controls.ToolbarItem { Text = commerce.Resources.AppResources.Ok, Order = ToolbarItemOrder.Primary, Priority = 99, Icon = "ic_select.png" };
                okItem.Clicked += OK_OnClick;
                ToolbarItems.Add(okItem);

                // Each item starts checked when any entry in selected matches it by property
                // values, not by reference.
                List<SelectableItemWrapper> list = new List<SelectableItemWrapper>();
                foreach (var itemData in c)
                {
                    bool selectItemData = false;
                    if (selected != null)
                    {
                        foreach (var itemSelecionado in selected)
                        {
                            if (compareObject(itemSelecionado, itemData))
                            {
                                selectItemData = true;
                                break;
                            }
                        }
                    }
                    var wrapper = new SelectableItemWrapper(selectItemData, itemData);
                    list.Add(wrapper);
                }

                paginaListView.ItemsSource = list;
                // Rows bind through the wrapper, so the label path is prefixed with "obj." and the
                // switch follows isOn.
                paginaListView.ItemTemplate = new DataTemplate(typeof(CheckBoxCell))
                {
                    Bindings = { { SwitchCell.TextProperty, new Binding("obj." + sLabel, BindingMode.Default) },
                                 { SwitchCell.OnProperty, new Binding("isOn", BindingMode.Default) } }
                };
            }
            else
            {
                paginaListView.ItemsSource = (IList)c;
                var textCell = new DataTemplate(typeof(TextCell))
                {
                    Bindings = { { TextCell.TextProperty, new Binding(sLabel, BindingMode.Default) } }
                };
                textCell.SetValue(TextCell.TextColorProperty, Color.Black);
                paginaListView.ItemTemplate = textCell;
            }

            labelCampoFiltro = sLabel;
            // In multiselect this is the wrapper list, so a filtered view shares the same wrapper
            // objects and checks survive filtering.
            PesquisaPadraoSemBusca = (IList)paginaListView.ItemsSource;
        }

        void paginaListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!isMultiselect)
            {
                if (AcquireTapLock())
                {
                    // Guards against a second tap after a result was already set.
                    if (taskCompletionSource.Task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion) return;
                    if (Navigation.ModalStack.Count > 0)
                    {
                        // Pops only when this page is the top modal, either directly or as the
                        // current page of a top NavigationPage.
                        if (Navigation.ModalStack.Last() == this || (Navigation.ModalStack.Last() is NavigationPage && (Navigation.ModalStack.Last() as NavigationPage).CurrentPage == this))
                        {
                            Navigation.PopModalAsync();
                        }
                    }
                    // Tapping the "Nenhum" item yields an empty string; any other tap yields the
                    // item itself, including when no default exists.
                    if (!e.Item.Equals(defaultValue))
                    {
                        taskCompletionSource.TrySetResult(e.Item);
                    }
                    else taskCompletionSource.TrySetResult("");
                }
            }
            else
            {
                ((SelectableItemWrapper)e.Item).isOn = !((SelectableItemWrapper)e.Item).isOn;
                // Clears the row highlight so only the check state shows which rows are chosen.
                paginaListView.SelectedItem = null;
            }
        }

        private void paginaBuscaBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A null text restores the full list; an empty string matches every item through
            // Contains and produces a full copy.
            if(e.NewTextValue == null)
            {
                paginaListView.ItemsSource = PesquisaPadraoSemBusca;
                return;
            }

            if (isMultiselect)
            {
                var prop = ItemType.GetRuntimeProperty(labelCampoFiltro);
                var lf = new List<SelectableItemWrapper>();

                foreach (var itemPadrao in PesquisaPadraoSemBusca)
                {
                    // Case-insensitive substring match on the label property of the wrapped item,
                    // e.g. "sil" matches "Silva".
                    if (((string)prop.GetValue(((SelectableItemWrapper)itemPadrao).obj)).ToUpper().Contains(e.NewTextValue.ToUpper()))
                    {
                        lf.Add((SelectableItemWrapper)itemPadrao);
                    }
                }
                paginaListView.ItemsSource = lf;
            }
            else
            {
                var prop = ItemType.GetRuntimeProperty(labelCampoFiltro);
                var tipoList = typeof(List<>).MakeGenericType(ItemType);
                // Builds a List of the item type so the filtered view has the same element type as
                // the original source.
                var lf = (IList)Activator.CreateInstance(tipoList);
                
                foreach (var itemPadrao in PesquisaPadraoSemBusca)
                {
                    if (((string)prop.GetValue(itemPadrao)).ToUpper().Contains(e.NewTextValue.ToUpper()))
                    {
                        lf.Add(itemPadrao);
                    }
                }
                paginaListView.ItemsSource = lf;
            }
        }

        async public void OK_OnClick(object sender, EventArgs e)
        {
            if (AcquireTapLock())
            {
                // Reads the current ItemsSource, so with an active filter only checked items that
                // are still visible are returned.
                var selectedItems = ((List<SelectableItemWrapper>)paginaListView.ItemsSource)
                    .Where(item => item.isOn == true)
                    .Select(item => item.obj).ToList();

                // Choosing every item returns an empty list, e.g. 5 of 5 checked gives zero items.
                if (selectedItems.Count == PesquisaPadraoSemBusca.Count)
                {
                    selectedItems = new List<object>();
                }

                if(Navigation.ModalStack.Count > 0)
                {
                    if (Navigation.ModalStack.Last() == this || (Navigation.ModalStack.Last() is NavigationPage && (Navigation.ModalStack.Last() as NavigationPage).CurrentPage == this))
                    {
                        await Navigation.PopModalAsync();
                    }
                }

                // The caller's await resumes only after the pop finishes here.
                taskCompletionSource.SetResult(selectedItems);
            }
        }

        public void CANCELAR_OnClick(object sender, EventArgs e)
        {
            if (AcquireTapLock())
            {
                if (Navigation.ModalStack.Count > 0)
                {
                    if (Navigation.ModalStack.Last() == this || (Navigation.ModalStack.Last() is NavigationPage && (Navigation.ModalStack.Last() as NavigationPage).CurrentPage == this))
                    {
                        Navigation.PopModalAsync();
                    }
                }
                // Null tells the caller the search was cancelled.
                taskCompletionSource.SetResult(null);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Reuses the cancel path and returns true so the platform does not navigate back on
            // its own, since that method already pops the page.
            CANCELAR_OnClick(null, null);
            return true;
        }

        public void SelectAll_OnClick(object sender, EventArgs e)
        {
            // In single-select mode the source holds raw items, the cast yields null and nothing
            // happens.
            var items = PesquisaPadraoSemBusca as IList<SelectableItemWrapper>;
            if (items == null) return;

            // Toggles as a group: if all 4 are checked they all turn off; if 3 of 4 are, all turn
            // on. Works on the full list, ignoring any filter.
            if(items.Count == items.Count(t => t.isOn == true))
            {
                foreach(var item in PesquisaPadraoSemBusca)
                {
                    ((SelectableItemWrapper)item).isOn = false;
                }
            }
            else
            {
                foreach (var item in PesquisaPadraoSemBusca)
                    ((SelectableItemWrapper)item).isOn = true;
            }
        }

        /// <summary>
        /// Completes with the tapped item, an empty string for "Nenhum", a list of objects in
        /// multiselect, or null on cancel.
        /// </summary>
        public Task<object> Result()
        {
            return taskCompletionSource.Task;
        }

        static bool compareObject(object item1, object item2)
        {
            // Compares using the properties of item1's type; a property that is null on either
            // side counts as equal, so {Id=3, Nome=null} matches {Id=3, Nome="A"}, while differing
            // Id values return false.
            PropertyInfo[] propertyI = item1.GetType().GetRuntimeProperties().ToArray();
            for (int i = 0; i < propertyI.Length; i++)
            {
                object propertyValue1 = propertyI[i].GetValue(item1);
                object propertyValue2 = propertyI[i].GetValue(item2);
                if (propertyValue1 != null && propertyValue2 != null && !propertyValue1.Equals(propertyValue2))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
