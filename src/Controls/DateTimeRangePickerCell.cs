/*
 * Provides a table cell with a label and two DatePickers for a start and end date, exposed as the
 * bindable properties Date1 and Date2. As in the single picker cell, each property's change
 * callback calls the CLR setter, which stores the value and pushes it into its picker, and each
 * picker's DateSelected event writes back through the same setter. The two dates are stored
 * independently of each other. MinimumDate limits only the first picker and MaximumDate only the
 * second, and IsEnabled is copied onto both.
 */
using System;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace commerce.Controls
{
    public class DateTimeRangePickerCell : ViewCell
    {
        /// <summary>
        /// Two-way so the first picker's selection reaches the bound source; Date2Property mirrors
        /// this for the second picker.
        /// </summary>
        public static readonly BindableProperty Date1Property =
            BindableProperty.Create("Date1", typeof(DateTime), typeof(DateTimeRangePickerCell), DateTime.Today, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (DateTimeRangePickerCell)bindable;
                control.Date1 = (DateTime)newValue;
            });

        public static readonly BindableProperty Date2Property =
            BindableProperty.Create("Date2", typeof(DateTime), typeof(DateTimeRangePickerCell), DateTime.Today, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (DateTimeRangePickerCell)bindable;
                control.Date2 = (DateTime)newValue;
            });

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(DateTimeRangePickerCell), null, BindingMode.OneWay, null, propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (DateTimeRangePickerCell)bindable;
                control.Text = (string)newValue;
            });

        public static readonly BindableProperty MinimumDateProperty =
           BindableProperty.Create("MinimumDate", typeof(DateTime), typeof(DateTimeRangePickerCell), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
           {
               var control = (DateTimeRangePickerCell)bindable;
               control.MinimumDate = (DateTime)newValue;
           });

        public static readonly BindableProperty MaximumDateProperty =
           BindableProperty.Create("MaximumDate", typeof(DateTime), typeof(DateTimeRangePickerCell), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
           {
               var control = (DateTimeRangePickerCell)bindable;
               control.MaximumDate = (DateTime)newValue;
           });

        /// <summary>
        /// Fills and expands so both pickers are pushed to the right end of the row.
        /// </summary>
        Label _label = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        /// <summary>
        /// Feeds Date1 and is the only picker bounded by MinimumDate.
        /// </summary>
        DatePicker _datepicker1 = new DatePicker();
        /// <summary>
        /// Feeds Date2 and is the only picker bounded by MaximumDate.
        /// </summary>
        DatePicker _datepicker2 = new DatePicker();

        public DateTimeRangePickerCell()
        {
            var _stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(16, 0, 14, 0)
            };

            _stackLayout.Children.Add(_label);
            _stackLayout.Children.Add(_datepicker1);
            _stackLayout.Children.Add(_datepicker2);

            View = _stackLayout;

            // Each picker gets its own handler, so a selection changes only its matching property.
            _datepicker1.DateSelected += _datepicker1_DateSelected;
            _datepicker2.DateSelected += _datepicker2_DateSelected;
        }

        public DateTime Date1
        {
            // Returns midnight of the stored day, so a value at 09:30 reads back without its time
            // of day.
            get { return ((DateTime)GetValue(Date1Property)).Date; }
            set
            {
                // Stores the value before touching the picker so bindings update even if the
                // picker already shows it; the comparison skips a redundant picker write.
                SetValue(Date1Property, value);
                if (_datepicker1.Date != value)
                {
                    _datepicker1.Date = value;
                }
            }
        }

        public DateTime Date2
        {
            get { return ((DateTime)GetValue(Date2Property)).Date; }
            set
            {
                SetValue(Date2Property, value);
                if (_datepicker2.Date != value)
                {
                    _datepicker2.Date = value;
                }
            }
        }

        /// <summary>
        /// User picks go through the Date1 setter, so the two-way binding updates its source and
        /// the picker is not written again.
        /// </summary>
        void _datepicker1_DateSelected(object sender, DateChangedEventArgs e)
        {
            Date1 = e.NewDate;
        }
        void _datepicker2_DateSelected(object sender, DateChangedEventArgs e)
        {
            Date2 = e.NewDate;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
                _label.Text = value;
            }
        }

        public DateTime MinimumDate
        {
            get { return ((DateTime)GetValue(MinimumDateProperty)).Date; }
            set
            {
                SetValue(MinimumDateProperty, value);
                // Limits only the start picker; the end picker keeps its own default minimum.
                if (_datepicker1.MinimumDate != value)
                {
                    _datepicker1.MinimumDate = value;
                }
            }
        }

        public DateTime MaximumDate
        {
            get { return ((DateTime)GetValue(MaximumDateProperty)).Date; }
            set
            {
                SetValue(MaximumDateProperty, value);
                // Limits only the end picker; the start picker keeps its own default maximum.
                if (_datepicker2.MaximumDate != value)
                {
                    _datepicker2.MaximumDate = value;
                }
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // IsEnabled on Cell does not reach the inner controls by itself, so it is copied onto
            // both pickers.
            if (propertyName == nameof(IsEnabled))
            {
                _datepicker1.IsEnabled = IsEnabled;
                _datepicker2.IsEnabled = IsEnabled;
            }
        }

    }
}
