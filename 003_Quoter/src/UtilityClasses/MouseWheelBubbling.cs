using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Quoter.UtilityClasses;

// https://stackoverflow.com/a/42751884
public static class MouseWheelBubbling
{
    /// <summary>
    /// When true, wheel turns over the element scroll the nearest ScrollViewer above it instead,
    /// except inside combo boxes and multiline text boxes.
    /// </summary>
    public static readonly DependencyProperty EnableBubbleProperty =
        DependencyProperty.RegisterAttached("EnableBubble", typeof(bool), typeof(MouseWheelBubbling), new PropertyMetadata(false, OnEnableBubbleChanged));

    public static bool GetEnableBubble(DependencyObject obj) => (bool)obj.GetValue(EnableBubbleProperty);
    public static void SetEnableBubble(DependencyObject obj, bool value) => obj.SetValue(EnableBubbleProperty, value);

    private static void OnEnableBubbleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is UIElement uiElement)
        {
            // The handler is static, so setting false removes the same delegate that was added.
            if ((bool)e.NewValue) uiElement.PreviewMouseWheel += Bubble_PreviewMouseWheel;
            else uiElement.PreviewMouseWheel -= Bubble_PreviewMouseWheel;
        }
    }

    private static void Bubble_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (!e.Handled && !((e.Source as TextBox)?.AcceptsReturn ?? false) && !(e.Source is ComboBox) && !(e.Source is RadComboBox)) // Skip multiline TextBox
        {
            // OriginalSource is the innermost element, and its ancestors are checked because
            // Source may be an outer control.
            if (e.OriginalSource is FrameworkElement element)
            {
                // Skip when we find we are in a combo box, or an edit mode text box
                if (element.ParentOfType<ComboBox>() is not null) return;
                if (element.ParentOfType<RadComboBox>() is not null) return;
                var tb = element.ParentOfType<TextBox>();
                if (tb is not null && tb.AcceptsReturn) return;
            }

            // Find the first parent ScrollViewer
            var parent = VisualTreeHelper.GetParent((DependencyObject)sender);
            // The search starts at the sender's parent, so a ScrollViewer carrying this property
            // passes the wheel to an outer one.
            while (parent is not null and not ScrollViewer)
                parent = VisualTreeHelper.GetParent(parent);

            // With no ScrollViewer above, the event is left unhandled and goes on as usual.
            if (parent is ScrollViewer scrollViewer)
            {
                e.Handled = true; // Handled is set only when we are going to redirect the event
                // A new bubbling MouseWheel event is raised directly on the ScrollViewer, which
                // scrolls it by the same Delta.
                var wrapped = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                { RoutedEvent = UIElement.MouseWheelEvent };
                scrollViewer.RaiseEvent(wrapped); // Pass the wrapped event to its new destination
            }
        }
    }
}
