// Stand-in for Telerik UI for WPF: RadTreeListView, its rows, table definitions and drag events.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;

namespace Telerik.Windows.Controls.TreeListView
{
    public class TreeListViewRow : Telerik.Windows.Controls.GridView.GridViewRow
    {
    }
}

namespace Telerik.Windows.Controls
{
    public enum DropPosition
    {
        Before,
        Inside,
        After,
    }

    public enum TreeListViewDropPosition
    {
        Before,
        Inside,
        After,
    }

    public class RadTreeListViewDragEventArgs : RadRoutedEventArgs
    {
        public RadTreeListViewDragEventArgs(RoutedEvent routedEvent, IEnumerable<object> draggedItems) : base(routedEvent)
        {
            DraggedItems = draggedItems;
        }

        public IEnumerable<object> DraggedItems { get; }
    }

    public class RadTreeListViewDragEndedEventArgs : RadTreeListViewDragEventArgs
    {
        public RadTreeListViewDragEndedEventArgs(RoutedEvent routedEvent, IEnumerable<object> draggedItems) : base(routedEvent, draggedItems) { }

        public bool IsCanceled { get; set; }
        public object TargetDropItem { get; set; }
        public TreeListViewDropPosition DropPosition { get; set; }
    }

    public delegate void RadTreeListViewDragEventHandler(object sender, RadTreeListViewDragEventArgs e);
    public delegate void RadTreeListViewDragEndedEventHandler(object sender, RadTreeListViewDragEndedEventArgs e);

    public class TreeListViewTableDefinition : DependencyObject
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(TreeListViewTableDefinition));

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    }

    public class RadTreeListView : GridViewDataControl
    {
        /// <summary>
        /// These events are registered, but nothing here raises them. The drag flags below only
        /// store values, so no drag and drop happens as it does in Telerik.
        /// </summary>
        public static readonly RoutedEvent PreviewDragStartedEvent =
            EventManager.RegisterRoutedEvent("PreviewDragStarted", RoutingStrategy.Tunnel, typeof(RadTreeListViewDragEventHandler), typeof(RadTreeListView));
        public static readonly RoutedEvent PreviewDragEndedEvent =
            EventManager.RegisterRoutedEvent("PreviewDragEnded", RoutingStrategy.Tunnel, typeof(RadTreeListViewDragEndedEventHandler), typeof(RadTreeListView));

        public Collection<TreeListViewTableDefinition> ChildTableDefinitions { get; } = new Collection<TreeListViewTableDefinition>();

        /// <summary>The column that shows the expand/collapse toggles.</summary>
        public int HierarchyColumnIndex { get; set; }
        public bool IsDragDropEnabled { get; set; }
        public bool IsDragPreviewEnabled { get; set; }
        public bool IsDragTooltipEnabled { get; set; }
        public bool IsDropPreviewLineEnabled { get; set; }

        protected override DependencyObject GetContainerForItemOverride() => new TreeListView.TreeListViewRow();

        /// <summary>
        /// Both expand methods do nothing here. In Telerik they expand the given item's row, or
        /// every row, to show its children.
        /// </summary>
        public void ExpandHierarchyItem(object item) { }
        public void ExpandAllHierarchyItems() { }
    }
}
