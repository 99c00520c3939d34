// Stand-in for Telerik UI for WPF: RadLayoutControl and its groups.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class LayoutControlGroupBase : ItemsControl
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(LayoutControlGroupBase), new PropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Stored only. Nothing here lays out by it, so items fall back to the plain ItemsControl
        /// panel, while Telerik arranges children along this orientation.
        /// </summary>
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
    }

    public class RadLayoutControl : LayoutControlGroupBase
    {
    }

    public class LayoutControlGroup : LayoutControlGroupBase
    {
    }

    public class LayoutControlExpanderGroup : LayoutControlGroup
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(LayoutControlExpanderGroup));
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(LayoutControlExpanderGroup));

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
    }
}
