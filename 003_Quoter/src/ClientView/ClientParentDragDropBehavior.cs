/*
 * Turns a RadTreeListView into an editor for the client parent hierarchy through an attached
 * IsEnabled property. Setting it true switches on the grid's drag features and hooks preview
 * drag-start and drag-end handlers, and setting it false turns drag off and unhooks them. Drag
 * start cancels the drag unless the main view model allows client management and every dragged
 * item is a saved client. Drag end works out the new parent from the drop target and drop
 * position, then applies it through the main view model on a later dispatcher pass.
 */
using Telerik.Windows.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NLog;

namespace Quoter.ClientView
{
    public static class ClientParentDragDropBehavior
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsEnabled",
                typeof(bool),
                typeof(ClientParentDragDropBehavior),
                new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
            => (bool)obj.GetValue(IsEnabledProperty);

        public static void SetIsEnabled(DependencyObject obj, bool value)
            => obj.SetValue(IsEnabledProperty, value);

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only RadTreeListView targets are wired up; on any other element the value is stored
            // but does nothing.
            if (d is not RadTreeListView grid)
                return;

            if ((bool)e.NewValue)
            {
                grid.IsDragDropEnabled        = true;
                grid.IsDragPreviewEnabled     = true;
                grid.IsDragTooltipEnabled     = true;
                grid.IsDropPreviewLineEnabled = true;

                grid.AddHandler(RadTreeListView.PreviewDragStartedEvent,
                    new RadTreeListViewDragEventHandler(OnPreviewDragStarted));
                grid.AddHandler(RadTreeListView.PreviewDragEndedEvent,
                    new RadTreeListViewDragEndedEventHandler(OnPreviewDragEnded));
            }
            else
            {
                grid.IsDragDropEnabled = false;
                // A new delegate for the same static method compares equal to the one added, so
                // this removes the earlier handler.
                grid.RemoveHandler(RadTreeListView.PreviewDragStartedEvent,
                    new RadTreeListViewDragEventHandler(OnPreviewDragStarted));
                grid.RemoveHandler(RadTreeListView.PreviewDragEndedEvent,
                    new RadTreeListViewDragEndedEventHandler(OnPreviewDragEnded));
            }
        }

        private static void OnPreviewDragStarted(object? sender, RadTreeListViewDragEventArgs e)
        {
            if (sender is not RadTreeListView grid) return;

            // The grid's own DataContext is tried first, and the visual tree above it only if that
            // is not a ClientMainViewModel.
            ClientMainViewModel? mainVm = grid.DataContext as ClientMainViewModel ?? FindMainViewModel(grid);

            // Comparing with true covers both a missing view model and a denied permission, and
            // either one cancels the drag.
            if (mainVm?.CanManageClients != true)
            {
                e.Handled = true;
                return;
            }

            // Block new clients and root from being dragged
            var draggedClients = e.DraggedItems
                ?.OfType<ClientViewModel>().ToList();

            // A drag with no ClientViewModel items at all is cancelled too.
            if (draggedClients == null || draggedClients.Count == 0 ||
                draggedClients.Any(c => c.idClient == 0))
            {
                e.Handled = true;
            }
        }

        private static void OnPreviewDragEnded(object? sender, RadTreeListViewDragEndedEventArgs e)
        {
            // The event is marked handled before any early return, so no exit path leaves it open
            // for the control's own handling.
            e.Handled = true;

            // Nothing to do if the drag was canceled (e.g. Escape key)
            if (e.IsCanceled)
                return;

            if (sender is not RadTreeListView grid)
                return;

            // Unlike drag start, clients with id 0 are filtered out here rather than rejecting the
            // whole drop.
            var draggedClients = e.DraggedItems?
                .OfType<ClientViewModel>()
                .Where(c => c.idClient != 0)
                .ToList();

            if (draggedClients == null || draggedClients.Count == 0)
                return;

            var targetClient = (e.TargetDropItem as FrameworkElement)?.DataContext as ClientViewModel;

            if (targetClient == null || targetClient.idClient == 0)
                return;

            // Dropping a client on itself, or next to itself, changes nothing.
            if (draggedClients.Any(c => c.idClient == targetClient.idClient))
                return;

            ClientMainViewModel? mainVm = grid.DataContext as ClientMainViewModel ?? FindMainViewModel(grid);
            if (mainVm == null)
                return;

            if (e.DropPosition == TreeListViewDropPosition.Inside)
            {
                // Skips the drop if the target sits below any dragged client, since making a
                // client the parent of its own ancestor would form a cycle.
                if (draggedClients.Any(c => mainVm.IsDescendantOf(targetClient.idClient, c.idClient)))
                    return;

                // Defer so the control's internal drag-end processing finishes first
                grid.Dispatcher.BeginInvoke(() =>
                {
                    mainVm.SetParentForClients(draggedClients, targetClient);
                    grid.ExpandAllHierarchyItems();
                });
            }
            else
            {
                // For a drop before or after the target, the dragged clients become its siblings,
                // so they take its parent, or become roots when it has none; Background priority
                // lets the control's pending work run first.
                grid.Dispatcher.BeginInvoke(() =>
                {
                    if (targetClient.ParentClientId.HasValue)
                    {
                        var all = mainVm.GetAllClientsFlat().ToList();
                        // The parent is found by id in the flattened list of all clients.
                        var parent = all.FirstOrDefault(c => c.idClient == targetClient.ParentClientId.Value);
                        
                        if (parent != null)
                            mainVm.SetParentForClients(draggedClients, parent);
                        
                        grid.ExpandHierarchyItem(parent);
                    }
                    else
                    {
                        foreach (var client in draggedClients)
                            mainVm.RemoveParentForClient(client);
                    }
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Walks up from the element's visual parent and returns the first DataContext that is a
        /// ClientMainViewModel, or null once the tree root is passed.
        /// </summary>
        private static ClientMainViewModel? FindMainViewModel(DependencyObject start)
        {
            DependencyObject? current = VisualTreeHelper.GetParent(start);
            while (current != null)
            {
                if (current is FrameworkElement fe && fe.DataContext is ClientMainViewModel vm)
                    return vm;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }
    }
}
