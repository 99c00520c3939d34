/*
 * A bindable record of a drag-and-drop operation: the item being dragged, the item under the
 * pointer, and where the drop would land relative to that item. The two item properties and the
 * position notify only when the value changes, so bound drop indicators are not refreshed
 * needlessly. DropIndex is a plain property that sends no notification.
 */
using Telerik.Windows.Controls;

namespace Quoter.UtilityClasses
{
    public class DropIndicationDetails : ViewModel
    {
        private object currentDraggedOverItem;

        public object CurrentDraggedOverItem
        {
            get { return currentDraggedOverItem; }
            set
            {
                // Items are compared as objects, so by reference: a distinct but equal item still
                // counts as a change and notifies.
                if (currentDraggedOverItem != value)
                {
                    currentDraggedOverItem = value;
                    RaisePropertyChanged("CurrentDraggedOverItem");
                }
            }
        }

        /// <summary>
        /// Raises no PropertyChanged, so bindings do not see changes made to it.
        /// </summary>
        public int DropIndex { get; set; }

        private DropPosition currentDropPosition;

        public DropPosition CurrentDropPosition
        {
            get { return currentDropPosition; }
            set
            {
                if (currentDropPosition != value)
                {
                    currentDropPosition = value;
                    RaisePropertyChanged("CurrentDropPosition");
                }
            }
        }

        private object currentDraggedItem;

        public object CurrentDraggedItem
        {
            get { return currentDraggedItem; }
            set
            {
                if (currentDraggedItem != value)
                {
                    currentDraggedItem = value;
                    RaisePropertyChanged("CurrentDraggedItem");
                }
            }
        }
    }
}
