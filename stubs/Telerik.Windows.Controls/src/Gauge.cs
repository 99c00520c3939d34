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
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(BarIndicator));

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    }

    public class RadialScale : Control
    {
        public static readonly DependencyProperty RangesProperty =
            DependencyProperty.Register(nameof(Ranges), typeof(GaugeRangeCollection), typeof(RadialScale));
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register(nameof(Min), typeof(double), typeof(RadialScale));
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register(nameof(Max), typeof(double), typeof(RadialScale), new PropertyMetadata(100.0));
        public static readonly DependencyProperty MajorTickStepProperty =
            DependencyProperty.Register(nameof(MajorTickStep), typeof(double), typeof(RadialScale));

        public double Min { get => (double)GetValue(MinProperty); set => SetValue(MinProperty, value); }
        public double Max { get => (double)GetValue(MaxProperty); set => SetValue(MaxProperty, value); }
        public double MajorTickStep { get => (double)GetValue(MajorTickStepProperty); set => SetValue(MajorTickStepProperty, value); }

        public GaugeRangeCollection Ranges { get => (GaugeRangeCollection)GetValue(RangesProperty); set => SetValue(RangesProperty, value); }

        /// <summary>
        /// Indicators added here are only stored. Unlike in Telerik's scale, they are not placed in
        /// the visual tree or drawn.
        /// </summary>
        public Collection<UIElement> Indicators { get; } = new Collection<UIElement>();
    }
}

namespace Telerik.Windows.Controls
{
    public class RadRadialGauge : ContentControl
    {
    }
}
