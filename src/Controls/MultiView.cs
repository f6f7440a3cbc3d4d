/*
 * A StackLayout that shows one child view at a time, picked from three type names by a counter the
 * user cycles through and that is saved in user config. PerformView builds the child by reflection
 * from the chosen name, passes it the ItemsSource and wires its selection and tap events back to
 * this control. A weak reference to the live child lets the SelectedItem and ItemsSource setters
 * push later values into it. SelectItemChanged and ItemTapped relay those events outward.
 * NextAndBeforeProduto steps the selection through the items, which it treats as ProdutoLst.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using commerce.Terminal;

namespace commerce.Controls
{
    public class MultiView : StackLayout
    {
        #region [Fields]
        /// <summary>
        /// Receives the incoming value on each SelectedItem change, so after the setter runs it
        /// equals the current selection.
        /// </summary>
        internal object oldItem;
        /// <summary>
        /// Points at the child most recently built by PerformView and stays null until a view type
        /// resolves.
        /// </summary>
        System.WeakReference<Xamarin.Forms.View> view;
        /// <summary>
        /// The View1, View2 and View3 values are suffixes appended to Type_Base to form a type
        /// name. A change triggers a build only while the layout has no children yet.
        /// </summary>
        public static readonly BindableProperty View1Property = BindableProperty.Create("View1", typeof(string), typeof(MultiView), string.Empty, BindingMode.OneWay, propertyChanged: changed);
        public static readonly BindableProperty View2Property = BindableProperty.Create("View2", typeof(string), typeof(MultiView), string.Empty, BindingMode.OneWay, propertyChanged: changed2);
        public static readonly BindableProperty View3Property = BindableProperty.Create("View3", typeof(string), typeof(MultiView), string.Empty, BindingMode.OneWay, propertyChanged: changed3);
        /// <summary>
        /// Only Icon1 converts to Icon when it changes. Icon2 and Icon3 take effect only when
        /// PerformView selects their slot.
        /// </summary>
        public static readonly BindableProperty Icon1Property = BindableProperty.Create("Icon1", typeof(string), typeof(MultiView), null, BindingMode.OneWay, propertyChanged: ChangedIcon);
        public static readonly BindableProperty Icon2Property = BindableProperty.Create("Icon2", typeof(string), typeof(MultiView), null, BindingMode.OneWay);
        public static readonly BindableProperty Icon3Property = BindableProperty.Create("Icon3", typeof(string), typeof(MultiView), null, BindingMode.OneWay);
        public static readonly BindableProperty IconProperty = BindableProperty.Create("Icon", typeof(FileImageSource), typeof(MultiView), null, BindingMode.OneWay);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(MultiView), null, BindingMode.OneWay);
        /// <summary>
        /// The change callback re-enters the CLR setter, so a bound ItemsSource also reaches the
        /// live child view.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(System.Collections.IEnumerable), typeof(MultiView), null, BindingMode.OneWay, propertyChanged: changeditemSource);

        #endregion [Fields]
        #region [Properties]
        /// <summary>
        /// Setting View1 from code rebuilds the child even when one exists. View2 and View3 rely
        /// only on their callbacks, which skip the rebuild once a child is present.
        /// </summary>
        public string View1 { get { return (string)GetValue(View1Property); } set { SetValue(View1Property, value); PerformView(); } }
        public string View2 { get { return (string)GetValue(View2Property); } set { SetValue(View2Property, value); } }
        public string View3 { get { return (string)GetValue(View3Property); } set { SetValue(View3Property, value); } }

        public string Icon1 { get { return (string)GetValue(Icon1Property); } set { SetValue(Icon1Property, value); } }
        public string Icon2 { get { return (string)GetValue(Icon2Property); } set { SetValue(Icon2Property, value); } }
        public string Icon3 { get { return (string)GetValue(Icon3Property); } set { SetValue(Icon3Property, value); } }

        public FileImageSource Icon { get { return (FileImageSource)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set
            {
                // This is a reference comparison. Assigning the current object again does nothing
                // and raises no event.
                if (SelectedItem != value)
                {
                    if (SelectedItem != value)
                        oldItem = value;

                    SetValue(SelectedItemProperty, value);
              
                    // Only a ListView child is synced here. A GridView child keeps its own
                    // selection.
                    if (view != null && view.TryGetTarget(out Xamarin.Forms.View v))
                    {
                        if (v is ListView)
                        {
                            // The guard stops a loop: setting the ListView selection raises
                            // ItemSelected, which calls this setter again with the same value, and
                            // that call then stops at the outer check.
                            if (((ListView)v).SelectedItem != value)
                                ((ListView)v).SelectedItem = value;
                        }
                    }

                    // Raised after the child has been updated, so handlers see both in agreement.
                    OnSelectItemChanged(new System.EventArgs());
                }
            }
        }

        private System.EventHandler<System.EventArgs> _SelectItemChanged;
        protected virtual void OnSelectItemChanged(System.EventArgs e)
        {
            if (_SelectItemChanged != null)
            {
                _SelectItemChanged(this, e);
            }
        }

        public event System.EventHandler<System.EventArgs> SelectItemChanged
        {
            // Lock-free subscribe: combine with a snapshot, swap only if the field still holds
            // that snapshot, otherwise retry with the newer value, so concurrent subscriptions are
            // not lost.
            add
            {
                System.EventHandler<System.EventArgs> handler = this._SelectItemChanged;
                System.EventHandler<System.EventArgs> handler2;
                do
                {
                    handler2 = handler;
                    System.EventHandler<System.EventArgs> value2 = (System.EventHandler<System.EventArgs>)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.EventHandler<System.EventArgs>>(ref this._SelectItemChanged, value2, handler2);
                }
                while ((object)handler != (object)handler2);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove.
                System.EventHandler<System.EventArgs> handler = this._SelectItemChanged;
                System.EventHandler<System.EventArgs> handler2;
                do
                {
                    handler2 = handler;
                    System.EventHandler<System.EventArgs> value2 = (System.EventHandler<System.EventArgs>)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.EventHandler<System.EventArgs>>(ref this._SelectItemChanged, value2, handler2);
                }
                while ((object)handler != (object)handler2);
            }
        }

        /// <summary>
        /// Carries the tapped item from either child type, rewrapped with this control as sender.
        /// </summary>
        public event System.EventHandler<commerce.Infrastructure.EventArgs<object>> ItemTapped;

        /// <summary>
        /// Stores the value, then forwards it to the live child when that child is a ListView or
        /// GridView.
        /// </summary>
        public System.Collections.IEnumerable ItemsSource { get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); if (view != null && view.TryGetTarget(out Xamarin.Forms.View v)) { if (v is ListView) { ((ListView)v).ItemsSource = value; } else if (v is GridView) { ((GridView)v).ItemsSource = value; } } } }

        /// <summary>
        /// Index 0 to 2 of the active view slot. It is persisted under chave_DefaultView.
        /// </summary>
        private int changeCount;

        /// <summary>
        /// Gets or sets the change view command.
        /// </summary>
        /// <value>The change view command.</value>
        public System.Windows.Input.ICommand ChangeViewCommand { get; private set; }
        /// <summary>
        /// Changes the view.
        /// </summary>
        /// <param name="parameter">Parameter.</param>
        void ChangeView(object parameter)
        {
            // Cycles 0, 1, 2 and back to 0. From 2 the next value is 0. It is saved as a string so
            // the next construction restores it.
            changeCount = (changeCount + 1) % 3;
            commerce.Util.UserConfig.Instance.setParam(commerce.Resources.Layout.ListaProduto.chave_DefaultView, changeCount.ToString());
            this.PerformView();
        }
        #endregion [Properties]
        /// <summary>
        /// Builds no view here. The first View property set on an empty layout does that.
        /// </summary>
        internal MultiView()
        {
            this.ChangeViewCommand = new Command(this.ChangeView);
            // With no saved value, the default is 1 when entry 3 of the terminal's boolean option
            // array is true, otherwise 0.
            this.changeCount = commerce.Util.UserConfig.Instance.getInt(commerce.Resources.Layout.ListaProduto.chave_DefaultView, TerminalParams.Instance.getBooleanArray(commerce.Resources.Layout.ListaProduto.opcoes_DefaultView)[3] ? 1 : 0);
        }
        /// <summary>
        /// Rebuilds only while empty, so later View1 changes through bindings are ignored until
        /// ChangeView runs.
        /// </summary>
        private static void changed(BindableObject c, object o, object n)
        {
            MultiView _MultiView = (MultiView)c;
            if (_MultiView.Children.Count == 0)
            {
                _MultiView.PerformView();
            }
        }
        private static void changed2(BindableObject c, object o, object n)
        {
            MultiView _MultiView = (MultiView)c;
            if (_MultiView.Children.Count == 0)
            {
                _MultiView.PerformView();
            }
        }
        private static void changed3(BindableObject c, object o, object n)
        {
            MultiView _MultiView = (MultiView)c;
            if (_MultiView.Children.Count == 0)
            {
                _MultiView.PerformView();
            }
        }

        private static void ChangedIcon(BindableObject c, object o, object n)
        {
            ((MultiView)c).Icon = (FileImageSource)ImageSource.FromFile((String)n);
        }
        /// <summary>
        /// Routes binding changes through the ItemsSource setter so the child view is updated too.
        /// </summary>
        private static void changeditemSource(BindableObject c, object o, object n)
        {
            ((MultiView)c).ItemsSource = (System.Collections.IEnumerable)n;
        }

        /// <summary>
        /// If the counter is outside 0 to 2 or the name does not resolve, ViewType stays null and
        /// the current child is kept.
        /// </summary>
        private void PerformView()
        {
            System.Type ViewType = null;
            switch (changeCount)
            {
                case 0:
                    ViewType = Type.GetType(commerce.Resources.Layout.ListaProduto.Type_Base + View1);

                    // An empty icon for the slot leaves the previous Icon in place.
                    if (!string.IsNullOrEmpty(Icon1))
                    {
                        Icon = (FileImageSource)ImageSource.FromFile(Icon1);
                    }

                    break;
                case 1:
                    ViewType = Type.GetType(commerce.Resources.Layout.ListaProduto.Type_Base + View2);

                    if (!string.IsNullOrEmpty(Icon2))
                    {
                        Icon = (FileImageSource)ImageSource.FromFile(Icon2);
                    }

                    break;
                case 2:
                    ViewType = Type.GetType(commerce.Resources.Layout.ListaProduto.Type_Base + View3);

                    if (!string.IsNullOrEmpty(Icon3))
                    {
                        Icon = (FileImageSource)ImageSource.FromFile(Icon3);
                    }

                    break;
            }

            if (ViewType == null)
            {
                return;
            }

            // The resolved type needs a public parameterless constructor and must derive from
            // View, or creation or the cast throws.
            var instance = (Xamarin.Forms.View)Activator.CreateInstance(ViewType);
            instance.HorizontalOptions = LayoutOptions.FillAndExpand;
            instance.VerticalOptions = LayoutOptions.FillAndExpand;

            // A ListView and a GridView both get ItemsSource and handlers. GridView taps use the
            // overload taking the commerce event args.
            if (instance is ListView)
            {
                ((ListView)instance).ItemsSource = this.ItemsSource;
                ((ListView)instance).ItemSelected += _ListView_ItemSelected;
                ((ListView)instance).ItemTapped += _ListView_ItemTapped;
            }
            else if (instance is GridView)
            {
                ((GridView)instance).ItemsSource = this.ItemsSource;
                ((GridView)instance).ItemSelected += _GridView_ItemSelected;
                ((GridView)instance).ItemTapped += _ListView_ItemTapped;
            }

            // Clearing before adding keeps exactly one child in the layout.
            this.Children.Clear();
            this.Children.Add(instance);

            // Recorded last, so setters target the new child rather than the removed one.
            view = new System.WeakReference<Xamarin.Forms.View>(instance);
        }

        /// <summary>
        /// GridView tap: passes the tapped value straight through to ItemTapped.
        /// </summary>
        private void _ListView_ItemTapped(object sender, commerce.Infrastructure.EventArgs<object> e)
        {
            this.ItemTapped?.Invoke(this, new commerce.Infrastructure.EventArgs<object>(e.Value));
        }

        /// <summary>
        /// ListView tap: with nothing selected, the first tap only selects item A. With a selection
        /// present, tapping A or another item raises ItemTapped instead. Null items are ignored.
        /// </summary>
        void _ListView_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (SelectedItem == null && e.Item != null)
            {
                SelectedItem = e.Item;
            }
            else if (e.Item != null)
                this.ItemTapped?.Invoke(this, new commerce.Infrastructure.EventArgs<object>(e.Item));
        }

        /// <summary>
        /// GridView selection flows through the SelectedItem setter, which raises
        /// SelectItemChanged.
        /// </summary>
        private void _GridView_ItemSelected(object sender, commerce.Infrastructure.EventArgs<object> e)
        {
            SelectedItem = e.Value;
        }

        /// <summary>
        /// The setter sees the ListView already holds this value, so it does not write it back.
        /// </summary>
        private void _ListView_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            SelectedItem = e.SelectedItem;
        }

        /// <summary>
        /// Procura o ID do anterior elemento â/ o seguinte 
        /// no ItemsSource para o elemento informado em ProdAtual.
        /// </summary>
        /// <param name="ProdAtual">Produto atual.</param>
        /// <param name="bBefore">Se verdadeiro, procura o anterior do produto informado, senao, o proximo.</param>
        /// <returns>Id do anterior ou do proximo do produto informado.</returns>
        public System.Guid NextAndBeforeProduto(System.Guid ProdAtual, bool bBefore = false)
        {
            // Guid.Empty is returned when there is no neighbour. ItemsSource must be non-null and
            // enumerate ProdutoLst items.
            System.Guid retorno = new System.Guid();

            //Busca atual
            int posAtual = IndexOf((IEnumerable<commerce.ViewModels.ProdutoLst>)ItemsSource, ProdAtual);

            //Determina incremento
            int p = (bBefore ? -1 : 1);

            //Determina fim da lista
            int fimDaLista = ItemsSource.Cast<commerce.ViewModels.ProdutoLst>().Count() - 1;

            //Verifica se não chegou no fim
            if ((p > 0 && posAtual < fimDaLista) || (p < 0 && posAtual > 0))
            {
                // With 5 items and the current item at index 4, moving forward fails because 4 < 4
                // is false, so Guid.Empty is returned. An unknown id gives position -1: forward
                // then picks index 0, backward returns Guid.Empty.
                commerce.ViewModels.ProdutoLst prox = ((IEnumerable<commerce.ViewModels.ProdutoLst>)ItemsSource).ElementAt(posAtual + p);

                if (prox != null)
                {
                    retorno = prox.PRODUTO_ID;
                    // Moving also selects the neighbour, which syncs a ListView child and raises
                    // SelectItemChanged.
                    SelectedItem = prox;
                }

            }

            return retorno;
        }

        /// <summary>
        /// Linear scan returning the first index whose PRODUTO_ID matches, or -1 when none does or
        /// the source is empty.
        /// </summary>
        public static int IndexOf(IEnumerable<commerce.ViewModels.ProdutoLst> source, Guid value)
        {
            int index = 0;
            foreach (var item in source)
            {
                if (item.PRODUTO_ID == value) return index;
                index++;
            }
            return -1;
        }
    }
}
