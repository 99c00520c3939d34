/*
 * Drives notification badges on WPF elements that are marked as monitor containers through
 * attached properties. Setting IsMonitorContainer to true adds the element to a shared static
 * list. The first such element also subscribes once to BadgeCountChanged on the UI thread. Setting
 * it to false removes the element, clears its badge, and unsubscribes once the list is empty. Any
 * publish, such as through RaiseNotificationBadgeEvent, makes each registered element recompute
 * its count from GetNotificationBadgeCount. The element then writes BadgeCount, BadgeContent and
 * BadgeVisibility, which XAML can bind to. Elements found detached are unregistered and registered
 * again on their next Loaded.
 */
using Prism.Events;

using Quoter.Events;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Telerik.Windows.Controls;

namespace Quoter.UtilityClasses;
public class BadgeMonitor
{
    /// <summary>
    /// Shared by every container, and the single aggregator subscription is kept only while this
    /// list is non-empty.
    /// </summary>
    private static readonly List<DependencyObject> _registeredDependencyObjects = new();
    /// <summary>
    /// Held so that the last removal can unsubscribe, and null means there is no subscription.
    /// </summary>
    private static SubscriptionToken? _subscriptionToken;

    public static void RaiseNotificationBadgeEvent(int count)
    {
        // Because of the null-conditional, nothing is published while Global.EventAggregator is
        // null.
        Global.EventAggregator?
                .GetEvent<BadgeCountChanged>()
                .Publish(count);
    }

    #region BadgeMonitorContainer attached properties

    public static readonly DependencyProperty IsMonitorContainerProperty =
        DependencyProperty.RegisterAttached("IsMonitorContainer", typeof(bool), typeof(BadgeMonitor),
            new PropertyMetadata(false, OnIsMonitorContainerChanged));

    public static bool GetIsMonitorContainer(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsMonitorContainerProperty);
    }

    public static void SetIsMonitorContainer(DependencyObject obj, bool value)
    {
        obj.SetValue(IsMonitorContainerProperty, value);
    }

    private static void OnIsMonitorContainerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if ((bool)e.NewValue)
        {
            // Only the first container subscribes, and later ones reuse the same token, so one
            // publish runs OnBadgeCountChanged once for all containers together.
            if (_subscriptionToken == null)
            {
                _subscriptionToken = Global.EventAggregator
                    .GetEvent<BadgeCountChanged>()
                    .Subscribe(newcount => OnBadgeCountChanged(newcount), ThreadOption.UIThread);
            }
            d.SetValue(BadgeMonitorTokenProperty, _subscriptionToken);
            _registeredDependencyObjects.Add(d);
        }
        else
        {
            // remove event subscription
            _registeredDependencyObjects.Remove(d);
            // Clearing the count and content here leaves no stale badge on an element that stops
            // being monitored.
            d.SetValue(BadgeMonitorTokenProperty, null);
            SetBadgeContent(d, null);
            SetBadgeCount(d, 0);
            if (_registeredDependencyObjects.Count == 0)
            {
                // all have been removed, unsubscribe from event aggregator
                Global.EventAggregator.GetEvent<BadgeCountChanged>()
                    .Unsubscribe(_subscriptionToken);
                _subscriptionToken = null;
            }
        }
        SetIsMonitorContainer(d, (bool)e.NewValue);
    }
    #endregion

    #region group notification count calculation 
    private static void OnBadgeCountChanged(int badgeCount)
    {
        if (_registeredDependencyObjects.Count == 0) return;
        // Iterates over a copy because unregistering a detached element below removes it from the
        // list in the middle of the loop.
        foreach (var d in _registeredDependencyObjects.ToArray())
        {
            // An element with no visual parent, or no longer connected to a presentation source,
            // is taken as gone and unregistered, which also clears its badge. It is registered
            // again if it is loaded again.
            if (d.GetVisualParent<UIElement>() == null
                || (d is Visual visual && PresentationSource.FromVisual(visual) == null))
            {
                SetIsMonitorContainer(d, false);
                // The handler removes itself on the first Loaded, and an unregistered element is
                // no longer in the list, so each detach adds at most one pending re-registration.
                if (d is FrameworkElement element) element.Loaded += OnUnregisteredElementLoaded;
                continue;
            }
            var count = 0;
            // If the count lookup throws, the exception is swallowed and count stays 0, so the
            // finally block hides this badge instead of stopping the loop for the remaining
            // elements.
            try
            {
                count += (d as FrameworkElement)?.GetNotificationBadgeCount()
                    ?? 0;
            }
            catch (Exception)
            {
            }
            finally
            {
                SetBadgeCount(d, count);
                // For example, a count of 3 gives content "3" and Visible, while 0 gives null
                // content and Collapsed.
                SetBadgeContent(d, count > 0 ? count.ToString() : null);
                SetBadgeVisibility(d, count > 0 ? Visibility.Visible : Visibility.Collapsed);
            }
        }
    }

    private static void OnUnregisteredElementLoaded(object sender, RoutedEventArgs e)
    {
        var element = (FrameworkElement)sender;
        element.Loaded -= OnUnregisteredElementLoaded;
        SetIsMonitorContainer(element, true);
    }
    #endregion

    #region group BadgeCount attached properties
    /// <summary>
    /// Receives the shared subscription token on each registered element and is reset to null on
    /// removal, and nothing in this class reads it back.
    /// </summary>
    public static readonly DependencyProperty BadgeMonitorTokenProperty =
        DependencyProperty.RegisterAttached("BadgeMonitorToken", typeof(SubscriptionToken), typeof(BadgeMonitor), new PropertyMetadata(null));

    public static readonly DependencyProperty BadgeVisibilityProperty =
        DependencyProperty.RegisterAttached("BadgeVisibility", typeof(Visibility), typeof(BadgeMonitor), new PropertyMetadata(Visibility.Collapsed));
    public static Visibility GetBadgeVisibility(DependencyObject obj)
    {
        return (Visibility)obj.GetValue(BadgeVisibilityProperty);
    }

    public static void SetBadgeVisibility(DependencyObject obj, Visibility value)
    {
        obj.SetValue(BadgeVisibilityProperty, value);
    }

    public static readonly DependencyProperty BadgeCountProperty =
        DependencyProperty.RegisterAttached("BadgeCount", typeof(int), typeof(BadgeMonitor), new PropertyMetadata(0));
    public static int GetBadgeCount(DependencyObject obj)
    {
        return (int)obj.GetValue(BadgeCountProperty);
    }

    public static void SetBadgeCount(DependencyObject obj, int value)
    {
        obj.SetValue(BadgeCountProperty, value);
    }

    public static readonly DependencyProperty BadgeContentProperty =
        DependencyProperty.RegisterAttached("BadgeContent", typeof(object), typeof(BadgeMonitor), new PropertyMetadata(null));

    public static object GetBadgeContent(DependencyObject obj)
    {
        return obj.GetValue(BadgeContentProperty);
    }

    public static void SetBadgeContent(DependencyObject obj, object value)
    {
        obj.SetValue(BadgeContentProperty, value);
    }
    #endregion
}
