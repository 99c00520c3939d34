// Stand-in for Telerik UI for WPF: Telerik.Windows.DragDrop (DragDropManager, its event args and payload helpers).
using System.Windows;

namespace Telerik.Windows.DragDrop
{
    public class DragInitializeEventArgs : RadRoutedEventArgs
    {
        public DragDropEffects AllowedEffects { get; set; }
        public object Data { get; set; }
        public object DragVisual { get; set; }
        public Point DragVisualOffset { get; set; }
        public Point RelativeStartPoint { get; set; }
        public bool Cancel { get; set; }
    }

    public class GiveFeedbackEventArgs : RadRoutedEventArgs
    {
        public DragDropEffects Effects { get; set; }
        /// <summary>
        /// Has an empty body in this stub, so the cursor does not change, unlike Telerik, which
        /// applies the given cursor during the drag.
        /// </summary>
        public void SetCursor(System.Windows.Input.Cursor cursor) { }
    }

    public class DragEventArgs : RadRoutedEventArgs
    {
        public IDataObject Data { get; set; }
        public DragDropEffects AllowedEffects { get; set; }
        public DragDropEffects Effects { get; set; }
        /// <summary>
        /// Always gives (0,0) in this stub, whereas Telerik gives the pointer's position relative
        /// to the given element.
        /// </summary>
        public Point GetPosition(IInputElement relativeTo) => default;
    }

    public class DragDropCompletedEventArgs : RadRoutedEventArgs
    {
        public object Data { get; set; }
        public DragDropEffects Effects { get; set; }
    }

    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);
    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);
    public delegate void DragEventHandler(object sender, DragEventArgs e);
    public delegate void DragDropCompletedEventHandler(object sender, DragDropCompletedEventArgs e);

    /// <summary>
    /// Nothing in this stub watches the mouse or raises these events, so setting AllowDrag starts
    /// no drag; Telerik begins a drag once the pointer moves past the minimum drag distances on
    /// such an element and then raises these events.
    /// </summary>
    public static class DragDropManager
    {
        public static double MinimumVerticalDragDistance { get; set; } = SystemParameters.MinimumVerticalDragDistance;
        public static double MinimumHorizontalDragDistance { get; set; } = SystemParameters.MinimumHorizontalDragDistance;

        public static readonly RoutedEvent DragInitializeEvent = EventManager.RegisterRoutedEvent("DragInitialize", RoutingStrategy.Bubble, typeof(DragInitializeEventHandler), typeof(DragDropManager));
        public static readonly RoutedEvent GiveFeedbackEvent = EventManager.RegisterRoutedEvent("GiveFeedback", RoutingStrategy.Bubble, typeof(GiveFeedbackEventHandler), typeof(DragDropManager));
        public static readonly RoutedEvent PreviewGiveFeedbackEvent = EventManager.RegisterRoutedEvent("PreviewGiveFeedback", RoutingStrategy.Tunnel, typeof(GiveFeedbackEventHandler), typeof(DragDropManager));
        public static readonly RoutedEvent DragOverEvent = EventManager.RegisterRoutedEvent("DragOver", RoutingStrategy.Bubble, typeof(DragEventHandler), typeof(DragDropManager));
        public static readonly RoutedEvent DropEvent = EventManager.RegisterRoutedEvent("Drop", RoutingStrategy.Bubble, typeof(DragEventHandler), typeof(DragDropManager));
        public static readonly RoutedEvent PreviewDropEvent = EventManager.RegisterRoutedEvent("PreviewDrop", RoutingStrategy.Tunnel, typeof(DragEventHandler), typeof(DragDropManager));
        public static readonly RoutedEvent DragDropCompletedEvent = EventManager.RegisterRoutedEvent("DragDropCompleted", RoutingStrategy.Bubble, typeof(DragDropCompletedEventHandler), typeof(DragDropManager));

        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.RegisterAttached("AllowDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false));
        public static bool GetAllowDrag(DependencyObject obj) => (bool)obj.GetValue(AllowDragProperty);
        public static void SetAllowDrag(DependencyObject obj, bool value) => obj.SetValue(AllowDragProperty, value);

        public static readonly DependencyProperty AllowCapturedDragProperty = DependencyProperty.RegisterAttached("AllowCapturedDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false));
        public static bool GetAllowCapturedDrag(DependencyObject obj) => (bool)obj.GetValue(AllowCapturedDragProperty);
        public static void SetAllowCapturedDrag(DependencyObject obj, bool value) => obj.SetValue(AllowCapturedDragProperty, value);

        private static void Add(DependencyObject element, RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
            => (element as UIElement)?.AddHandler(routedEvent, handler, handledEventsToo);

        private static void Remove(DependencyObject element, RoutedEvent routedEvent, Delegate handler)
            => (element as UIElement)?.RemoveHandler(routedEvent, handler);

        public static void AddDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler, bool handledEventsToo = false) => Add(element, DragInitializeEvent, handler, handledEventsToo);
        public static void AddGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler, bool handledEventsToo = false) => Add(element, GiveFeedbackEvent, handler, handledEventsToo);
        public static void AddPreviewGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler, bool handledEventsToo = false) => Add(element, PreviewGiveFeedbackEvent, handler, handledEventsToo);
        public static void AddDragOverHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false) => Add(element, DragOverEvent, handler, handledEventsToo);
        public static void RemoveDragOverHandler(DependencyObject element, DragEventHandler handler) => Remove(element, DragOverEvent, handler);
        public static void AddDropHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false) => Add(element, DropEvent, handler, handledEventsToo);
        public static void AddPreviewDropHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false) => Add(element, PreviewDropEvent, handler, handledEventsToo);
        public static void RemovePreviewDropHandler(DependencyObject element, DragEventHandler handler) => Remove(element, PreviewDropEvent, handler);
        public static void AddDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler, bool handledEventsToo = false) => Add(element, DragDropCompletedEvent, handler, handledEventsToo);
    }

    /// <summary>The data a drag carries, by format.</summary>
    public interface IDragPayload : IDataObject
    {
    }

    internal sealed class DragPayload : IDragPayload
    {
        private readonly DataObject data = new DataObject();

        public object GetData(string format) => data.GetData(format);
        public object GetData(Type format) => data.GetData(format);
        public object GetData(string format, bool autoConvert) => data.GetData(format, autoConvert);
        public bool GetDataPresent(string format) => data.GetDataPresent(format);
        public bool GetDataPresent(Type format) => data.GetDataPresent(format);
        public bool GetDataPresent(string format, bool autoConvert) => data.GetDataPresent(format, autoConvert);
        public string[] GetFormats() => data.GetFormats();
        public string[] GetFormats(bool autoConvert) => data.GetFormats(autoConvert);
        public void SetData(object value) => data.SetData(value);
        public void SetData(string format, object value) => data.SetData(format, value);
        public void SetData(Type format, object value) => data.SetData(format, value);
        public void SetData(string format, object value, bool autoConvert) => data.SetData(format, value, autoConvert);
    }

    public static class DragDropPayloadManager
    {
        /// <summary>
        /// Ignores dataConverter in this stub and returns an empty payload, whereas Telerik uses
        /// the converter to supply the data in further formats.
        /// </summary>
        public static IDragPayload GeneratePayload(object dataConverter) => new DragPayload();

        public static object GetDataFromObject(object draggedData, string format)
        {
            var data = draggedData as IDataObject;
            return data != null && data.GetDataPresent(format) ? data.GetData(format) : null;
        }

        public static string[] GetFormats(object draggedData) => (draggedData as IDataObject)?.GetFormats() ?? Array.Empty<string>();
    }
}

namespace Telerik.Windows.DragDrop.Behaviors
{
    public class DragDropState
    {
        public IEnumerable<object> DraggedItems { get; set; }
        public bool IsSameControl { get; set; }
        public int InsertIndex { get; set; } = -1;
        public System.Collections.IList SourceItemsSource { get; set; }
        public System.Collections.IList DestinationItemsSource { get; set; }
    }

    public class DragDropBehavior<TState> where TState : DragDropState
    {
        public virtual bool CanDrop(TState state) => true;

        /// <summary>Whether the drop moves the items (rather than copying them).</summary>
        protected virtual bool IsMovingItems(TState state) => true;

        /// <summary>Moves the dragged items into the destination list at the insert index.</summary>
        public virtual void Drop(TState state)
        {
            if (state.DestinationItemsSource == null || state.DraggedItems == null) return;
            int index = state.InsertIndex < 0 ? state.DestinationItemsSource.Count : state.InsertIndex;
            foreach (var item in state.DraggedItems.ToList())
                state.DestinationItemsSource.Insert(Math.Min(index++, state.DestinationItemsSource.Count), item);
        }

        /// <summary>Removes moved items from the source list once the drop has completed elsewhere.</summary>
        public virtual void DragDropCompleted(TState state)
        {
            if (state.SourceItemsSource == null || state.DraggedItems == null || state.IsSameControl || !IsMovingItems(state)) return;
            foreach (var item in state.DraggedItems.ToList())
                state.SourceItemsSource.Remove(item);
        }

        public virtual void DragDropCanceled(TState state) { }
    }

    public interface IDragVisualProvider
    {
    }

    /// <summary>
    /// Produces no drag visual in this stub, unlike Telerik's provider, which shows a screenshot of
    /// the dragged element.
    /// </summary>
    public class ScreenshotDragVisualProvider : IDragVisualProvider
    {
    }

    /// <summary>Attaches a drag visual provider to a control that uses the given drag-drop helper/behaviour pair.</summary>
    public static class DragDrop<THelper, TBehavior, TState> where TState : DragDropState
    {
        public static readonly DependencyProperty DragVisualProviderProperty =
            DependencyProperty.RegisterAttached("DragVisualProvider", typeof(IDragVisualProvider), typeof(DragDrop<THelper, TBehavior, TState>));

        public static IDragVisualProvider GetDragVisualProvider(DependencyObject obj) => (IDragVisualProvider)obj.GetValue(DragVisualProviderProperty);
        public static void SetDragVisualProvider(DependencyObject obj, IDragVisualProvider value) => obj.SetValue(DragVisualProviderProperty, value);
    }

    public class ListBoxDragDropBehavior : DragDropBehavior<DragDropState>
    {
    }
}

namespace Telerik.Windows.Controls.DragDrop
{
    public enum DragStatus
    {
        None,
        DragComplete,
        DropComplete,
    }

    public class DragDropOptions
    {
        public FrameworkElement Source { get; set; }
        public FrameworkElement Destination { get; set; }
        public object Payload { get; set; }
        public DragStatus Status { get; set; }
        public Point RelativeDragPoint { get; set; }
    }

    public class DragDropEventArgs : RadRoutedEventArgs
    {
        public DragDropOptions Options { get; set; }
    }

    public class DragDropQueryEventArgs : DragDropEventArgs
    {
        public bool? QueryResult { get; set; }
    }
}
