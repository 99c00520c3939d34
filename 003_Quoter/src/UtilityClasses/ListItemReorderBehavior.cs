/*
 * Limits Telerik ListBox drag and drop to reordering within one list. A drop is allowed only when
 * the source and destination collections are the same. The drop moves the first dragged item to
 * the insert position with a single ObservableCollection Move, and base.Drop is not called.
 */
using System.Collections.ObjectModel;
using Quoter.Leads;
using Quoter.QuoteView;
using Telerik.Windows.DragDrop.Behaviors;

namespace Quoter.UtilityClasses;

public class ListItemReorderBehavior : ListBoxDragDropBehavior
{
    public override bool CanDrop(DragDropState state)
    {
        return state.DestinationItemsSource == state.SourceItemsSource && base.CanDrop(state);
    }

    protected override bool IsMovingItems(DragDropState state)
    {
        var result = base.IsMovingItems(state);
        foreach (var item in state.DraggedItems)
        {
            if (state.DestinationItemsSource?.Contains(item) ?? false)
                return true;
        }

        return false;
    }

    // Currently Only used for product reordering
    public override void Drop(DragDropState state)
    {
        if (state.DestinationItemsSource == state.SourceItemsSource)
        {
            if (state.InsertIndex != -1)
            {
                var list = state.DestinationItemsSource as ObservableCollection<qtProduct>;
                var enumerator = state.DraggedItems.GetEnumerator();
                enumerator.MoveNext();
                var item = enumerator.Current;
                var originIndex = state.SourceItemsSource.IndexOf(item);

                // Removing an item from above the insert point shifts later indices down by one,
                // so the target index is reduced by one in that case. Example: origin 1 and insert
                // 4 give Move(1, 3), while origin 3 and insert 0 give Move(3, 0).
                var targetIndex = originIndex < state.InsertIndex ? state.InsertIndex - 1 : state.InsertIndex;
                list.Move(originIndex, targetIndex);
            }
        }
    }
}
