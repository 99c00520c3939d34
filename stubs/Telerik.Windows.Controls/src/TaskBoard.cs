// Stand-in for Telerik UI for WPF: RadTaskBoard, its columns and column drag-drop behaviour.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.DragDrop.Behaviors;

namespace Telerik.Windows.Controls
{
    public class TaskBoardColumn : DependencyObject
    {
        public object GroupName { get; set; }
        public object Header { get; set; }
        public bool IsExpanded { get; set; } = true;
        public IList Items { get; } = new ObservableCollection<object>();
    }

    public class RadTaskBoardItem : ContentControl
    {
    }

    public class RadTaskBoard : ItemsControl
    {
        public static readonly DependencyProperty GroupMemberPathProperty =
            DependencyProperty.Register(nameof(GroupMemberPath), typeof(string), typeof(RadTaskBoard));
        public static readonly DependencyProperty IsDragDropEnabledProperty =
            DependencyProperty.Register(nameof(IsDragDropEnabled), typeof(bool), typeof(RadTaskBoard), new PropertyMetadata(true));
        public static readonly DependencyProperty ColumnHeaderTemplateProperty =
            DependencyProperty.Register(nameof(ColumnHeaderTemplate), typeof(DataTemplate), typeof(RadTaskBoard));
        public static readonly DependencyProperty DragDropBehaviorProperty =
            DependencyProperty.Register(nameof(DragDropBehavior), typeof(Telerik.Windows.Controls.TaskBoard.TaskBoardColumnDragDropBehavior), typeof(RadTaskBoard));

        public string GroupMemberPath { get => (string)GetValue(GroupMemberPathProperty); set => SetValue(GroupMemberPathProperty, value); }
        public bool IsDragDropEnabled { get => (bool)GetValue(IsDragDropEnabledProperty); set => SetValue(IsDragDropEnabledProperty, value); }
        public DataTemplate ColumnHeaderTemplate { get => (DataTemplate)GetValue(ColumnHeaderTemplateProperty); set => SetValue(ColumnHeaderTemplateProperty, value); }
        public Telerik.Windows.Controls.TaskBoard.TaskBoardColumnDragDropBehavior DragDropBehavior
        {
            get => (Telerik.Windows.Controls.TaskBoard.TaskBoardColumnDragDropBehavior)GetValue(DragDropBehaviorProperty);
            set => SetValue(DragDropBehaviorProperty, value);
        }

        /// <summary>
        /// Columns and their Items hold only what callers add. Unlike Telerik, setting
        /// GroupMemberPath and ItemsSource does not build columns or sort items into them.
        /// </summary>
        public ObservableCollection<TaskBoardColumn> Columns { get; } = new ObservableCollection<TaskBoardColumn>();
    }
}

namespace Telerik.Windows.Controls.TaskBoard
{
    public class TaskBoardColumnDragDropState : DragDropState
    {
        public TaskBoardColumn TargetColumn { get; set; }
    }

    /// <summary>
    /// Defines no drop handling of its own. Telerik's behaviour moves a dropped item into the
    /// TargetColumn.
    /// </summary>
    public class TaskBoardColumnDragDropBehavior : DragDropBehavior<DragDropState>
    {
    }
}
