/*
 * Two one-way converters take an element itself as the binding value and give its notification
 * badge total, one as a number and one as a visibility. A value that is not a UI element gives 0
 * or Hidden. The total is worked out when the converter runs, so it is recomputed only when the
 * binding re-evaluates.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Quoter.UtilityClasses;

public class NotificationBadgeCountConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is UIElement)
        {
            return (value as FrameworkElement).GetNotificationBadgeCount();
        }
        else
        {
            return 0;
        }
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

public class NotificationBadgeVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is UIElement)
        {
            int count = (value as FrameworkElement).GetNotificationBadgeCount();
            // Hidden keeps the badge's layout space, unlike Collapsed.
            return count > 0 ? Visibility.Visible : Visibility.Hidden;
        }
        else
        {
            return Visibility.Hidden;
        }
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
