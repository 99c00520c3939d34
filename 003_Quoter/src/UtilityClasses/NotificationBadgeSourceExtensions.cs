/*
 * Adds up NotificationBadgeCount over an element and all of its FrameworkElement descendants. Each
 * element counts itself if it implements INotificationBadgeSource, and otherwise counts its
 * DataContext if that does. A set of sources already counted stops one view model shared by many
 * elements from being added more than once.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace Quoter.UtilityClasses;

public static class NotificationBadgeSourceExtensions
{
    public static int GetNotificationBadgeCount(this FrameworkElement element)
    {
        var count = 0;
        // Take care to avoid counting duplicate sources.
        HashSet<object> countedElements = new();

        if (element is INotificationBadgeSource source)
        {
            count += source.NotificationBadgeCount;
        }
        else
        {
            if (element.DataContext is INotificationBadgeSource dfSource)
            {
                countedElements.Add(dfSource);
                count += dfSource.NotificationBadgeCount;
            }
        }

        foreach (var child in element.ChildrenOfType<FrameworkElement>())
        {
            // A child that is a source itself is counted as such, and its DataContext is not
            // looked at.
            if (child is INotificationBadgeSource childSource)
            {
                if (countedElements.Contains(childSource))
                {
                    continue;
                }
                countedElements.Add(childSource);
                count += childSource.NotificationBadgeCount;
            }
            else
            {
                // Example: a view model with a count of 3 that is the DataContext of the element
                // and of ten children inheriting it adds 3 in total, not 33.
                if (child.DataContext is INotificationBadgeSource childDfSource)
                {
                    if (countedElements.Contains(childDfSource))
                    {
                        continue; 
                    }
                    countedElements.Add(childDfSource);
                    count += childDfSource.NotificationBadgeCount;
                }
            }
        }

        return count;
    }
}
