/*
 * Provides a table cell that shows a label beside either a DatePicker or a TimePicker and exposes
 * their values as bindable properties. Each bindable property's change callback calls the matching
 * CLR setter, which stores the value and pushes it into the inner control, so values from bindings
 * and from code take the same path. User input flows back the other way: the date picker's
 * DateSelected event and the time picker's Time change write into Date and Time, and their two-way
 * bindings then update the source. PickerType decides which picker is visible, and IsEnabled is
 * copied onto both.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace commerce.Controls
{
    public class DateTimePickerCell : ViewCell
    {
       public static readonly BindableProperty BlockedDatesProperty =
            BindableProperty.Create("BlockedDates", typeof(List<DateTime>), typeof(DateTimePickerCell), default(List<DateTime>), BindingMode.OneWay);

        /// <summary>
        /// Two-way so a date the user picks reaches the bound source; the callback sends binding
        /// writes through the Date setter, which updates the inner DatePicker.
        /// </summary>
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create("Date", typeof(DateTime), typeof(DateTimePickerCell), DateTime.Today, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (DateTimePickerCell)bindable;
                control.Date = (DateTime)newValue;
            });

        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create("Time", typeof(TimeSpan), typeof(DateTimePickerCell), TimeSpan.Zero, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((DateTimePickerCell)bindable).Time = (TimeSpan)newValue);

        /// <summary>
        /// Defaults to Date, so a new cell shows only the date picker until a binding or code sets
        /// PickerType to Time.
        /// </summary>
        public static readonly BindableProperty PickerTypeProperty =
            BindableProperty.Create("PickerType", typeof(DateTimePickerCellType), typeof(DateTimePickerCell), DateTimePickerCellType.Date, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) => ((DateTimePickerCell)bindable).PickerType = (DateTimePickerCellType)newValue);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(DateTimePickerCell), null, BindingMode.OneWay, null, propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (DateTimePickerCell)bindable;
                control.Text = (string)newValue;
            });
        public static readonly BindableProperty MinimumDateProperty =
           BindableProperty.Create("MinimumDate", typeof(DateTime), typeof(DateTimePickerCell), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
           {
               var control = (DateTimePickerCell)bindable;
               control.MinimumDate = (DateTime)newValue;
           }
           );

        public static readonly BindableProperty MaximumDateProperty =
           BindableProperty.Create("MaximumDate", typeof(DateTime), typeof(DateTimePickerCell), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
           {
               var control = (DateTimePickerCell)bindable;
               control.MaximumDate = (DateTime)newValue;
           });

        StackLayout _stackLayout;
        DatePicker _datepicker = new DatePicker();
        Xamarin.Forms.TimePicker _timepicker = new TimePicker();
        /// <summary>
        /// Fills and expands horizontally, so the label takes the spare width and the visible
        /// picker sits at the right end of the row.
        /// </summary>
        Xamarin.Forms.Label _label = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };

        public DateTimePickerCell()
        {

            _stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(16, 0, 14, 0)
            };

            // Both pickers are always children and only their IsVisible flags change, so switching
            // PickerType never rebuilds the layout.
            _stackLayout.Children.Add(_label);
            _stackLayout.Children.Add(_datepicker);
            _stackLayout.Children.Add(_timepicker);

            // Set here because a bindable property's change callback does not run for its default
            // value, so the PickerType setter would not set these flags on a fresh cell.
            _datepicker.IsVisible = PickerType == DateTimePickerCellType.Date;
            _timepicker.IsVisible = PickerType == DateTimePickerCellType.Time;

            View = _stackLayout;

            _datepicker.DateSelected += _datepicker_DateSelected;
            // TimePicker raises no selection event, so its PropertyChanged is filtered to the Time
            // property; the inequality check skips the write when the cell already holds that
            // time, as it does right after the Time setter pushed it into the picker.
            _timepicker.PropertyChanged += (sender, e) =>
            {
                var _time = sender as Xamarin.Forms.TimePicker;
                if (_time != null && e.PropertyName == Xamarin.Forms.TimePicker.TimeProperty.PropertyName)
                {
                    if (_time.Time != Time)
                    {
                        Time = _time.Time;
                    }
                }
            };
        }

        public List<DateTime> BlockedDates
        {
            get { return (List<DateTime>)GetValue(BlockedDatesProperty); }
            set { SetValue(BlockedDatesProperty, value); }
        }

        public DateTime Date
        {
            // Strips the time of day, so a stored value at 15:45 reads back as midnight of the
            // same day.
            get { return ((DateTime)GetValue(DateProperty)).Date; }
            set
            {
                // SetValue runs first so the bindable store and bindings update even when the
                // picker already shows the value; the comparison avoids a redundant write to the
                // picker.
                SetValue(DateProperty, value);
                if (_datepicker.Date != value)
                {
                    _datepicker.Date = value;
                }
            }
        }

        public TimeSpan Time
        {
            get { return (TimeSpan)GetValue(TimeProperty); }
            set
            {
                SetValue(TimeProperty, value);
                if (_timepicker.Time != value)
                {
                    _timepicker.Time = value;
                }
            }
        }

        public DateTimePickerCellType PickerType
        {
            get { return (DateTimePickerCellType)GetValue(PickerTypeProperty); }
            set
            {
                SetValue(PickerTypeProperty, value);
                // Exactly one picker is visible for either enum value; PickerType read here
                // already returns the value just stored.
                _datepicker.IsVisible = PickerType == DateTimePickerCellType.Date;
                _timepicker.IsVisible = PickerType == DateTimePickerCellType.Time;

            }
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
                // Only the DatePicker gets this limit; the TimePicker is not constrained by this
                // cell.
                if (_datepicker.MinimumDate != value)
                {
                    _datepicker.MinimumDate = value;
                }
            }
        }

        public DateTime MaximumDate
        {
            get { return ((DateTime)GetValue(MaximumDateProperty)).Date; }
            set
            {
                SetValue(MaximumDateProperty, value);
                if (_datepicker.MaximumDate != value)
                {
                    _datepicker.MaximumDate = value;
                }
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Cell's IsEnabled does not reach the inner controls by itself, so changes are copied
            // onto both pickers; the label is left as it is.
            if (propertyName == nameof(IsEnabled))
            {
                _datepicker.IsEnabled = IsEnabled;
                _timepicker.IsEnabled = IsEnabled;
            }
        }

        void _datepicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Routes user picks through the Date setter so the two-way binding updates its source;
            // the setter's comparison then finds the picker already holds the date.
            Date = e.NewDate;
        }

        /// <summary>
        /// Selects the visible picker: Date shows the DatePicker, Time shows the TimePicker.
        /// </summary>
        public enum DateTimePickerCellType
        {
            Date,
            Time
        }

    }
}
