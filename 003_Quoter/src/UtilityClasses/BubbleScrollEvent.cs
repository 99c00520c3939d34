/*
 * Attached to an element, it stops that element's own mouse-wheel handling by marking
 * PreviewMouseWheel handled. It then raises a fresh bubbling MouseWheel event from the element
 * with the same device, timestamp and delta, so ancestors such as an outer scroll container
 * receive the scroll.
 */
using Microsoft.Xaml.Behaviors;

namespace Quoter.UtilityClasses;

using System.Windows;
using System.Windows.Input;

/// <summary>
/// Used to bubble scroll events to container
/// </summary>
public sealed class BubbleScrollEvent : Behavior<UIElement>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
        base.OnDetaching();
    }

    private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        e.Handled = true;
        var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
        e2.RoutedEvent = UIElement.MouseWheelEvent;
        AssociatedObject.RaiseEvent(e2);
    }
}
