using System.Windows.Controls;

namespace Quoter.GenericDragDrop
{
    /// <summary>
    /// Base of the small controls shown under the mouse while an item is dragged; the adorner's
    /// type tells the drop handler which kind of item to create.
    /// </summary>
    public class DragDropAdornerBase : UserControl
    {
    }
}
