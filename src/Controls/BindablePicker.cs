/*
 * Lets a Picker be driven by binding: the string Items are rebuilt from ItemsSource by calling
 * ToString on each element, and SelectedItem is kept two-way in step with SelectedIndex by
 * matching those strings. When SelectedItem changes between two non-null values with different
 * text, Command runs with the ItemsSource element at the selected index if the source is an IList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using commerce.ViewModels;
using Xamarin.Forms;

namespace commerce.Controls
{
    public class BindablePicker : Picker
    {
        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(BindablePicker), null, propertyChanged: ItemsSourceChanged);
        public static BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(BindablePicker), null, BindingMode.TwoWay, propertyChanged: SelectedItemChanged);
        public static BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(BindablePicker));
        public static BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(BindablePicker));

        public BindablePicker()
        {
            this.SelectedIndexChanged += HandleSelectedIndexChanged;
        }

        public System.Collections.IEnumerable ItemsSource
        {
            get { return GetValue(ItemsSourceProperty) as IEnumerable; }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ICommand Command
        {
            get { return GetValue(CommandProperty) as ICommand; }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }


        /// <summary>
        /// Keeps the selection across a new source by remembering the selected item's text and
        /// re-selecting the first new entry with the same text.
        /// </summary>
        private static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BindablePicker picker = bindable as BindablePicker;

            string selectedItem = picker.SelectedItem?.ToString() ?? "";
            picker.Items.Clear();
            if (newValue is IEnumerable enumerable)
                foreach (var _ in enumerable)
                    picker.Items.Add(_.ToString());

            int index = picker.Items.IndexOf(selectedItem);
            if (index >= 0)
                picker.SelectedIndex = index;
        }

        /// <summary>
        /// An out-of-range index, such as -1, clears SelectedItem. For a ProdutoGrade source the
        /// first element whose DESCRICAO equals the chosen text becomes SelectedItem; for any other
        /// source, or no match, the chosen string itself is used.
        /// </summary>
        private void HandleSelectedIndexChanged(object sender, EventArgs e)
        {
            if(SelectedIndex < 0 || SelectedIndex > Items.Count - 1)
            {
                SelectedItem = null;
                return;
            }

            object itemsSource = null;
            if(ItemsSource is IEnumerable<ProdutoGrade> lstG)
                itemsSource = lstG.Cast<ProdutoGrade>().FirstOrDefault(g => g.DESCRICAO.Equals(Items[SelectedIndex]));
            if(itemsSource != null)
            {
                SelectedItem = itemsSource;
                return;
            }
            SelectedItem = Items[SelectedIndex];
        }

        /// <summary>
        /// Moves SelectedIndex to the first entry whose text matches, or -1 when none does; an
        /// index change raises SelectedIndexChanged, which may set SelectedItem again.
        /// </summary>
        private static void SelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BindablePicker picker = bindable as BindablePicker;

            if (newValue != null)
            {
                object val = newValue;
                picker.SelectedIndex = picker.Items.IndexOf(val.ToString());
            }

            // The command is only executed when both values are set and differ
            if (oldValue == null || newValue == null)
                return;

            if (oldValue.ToString().Equals(newValue.ToString()))
                return;

            if (picker.Command != null)
            {
                ICommand command = picker.Command;
                // Both calls get the source element at SelectedIndex, or null when the source is
                // not an IList or nothing matched. Example: list items A, B, C, with SelectedItem
                // going from "A" to "C", sets index 2 and passes list[2].
                if (command.CanExecute(picker.ItemsSource is IList list && picker.SelectedIndex != -1 ? list[picker.SelectedIndex] : null))
                    command.Execute(picker.SelectedIndex != -1 && picker.ItemsSource is IList list2 ? list2[picker.SelectedIndex] : null);
            }
        }
    }
}
