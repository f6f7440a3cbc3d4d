/*
 * A list cell that shows a DatePicker and an Entry side by side and exposes Date and Value as
 * two-way bindable properties. Edits in the controls reach the properties through event handlers,
 * and property changes reach the controls through the propertyChanged callbacks. The equality
 * checks on each side stop the updates from bouncing back and forth.
 */
using System;
using Xamarin.Forms;

namespace commerce
{
    public class DateValueCell : ViewCell
    {
        public DateTime Date
        {
            get
            {
                // Only the date part is returned; any time stored in the property is dropped.
                return ((DateTime)GetValue(DateProperty)).Date;
            }
            set
            {
                SetValue(DateProperty, value);
            }
        }

        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        private DatePicker datePicker = new DatePicker();
        private Entry valueEntry = new Entry();

        public DateValueCell()
        {
            StackLayout layout = new StackLayout { Orientation = StackOrientation.Horizontal };
            layout.Children.Add(datePicker);
            layout.Children.Add(valueEntry);
            View = layout;
            datePicker.DateSelected += OnDateSelected;
            valueEntry.TextChanged += OnValueTextChanged;
        }

        private void OnValueTextChanged(object sender, TextChangedEventArgs e)
        {
            double parsed;
            // Text that does not parse in the current culture, such as an empty entry, leaves
            // Value unchanged.
            if(double.TryParse(e.NewTextValue, out parsed) && Value != parsed)
            {
                Value = parsed;
            }
        }

        private void OnDateSelected(object sender, DateChangedEventArgs e)
        {
            if(Date != e.NewDate)
            {
                Date = e.NewDate;
            }
        }

        // A binding sets the properties without the CLR setters, so the controls follow them here.
        static void OnDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = (DateValueCell)bindable;
            if(cell.datePicker.Date != (DateTime)newValue)
            {
                cell.datePicker.Date = (DateTime)newValue;
            }
        }

        static void OnValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = (DateValueCell)bindable;
            double current = 0d;
            // The text is rewritten only when it does not already parse to the new value, so a
            // typed "1.5" is not replaced by "1.50" while editing; new value 2 with text "abc"
            // gives "2.00".
            if(!double.TryParse(cell.valueEntry.Text, out current) || current != (double)newValue)
            {
                cell.valueEntry.Text = ((double)newValue).ToString("0.00");
            }
        }

        /// <summary>
        /// Defaults to today's date.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create("Date", typeof(DateTime), typeof(DateValueCell), DateTime.Today, BindingMode.TwoWay, propertyChanged: OnDateChanged);

        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(double), typeof(DateValueCell), 0d, BindingMode.TwoWay, propertyChanged: OnValueChanged);
    }
}
