namespace Quoter.UtilityClasses;

/// <summary>
/// A view or view model that contributes a count to the notification badge; see
/// NotificationBadgeSourceExtensions.GetNotificationBadgeCount.
/// </summary>
public interface INotificationBadgeSource
{
    int NotificationBadgeCount { get; }
}
