// Stand-in for Telerik UI for WPF: RadDiagram and the diagram model it binds to (Telerik.Windows.Diagrams.Core).
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Diagrams.Core
{
    public interface ILink
    {
        object Source { get; set; }
        object Target { get; set; }
    }

    public interface ILink<T> : ILink
    {
        new T Source { get; set; }
        new T Target { get; set; }
    }

    public interface IGraphSource
    {
        IEnumerable Items { get; }
        IEnumerable<ILink> Links { get; }
    }

    public interface IShape
    {
        Rect ActualBounds { get; }
        object Content { get; set; }
    }

    public enum LayoutType
    {
        Tree,
    }

    public enum TreeLayoutType
    {
        Undefined,
        MindmapHorizontal,
    }

    public class TreeLayoutSettings
    {
        public TreeLayoutType TreeLayoutType { get; set; }
        public double VerticalDistance { get; set; }
        public bool AnimateTransitions { get; set; }
        public IList<IShape> Roots { get; } = new List<IShape>();
    }

    public static class Utils
    {
        public static bool IsNanOrInfinity(double value) => double.IsNaN(value) || double.IsInfinity(value);
    }
}

namespace Telerik.Windows.Controls.Diagrams
{
    public class RadDiagramShapeBase : ContentControl, IShape
    {
        public Rect ActualBounds => new Rect(0, 0, ActualWidth, ActualHeight);
    }
}

namespace Telerik.Windows.Controls
{
    public class RadDiagram : ItemsControl
    {
        /// <summary>
        /// Copies only Items into ItemsSource in this stub and ignores Links, so no connections
        /// appear, unlike Telerik, which also builds a connection for each link.
        /// </summary>
        public static readonly DependencyProperty GraphSourceProperty =
            DependencyProperty.Register(nameof(GraphSource), typeof(IGraphSource), typeof(RadDiagram),
                new PropertyMetadata(null, (d, e) => ((RadDiagram)d).ItemsSource = (e.NewValue as IGraphSource)?.Items));

        public IGraphSource GraphSource { get => (IGraphSource)GetValue(GraphSourceProperty); set => SetValue(GraphSourceProperty, value); }

        public IEnumerable<IShape> Shapes =>
            Items.Cast<object>().Select(item => ItemContainerGenerator.ContainerFromItem(item) as IShape ?? item as IShape).Where(s => s != null);

        public ItemContainerGenerator ContainerGenerator => ItemContainerGenerator;

        /// <summary>Diagram coordinates of a point given in control coordinates (no pan or zoom in the stand-in).</summary>
        public Point GetTransformedPoint(Point point) => point;

        /// <summary>
        /// Layout and AutoFit have empty bodies in this stub, so shapes are not arranged or fitted
        /// to the viewport as they are in Telerik.
        /// </summary>
        public void Layout(LayoutType type, object settings) { }

        public void AutoFit(Thickness padding, bool useAnimation) { }
    }
}
