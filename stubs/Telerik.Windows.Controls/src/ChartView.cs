// Stand-in for Telerik UI for WPF: ChartView (RadPieChart, RadCartesianChart, series, axes, selection behaviour) and Telerik.Charting data points.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

namespace Telerik.Charting
{
    public class DataPoint
    {
        public object DataItem { get; set; }
        public bool IsSelected { get; set; }
        public int Index { get; set; }
    }

    public class CategoricalDataPoint : DataPoint
    {
    }

    public class PieDataPoint : DataPoint
    {
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    public enum ChartDataPointSelectionMode
    {
        None,
        Single,
    }

    public class ChartSelectionChangedEventArgs : EventArgs
    {
        public ChartSelectionChangedEventArgs(IList<DataPoint> addedPoints, IList<DataPoint> removedPoints)
        {
            AddedPoints = addedPoints;
            RemovedPoints = removedPoints;
        }

        public IList<DataPoint> AddedPoints { get; }
        public IList<DataPoint> RemovedPoints { get; }
    }

    public class ChartBehavior : DependencyObject
    {
        public RadChartBase Chart { get; internal set; }
    }

    public class ChartSelectionBehavior : ChartBehavior
    {
        public ChartDataPointSelectionMode DataPointSelectionMode { get; set; }

        /// <summary>
        /// Nothing raises this event in this stub, which does no hit testing, whereas Telerik
        /// raises it when a data point is selected or deselected.
        /// </summary>
        public event EventHandler<ChartSelectionChangedEventArgs> SelectionChanged;
    }

    public class ChartBehaviorCollection : ObservableCollection<ChartBehavior>
    {
        private readonly RadChartBase owner;

        public ChartBehaviorCollection(RadChartBase owner) { this.owner = owner; }

        protected override void InsertItem(int index, ChartBehavior item)
        {
            base.InsertItem(index, item);
            if (item != null) item.Chart = owner;
        }
    }

    public class ChartSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataPointBinding ValueBinding { get; set; }

        /// <summary>
        /// Has an empty body in this stub, so no animation runs, unlike Telerik, which replays the
        /// series animation.
        /// </summary>
        public void PlaySeriesAnimation() { }
    }

    public class PieSeries : ChartSeries
    {
        public StyleSelector DefaultSliceStyleSelector { get; set; }
        public bool ShowLabels { get; set; }
        /// <summary>
        /// Stays empty in this stub, since nothing reads ItemsSource or ValueBinding, whereas
        /// Telerik fills it with one point per data item.
        /// </summary>
        public IList<PieDataPoint> DataPoints { get; } = new List<PieDataPoint>();

        /// <summary>
        /// Never raised in this stub, because no animation ever plays.
        /// </summary>
        public event EventHandler SeriesAnimationCompleted;

        public void PlayPointAnimations() { }
    }

    public class BarSeries : ChartSeries
    {
        public DataPointBinding CategoryBinding { get; set; }
    }

    [System.ComponentModel.TypeConverter(typeof(DataPointBindingConverter))]
    public abstract class DataPointBinding
    {
    }

    /// <summary>Binds a data point value to a property of the data item by name (as XAML's string form gives it).</summary>
    public class PropertyNameDataPointBinding : DataPointBinding
    {
        public PropertyNameDataPointBinding(string propertyName) { PropertyName = propertyName; }

        public string PropertyName { get; set; }
    }

    public class DataPointBindingConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) =>
            value is string name ? new PropertyNameDataPointBinding(name) : base.ConvertFrom(context, culture, value);
    }

    public class CartesianAxis : Control
    {
    }

    public class LinearAxis : CartesianAxis
    {
    }

    public class CategoricalAxis : CartesianAxis
    {
    }
}

namespace Telerik.Windows.Controls
{
    public class RadChartBase : Control
    {
        public RadChartBase() { Behaviors = new ChartBehaviorCollection(this); }

        public ChartBehaviorCollection Behaviors { get; }
    }

    [System.Windows.Markup.ContentProperty(nameof(Series))]
    public class RadPieChart : RadChartBase
    {
        public ObservableCollection<PieSeries> Series { get; } = new ObservableCollection<PieSeries>();
    }

    [System.Windows.Markup.ContentProperty(nameof(Series))]
    public class RadCartesianChart : RadChartBase
    {
        public CartesianAxis HorizontalAxis { get; set; }
        public CartesianAxis VerticalAxis { get; set; }
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
    }
}
