using System;

namespace Quoter.GenericDragDrop
{
    /// <summary>
    /// A finished drop: DragTag names what kind of item was dragged (e.g. "quote product") and
    /// Content is the dragged item itself.
    /// </summary>
    public class DragDropEventArgs : EventArgs
    {
        public DragDropEventArgs(string dragTag, object content)
        {
            DragTag = dragTag;
            Content = content;
        }

        public string DragTag { get; }
        public object Content { get; }
    }
}
