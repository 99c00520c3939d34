// Stand-in for Telerik UI for WPF: gauges (RadRadialGauge, RadialScale, BarIndicator, GaugeRange).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Gauge
{
    public class GaugeRange : DependencyObject
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double StartWidth { get; set; }
        public double EndWidth { get; set; }
        public Brush Background { get; set; }
        public Brush LabelForeground { get; set; }
        public Brush TickBackground { get; set; }
        public Brush IndicatorBackground { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class GaugeRangeCollection : ObservableCollection<GaugeRange>
    {
    }

    public class BarIndicator : Control
    {
    }

    public class RadialScale : Control
    {
        public static readonly DependencyProperty RangesProperty =
            DependencyProperty.Register(nameof(Ranges), typeof(GaugeRangeCollection), typeof(RadialScale));

        public GaugeRangeCollection Ranges { get => (GaugeRangeCollection)GetValue(RangesProperty); set => SetValue(RangesProperty, value); }

        public Collection<UIElement> Indicators { get; } = new Collection<UIElement>();
    }
}

namespace Telerik.Windows.Controls
{
    public class RadRadialGauge : ContentControl
    {
    }
}
