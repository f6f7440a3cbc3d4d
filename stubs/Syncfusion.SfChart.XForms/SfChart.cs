// Stand-in for Syncfusion.SfChart.XForms (SfChart): a Xamarin.Forms view that keeps the chart's axes,
// legend, series and behaviours, and hands its binding context on to them so that bindings set on
// those parts resolve. Written from the callers in src; there is no drawing here.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    static class Parts
    {
        internal static BindableProperty Create<TOwner, T>(string name, T value = default) =>
            BindableProperty.Create(name, typeof(T), typeof(TOwner), value);

        /// <summary>A property holding a part that takes the owner's binding context.</summary>
        internal static BindableProperty Child<TOwner, T>(string name) where T : BindableObject =>
            BindableProperty.Create(name, typeof(T), typeof(TOwner), null, propertyChanged: (b, o, n) => Pass(b, (BindableObject)n));

        internal static void Pass(BindableObject owner, params BindableObject[] parts)
        {
            foreach (var part in parts)
                if (part != null)
                    BindableObject.SetInheritedBindingContext(part, owner.BindingContext);
        }

        internal static ObservableCollection<T> Collection<T>(BindableObject owner) where T : BindableObject
        {
            var parts = new ObservableCollection<T>();
            parts.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    Pass(owner, e.NewItems.Cast<BindableObject>().ToArray());
            };
            return parts;
        }
    }

    public class SfChart : View
    {
        public static readonly BindableProperty PrimaryAxisProperty = Parts.Child<SfChart, ChartAxis>(nameof(PrimaryAxis));
        public static readonly BindableProperty SecondaryAxisProperty = Parts.Child<SfChart, ChartAxis>(nameof(SecondaryAxis));
        public static readonly BindableProperty LegendProperty = Parts.Child<SfChart, ChartLegend>(nameof(Legend));

        public SfChart()
        {
            Series = Parts.Collection<ChartSeries>(this);
            ChartBehaviors = Parts.Collection<ChartBehavior>(this);
        }

        public ChartAxis PrimaryAxis { get => (ChartAxis)GetValue(PrimaryAxisProperty); set => SetValue(PrimaryAxisProperty, value); }
        public ChartAxis SecondaryAxis { get => (ChartAxis)GetValue(SecondaryAxisProperty); set => SetValue(SecondaryAxisProperty, value); }
        public ChartLegend Legend { get => (ChartLegend)GetValue(LegendProperty); set => SetValue(LegendProperty, value); }
        public ObservableCollection<ChartSeries> Series { get; }
        public ObservableCollection<ChartBehavior> ChartBehaviors { get; }

#pragma warning disable CS0067 // raised by a touch on a segment, which only the phone can make
        public event EventHandler<ChartSelectionChangingEventArgs> SelectionChanging;
#pragma warning restore CS0067

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Parts.Pass(this, PrimaryAxis, SecondaryAxis, Legend);
            Parts.Pass(this, Series.ToArray());
            Parts.Pass(this, ChartBehaviors.ToArray());
        }
    }

    public class ChartSelectionChangingEventArgs : EventArgs { }

    public abstract class ChartAxis : BindableObject
    {
        public static readonly BindableProperty TitleProperty = Parts.Child<ChartAxis, ChartAxisTitle>(nameof(Title));
        public static readonly BindableProperty LabelStyleProperty = Parts.Child<ChartAxis, ChartAxisLabelStyle>(nameof(LabelStyle));

        public ChartAxisTitle Title { get => (ChartAxisTitle)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ChartAxisLabelStyle LabelStyle { get => (ChartAxisLabelStyle)GetValue(LabelStyleProperty); set => SetValue(LabelStyleProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Parts.Pass(this, Title, LabelStyle);
        }
    }

    public class CategoryAxis : ChartAxis { }

    public class NumericalAxis : ChartAxis { }

    public class ChartAxisTitle : BindableObject
    {
        public static readonly BindableProperty TextProperty = Parts.Create<ChartAxisTitle, string>(nameof(Text));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    public class ChartLabelStyle : BindableObject
    {
        public static readonly BindableProperty FontProperty = Parts.Create<ChartLabelStyle, Font>(nameof(Font));

        public Font Font { get => (Font)GetValue(FontProperty); set => SetValue(FontProperty, value); }
    }

    public class ChartAxisLabelStyle : ChartLabelStyle
    {
        public static readonly BindableProperty LabelFormatProperty = Parts.Create<ChartAxisLabelStyle, string>(nameof(LabelFormat));

        public string LabelFormat { get => (string)GetValue(LabelFormatProperty); set => SetValue(LabelFormatProperty, value); }
    }

    public class DataMarkerLabelStyle : ChartLabelStyle
    {
        public static readonly BindableProperty LabelFormatProperty = Parts.Create<DataMarkerLabelStyle, string>(nameof(LabelFormat));

        public string LabelFormat { get => (string)GetValue(LabelFormatProperty); set => SetValue(LabelFormatProperty, value); }
    }

    public class ChartLegendLabelStyle : ChartLabelStyle { }

    public class ChartLegend : BindableObject
    {
        public static readonly BindableProperty ToggleSeriesVisibilityProperty = Parts.Create<ChartLegend, bool>(nameof(ToggleSeriesVisibility));
        public static readonly BindableProperty LabelStyleProperty = Parts.Child<ChartLegend, ChartLegendLabelStyle>(nameof(LabelStyle));

        public bool ToggleSeriesVisibility { get => (bool)GetValue(ToggleSeriesVisibilityProperty); set => SetValue(ToggleSeriesVisibilityProperty, value); }
        public ChartLegendLabelStyle LabelStyle { get => (ChartLegendLabelStyle)GetValue(LabelStyleProperty); set => SetValue(LabelStyleProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Parts.Pass(this, LabelStyle);
        }
    }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = Parts.Create<ChartSeries, object>(nameof(ItemsSource));
        public static readonly BindableProperty XBindingPathProperty = Parts.Create<ChartSeries, string>(nameof(XBindingPath));
        public static readonly BindableProperty YBindingPathProperty = Parts.Create<ChartSeries, string>(nameof(YBindingPath));
        public static readonly BindableProperty LabelProperty = Parts.Create<ChartSeries, string>(nameof(Label));
        public static readonly BindableProperty DataMarkerProperty = Parts.Child<ChartSeries, ChartDataMarker>(nameof(DataMarker));
        public static readonly BindableProperty ColorModelProperty = Parts.Child<ChartSeries, ChartColorModel>(nameof(ColorModel));

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string XBindingPath { get => (string)GetValue(XBindingPathProperty); set => SetValue(XBindingPathProperty, value); }
        public string YBindingPath { get => (string)GetValue(YBindingPathProperty); set => SetValue(YBindingPathProperty, value); }
        /// <summary>The series' name in the legend.</summary>
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public ChartDataMarker DataMarker { get => (ChartDataMarker)GetValue(DataMarkerProperty); set => SetValue(DataMarkerProperty, value); }
        public ChartColorModel ColorModel { get => (ChartColorModel)GetValue(ColorModelProperty); set => SetValue(ColorModelProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Parts.Pass(this, DataMarker, ColorModel);
        }
    }

    public class ColumnSeries : ChartSeries
    {
        public static readonly BindableProperty WidthProperty = Parts.Create<ColumnSeries, double>(nameof(Width), 0.8);
        public static readonly BindableProperty SpacingProperty = Parts.Create<ColumnSeries, double>(nameof(Spacing));

        /// <summary>Share of its slot that a column fills.</summary>
        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public class ChartDataMarker : BindableObject
    {
        public static readonly BindableProperty LabelStyleProperty = Parts.Child<ChartDataMarker, DataMarkerLabelStyle>(nameof(LabelStyle));

        public DataMarkerLabelStyle LabelStyle { get => (DataMarkerLabelStyle)GetValue(LabelStyleProperty); set => SetValue(LabelStyleProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Parts.Pass(this, LabelStyle);
        }
    }

    /// <summary>
    /// Only Metro is defined in this stub; the library's palette enum has further members, such as
    /// Custom.
    /// </summary>
    public enum ChartColorPalette { Metro }

    public class ChartColorModel : BindableObject
    {
        public static readonly BindableProperty PaletteProperty = Parts.Create<ChartColorModel, ChartColorPalette>(nameof(Palette));

        public ChartColorPalette Palette { get => (ChartColorPalette)GetValue(PaletteProperty); set => SetValue(PaletteProperty, value); }
    }

    /// <summary>
    /// These behaviours carry no settings and do nothing here; in the library, ChartZoomPanBehavior
    /// lets the user zoom and pan the chart.
    /// </summary>
    public abstract class ChartBehavior : BindableObject { }

    public class ChartZoomPanBehavior : ChartBehavior { }

    /// <summary>A point of a series: its category or x value and its y value.</summary>
    public class ChartDataPoint
    {
        public ChartDataPoint(object xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public object XValue { get; set; }
        public double YValue { get; set; }
    }
}
