/*
 * Turns realtime service events into application events. Quote change notifications are queued
 * under a shared lock, and a one-shot timer that restarts on every arrival fires
 * FetchAndPublishAsync once a quiet period plus jitter has passed. That fetch drains the queue,
 * asks the API for quotes changed since a cursor, fetches by id any notified quotes the delta
 * missed, advances the cursor and publishes the result. The cursor is seeded only by
 * SetCursorFromFullRefresh and the fetch itself, and it is cleared by Shutdown and by long
 * disconnects, so delta fetches rely on a full StageBoard refresh having run. Per-user
 * notifications are processed one at a time behind a separate semaphore; each publishes a
 * dashboard refresh and may show a desktop alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;
using Quoter.Events;
using Quoter.Leads;
using Quoter.UtilityClasses;

namespace Quoter.Services
{
    /// <summary>
    /// Bridges <see cref="RealtimeNotificationService"/> to the app. Three jobs:
    ///   - quote change notifications -> debounced delta fetch -> publish QuotesChangedRemotely
    ///   - per-user notifications -> refresh affected dashboards and show alerts
    ///   - deleted quotes -> publish QuoteDeleted
    /// </summary>
    public class RealtimeEventBridge : IDisposable
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        // Window over which a burst of quote change notifications is collapsed into one fetch.
        private static readonly TimeSpan QuietPeriod = TimeSpan.FromSeconds(2);
        // Random spread added on top of the quiet period, to avoid herding when many users
        // receive the same notification at once.
        private static readonly TimeSpan MaxFetchJitter = TimeSpan.FromSeconds(2);
        // Disconnects longer than this fall back to a full refresh instead of a delta fetch.
        private static readonly TimeSpan MaxGapBeforeFullRefresh = TimeSpan.FromMinutes(15);

        /// <summary>
        /// After this many failed fetches in a row, the drained notifications are dropped instead
        /// of requeued. The counter is reset only by a successful fetch or by Shutdown, so every
        /// later failure also drops its batch until a fetch succeeds.
        /// </summary>
        private const int MaxConsecutiveFetchFailures = 3;

        private readonly RealtimeNotificationService _realtimeService;
        /// <summary>
        /// Serializes delta fetches, so timer callbacks, reconnect catch-up and cursor-seeded
        /// drains never run two fetches at once or race on the cursor.
        /// </summary>
        private readonly SemaphoreSlim _fetchGate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Lets only one user notification be looked up and alerted at a time.
        /// </summary>
        private readonly SemaphoreSlim _userNotificationGate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards the pending list, the timer, the cursor, the disconnect time and updates to the
        /// failure counter.
        /// </summary>
        private readonly object _pendingLock = new object();
        /// <summary>
        /// Holds notifications received since the last drain; it may hold several entries for one
        /// quote, and a failed fetch puts its batch back at the front.
        /// </summary>
        private readonly List<QuoteChangeNotification> _pendingNotifications = new List<QuoteChangeNotification>();
        /// <summary>
        /// Random is not thread-safe; both uses below run inside _pendingLock.
        /// </summary>
        private readonly Random _random = new Random();

        /// <summary>
        /// Created lazily with an infinite period, so it fires once per scheduling; each Change
        /// call pushes the due time out again.
        /// </summary>
        private System.Threading.Timer _fetchTimer;
        /// <summary>
        /// Highest Modified value seen. Null means there is no delta baseline, so a fetch can only
        /// load the notified quotes by id.
        /// </summary>
        private DateTime? _cursor;
        /// <summary>
        /// Time of the first disconnect since the last connect; repeated disconnect events keep the
        /// earliest value.
        /// </summary>
        private DateTime? _disconnectedAtUtc;
        private int _consecutiveFetchFailures;
        private bool _disposed;

        public RealtimeEventBridge(RealtimeNotificationService realtimeService)
        {
            _realtimeService = realtimeService ?? throw new ArgumentNullException(nameof(realtimeService));

            _realtimeService.QuoteChangeReceived += OnQuoteChangeReceived;
            _realtimeService.UserNotificationReceived += OnUserNotificationReceived;
            _realtimeService.Connected += OnConnected;
            _realtimeService.Disconnected += OnDisconnected;

            // These handlers run on a background thread, so starting or stopping the service does
            // not block the publisher.
            Global.EventAggregator.GetEvent<UserLoginEvent>().Subscribe(OnUserLogin, Prism.Events.ThreadOption.BackgroundThread);
            Global.EventAggregator.GetEvent<UserLogoutEvent>().Subscribe(OnUserLogout, Prism.Events.ThreadOption.BackgroundThread);
            if (Application.Current != null)
                Application.Current.Exit += OnApplicationExit;
        }

        private void OnUserLogin(UserLogin login)
        {
            try
            {
                // Offline sessions never open the hub connection.
                if (Global.Session?.OfflineMode == true)
                {
                    Logger.Debug("Realtime notifications not started: offline mode");
                    return;
                }

                string hubBase = GetHubBasePath();
                Logger.Debug("Starting realtime notifications against {0}", hubBase);
                // The returned task is discarded, so the catch below only sees exceptions thrown
                // before StartAsync hands back its task.
                _ = _realtimeService.StartAsync(hubBase);
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Failed starting realtime notifications");
            }
        }

        private void OnUserLogout()
        {
            Shutdown();
        }

        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            Shutdown();
        }

        /// <summary>
        /// Resets all delta state so the next session starts without a cursor and waits for a
        /// StageBoard refresh before doing delta fetches.
        /// </summary>
        private void Shutdown()
        {
            try
            {
                lock (_pendingLock)
                {
                    _fetchTimer?.Dispose();
                    _fetchTimer = null;
                    _pendingNotifications.Clear();
                    _cursor = null;
                    _disconnectedAtUtc = null;
                    _consecutiveFetchFailures = 0;
                }

                // Not awaited; the service is asked to stop while the caller continues.
                _ = _realtimeService.StopAsync();
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Error stopping realtime notifications");
            }
        }

        /// <summary>
        /// HelperFunctions.GetAPIBasePath() returns the API host with a trailing "/api";
        /// hub URLs ("/notifications") are rooted at the host. Strip the segment so the
        /// host can be composed with both /api routes and /notifications.
        /// </summary>
        private static string GetHubBasePath()
        {
            // TrimEnd removes every trailing slash, so a path ending in "/api/" or "/API" loses
            // both the slashes and the segment. A path that does not end in /api is returned with
            // only its trailing slashes removed.
            string basePath = HelperFunctions.GetAPIBasePath().TrimEnd('/');
            if (basePath.EndsWith("/api", StringComparison.OrdinalIgnoreCase))
                basePath = basePath.Substring(0, basePath.Length - "/api".Length);
            return basePath;
        }

        private void OnConnected()
        {
            try
            {
                // Without premium access, quote change notifications are ignored, so there is no
                // cursor to catch up and only the user notification channel matters.
                if (Global.CurrentSecurity?.PremiumAccess != true)
                {
                    Logger.Info("Realtime user notifications connected");
                    return;
                }

                TimeSpan? gap;
                bool hasCursor;
                lock (_pendingLock)
                {
                    // The gap is read and the disconnect time cleared in the same lock, so a
                    // second Connected event does not reuse the same gap.
                    gap = _disconnectedAtUtc.HasValue
                        ? DateTime.UtcNow - _disconnectedAtUtc.Value
                        : (TimeSpan?)null;
                    _disconnectedAtUtc = null;
                    hasCursor = _cursor.HasValue;
                }

                // No recorded disconnect means this is the first connection since start or
                // Shutdown, so there is nothing to catch up.
                if (gap == null)
                {
                    Logger.Info("Realtime notifications connected{0}",
                        hasCursor ? string.Empty : " - waiting for StageBoard cursor");
                    return;
                }

                // For example, a 20-minute outage exceeds the 15-minute limit. The cursor and
                // queue are cleared, and the published full refresh is expected to reseed the
                // cursor through SetCursorFromFullRefresh.
                if (gap > MaxGapBeforeFullRefresh)
                {
                    Logger.Info(
                        "Realtime reconnected after {0:n0} minutes - requesting full dashboard refresh",
                        gap.Value.TotalMinutes);
                    lock (_pendingLock)
                    {
                        _cursor = null;
                        _pendingNotifications.Clear();
                    }
                    Global.EventAggregator.GetEvent<DashboardRefresh>()
                        .Publish(DashboardRefresh.RefreshItem.All);
                }
                else if (hasCursor)
                {
                    Logger.Debug("Realtime reconnected - running delta catch-up");
                    // Runs even with an empty queue, because the cursor alone lets ChangedSince
                    // return what changed during the outage.
                    _ = FetchAndPublishAsync();
                }
                else
                {
                    Logger.Debug("Realtime reconnected without a cursor - waiting for StageBoard refresh");
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Error in realtime connected handler");
            }
        }

        private void OnDisconnected()
        {
            lock (_pendingLock)
            {
                // Keeping the earliest time makes the gap cover the whole outage, even when
                // several disconnect events arrive.
                if (!_disconnectedAtUtc.HasValue)
                    _disconnectedAtUtc = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Sets the delta cursor from the max Modified across the quotes of a StageBoard refresh.
        /// </summary>
        public void SetCursorFromFullRefresh(DateTime? maxModified)
        {
            bool hadPending;
            lock (_pendingLock)
            {
                // Overwrites the cursor unconditionally, even with an older value or null; null
                // turns later fetches into by-id lookups only.
                _cursor = maxModified;
                hadPending = _pendingNotifications.Count > 0;
            }
            Logger.Debug("Realtime cursor set from StageBoard refresh: {0}",
                maxModified?.ToString("O") ?? "<null>");

            // Notifications that arrived before the cursor was set have just become usable -
            // drain them now instead of waiting for another notification to restart the timer.
            if (hadPending)
                _ = FetchAndPublishAsync();
        }

        private void OnQuoteChangeReceived(QuoteChangeNotification notification)
        {
            // Without premium access, every quote change is dropped, deletions included.
            if (notification == null || Global.CurrentSecurity?.PremiumAccess != true)
                return;

            try
            {
                // Deletions are published at once and never queued, so they never trigger a fetch.
                if (notification.EventType == QuoteChangeEventType.Deleted)
                {
                    Global.EventAggregator.GetEvent<QuoteDeleted>().Publish(notification.idQuote);
                    return;
                }

                lock (_pendingLock)
                {
                    _pendingNotifications.Add(notification);
                    // The delay falls in the range 2 s to 4 s; for example, NextDouble 0.25 gives
                    // 2 s + 0.25 × 2000 ms = 2.5 s.
                    var dueIn = QuietPeriod + TimeSpan.FromMilliseconds(
                        _random.NextDouble() * MaxFetchJitter.TotalMilliseconds);
                    // Restarting the countdown on every arrival means that notifications spaced
                    // less than 2 s apart keep postponing a single fetch for the whole batch.
                    if (_fetchTimer == null)
                        _fetchTimer = new System.Threading.Timer(
                            _ => _ = FetchAndPublishAsync(), null, dueIn, Timeout.InfiniteTimeSpan);
                    else
                        _fetchTimer.Change(dueIn, Timeout.InfiniteTimeSpan);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Error handling realtime quote change notification");
            }
        }

        private void OnUserNotificationReceived(UserRealtimeNotification notification)
        {
            if (notification == null)
                return;

            // Fire-and-forget; the handler catches its own exceptions and releases the gate.
            _ = HandleUserNotificationAsync(notification);
        }

        private async Task HandleUserNotificationAsync(UserRealtimeNotification notification)
        {
            // ConfigureAwait(true) resumes on the captured synchronization context, when there is
            // one, for the alert calls that follow.
            await _userNotificationGate.WaitAsync().ConfigureAwait(true);
            try
            {
                // Each dashboard refresh is published before its alert lookup, so the dashboard
                // updates even if the lookup fails. Event types not listed here do nothing.
                switch (notification.EventType)
                {
                    case UserRealtimeEventType.LeadAssigned:
                        Global.EventAggregator.GetEvent<DashboardRefresh>().Publish(DashboardRefresh.RefreshItem.Leads);
                        await ShowLeadAssignedAlertAsync(notification.EntityId).ConfigureAwait(true);
                        break;

                    case UserRealtimeEventType.LeadAssignmentRemoved:
                        Global.EventAggregator.GetEvent<DashboardRefresh>().Publish(DashboardRefresh.RefreshItem.Leads);
                        break;

                    case UserRealtimeEventType.QuoteApprovalRequired:
                        Global.EventAggregator.GetEvent<DashboardRefresh>().Publish(DashboardRefresh.RefreshItem.Approvals);
                        await ShowApprovalRequiredAlertAsync(notification.EntityId).ConfigureAwait(true);
                        break;

                    case UserRealtimeEventType.QuoteApprovalQueueChanged:
                        Global.EventAggregator.GetEvent<DashboardRefresh>().Publish(DashboardRefresh.RefreshItem.Approvals);
                        break;

                    case UserRealtimeEventType.QuoteApproved:
                    case UserRealtimeEventType.QuoteRejected:
                        Global.EventAggregator.GetEvent<DashboardRefresh>().Publish(DashboardRefresh.RefreshItem.Pipeline);
                        await ShowApprovalResponseAlertAsync(notification).ConfigureAwait(true);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Error handling realtime user notification {0} for {1}",
                    notification.EventType, notification.EntityId);
                // Any failure in a lookup or alert falls back to a generic alert that needs no
                // fetched data.
                ShowFallbackAlert(notification);
            }
            finally
            {
                _userNotificationGate.Release();
            }
        }

        private static async Task ShowLeadAssignedAlertAsync(int leadId)
        {
            // A missing lead throws so that the caller's catch shows the fallback alert instead.
            var lead = await Global.APIClient.Leads.Get(leadId).ConfigureAwait(true);
            if (lead == null)
                throw new InvalidOperationException($"Lead {leadId} was not found");

            // When there is no assigning user, the text falls back to the impersonal wording.
            string assignedBy = lead.AssignedByUser?.ToString();
            string content = string.IsNullOrWhiteSpace(assignedBy)
                ? $"A lead for {lead.ClientName} has been assigned to you."
                : $"{assignedBy} assigned the {lead.ClientName} lead to you.";
            if (!string.IsNullOrWhiteSpace(lead.Requirements))
                content += Environment.NewLine + lead.Requirements;

            // The view model supplies the edit command that is attached to the alert.
            var leadViewModel = new LeadItemViewModel(lead);
            DesktopAlerts.ShowDesktopAlert(
                content,
                "New lead assigned",
                FontAwesome5.EFontAwesomeIcon.Solid_Bell,
                leadViewModel.EditCommand,
                leadViewModel);
        }

        private static async Task ShowApprovalRequiredAlertAsync(int quoteId)
        {
            // Loads the whole approvals list and filters by id; if the approval is no longer
            // listed, the throw leads to the fallback alert.
            var approvals = await Global.APIClient.Quotes.GetApprovals().ConfigureAwait(true);
            var approval = approvals.FirstOrDefault(q => q.idQuote == quoteId);
            if (approval == null)
                throw new InvalidOperationException($"Approval quote {quoteId} was not found");

            string content = $"{approval.UserName} requested approval for {approval.QuoteNumber} for {approval.ClientName}.";
            if (!string.IsNullOrWhiteSpace(approval.ApprovalInfo?.ApprovalRequestNotes))
                content += Environment.NewLine + approval.ApprovalInfo.ApprovalRequestNotes;

            DesktopAlerts.ShowDesktopAlert(
                content,
                "Quote approval required",
                FontAwesome5.EFontAwesomeIcon.Solid_ClipboardCheck,
                QuoteOpenCommand(quoteId));
        }

        private static async Task ShowApprovalResponseAlertAsync(UserRealtimeNotification notification)
        {
            // ByIds takes a collection, so the single id is wrapped in an array and the result is
            // filtered again by id.
            var quotes = await Global.APIClient.Quotes.ByIds(new[] { notification.EntityId }).ConfigureAwait(true);
            var quote = quotes.FirstOrDefault(q => q.idQuote == notification.EntityId);
            if (quote == null)
                throw new InvalidOperationException($"Quote {notification.EntityId} was not found");

            bool approved = notification.EventType == UserRealtimeEventType.QuoteApproved;
            string result = approved ? "approved" : "rejected";
            DesktopAlerts.ShowDesktopAlert(
                $"{quote.QuoteNumber} for {quote.ClientName} has been {result}.",
                approved ? "Quote approved" : "Quote rejected",
                approved ? FontAwesome5.EFontAwesomeIcon.Solid_ClipboardCheck : FontAwesome5.EFontAwesomeIcon.Solid_TimesCircle,
                QuoteOpenCommand(notification.EntityId));
        }

        private static Telerik.Windows.Controls.DelegateCommand QuoteOpenCommand(int quoteId)
        {
            // The command captures the quote id and ignores its parameter.
            return new Telerik.Windows.Controls.DelegateCommand(_ => Global.Session.DownloadAndOpenQuote(quoteId));
        }

        private static void ShowFallbackAlert(UserRealtimeNotification notification)
        {
            // Only event types that normally show an alert have a fallback; refresh-only types
            // show nothing.
            switch (notification.EventType)
            {
                case UserRealtimeEventType.LeadAssigned:
                    DesktopAlerts.ShowDesktopAlert("A lead has been assigned to you.", "New lead assigned", FontAwesome5.EFontAwesomeIcon.Solid_Bell);
                    break;
                case UserRealtimeEventType.QuoteApprovalRequired:
                    DesktopAlerts.ShowDesktopAlert(
                        "A quote requires your approval.",
                        "Quote approval required",
                        FontAwesome5.EFontAwesomeIcon.Solid_ClipboardCheck,
                        QuoteOpenCommand(notification.EntityId));
                    break;
                case UserRealtimeEventType.QuoteApproved:
                case UserRealtimeEventType.QuoteRejected:
                    bool approved = notification.EventType == UserRealtimeEventType.QuoteApproved;
                    DesktopAlerts.ShowDesktopAlert(
                        approved ? "Your quote has been approved." : "Your quote has been rejected.",
                        approved ? "Quote approved" : "Quote rejected",
                        approved ? FontAwesome5.EFontAwesomeIcon.Solid_ClipboardCheck : FontAwesome5.EFontAwesomeIcon.Solid_TimesCircle,
                        QuoteOpenCommand(notification.EntityId));
                    break;
            }
        }

        private async Task FetchAndPublishAsync()
        {
            // All fetch entry points pass through here, so the core fetch never runs concurrently
            // with itself.
            await _fetchGate.WaitAsync();
            try
            {
                await FetchAndPublishCoreAsync();
            }
            finally
            {
                _fetchGate.Release();
            }
        }

        private async Task FetchAndPublishCoreAsync()
        {
            List<QuoteChangeNotification> drained;
            DateTime? since;
            lock (_pendingLock)
            {
                // With no cursor and an empty queue there is nothing to fetch. With queued items
                // but no cursor, the fetch goes on using only ByIds.
                if (!_cursor.HasValue && _pendingNotifications.Count == 0)
                    return;

                drained = _pendingNotifications.ToList();
                _pendingNotifications.Clear();
                since = _cursor;
            }

            try
            {
                // Without a cursor the delta list starts empty, so every notified quote that does
                // not imply removal becomes a direct fetch.
                var updated = since.HasValue
                    ? (await Global.APIClient.Quotes.ChangedSince(since.Value))?.ToList()
                    : new List<QuoteHeaderWithTags>();
                // A null result from ChangedSince is treated as no changes.
                updated ??= new List<QuoteHeaderWithTags>();

                var fetchedIds = new HashSet<int>(updated.Select(q => q.idQuote));
                // Example: drained notifications for quotes 5, 7 and 7 with a delta that returns
                // only 5 give missingIds = [7]. Distinct stops a quote from being requested twice.
                var missingIds = drained
                    .Where(n => !fetchedIds.Contains(n.idQuote) && !ImpliesRemoval(n.EventType))
                    .Select(n => n.idQuote)
                    .Distinct()
                    .ToArray();
                if (missingIds.Length > 0)
                {
                    var directFetches = await Global.APIClient.Quotes.ByIds(missingIds);
                    // Filters against the delta ids again, so a quote returned by both calls is
                    // added only once.
                    updated.AddRange(directFetches.Where(q => !fetchedIds.Contains(q.idQuote)));
                }

                lock (_pendingLock)
                {
                    _consecutiveFetchFailures = 0;
                    // Max over nullable dates returns null for an empty list, which leaves the
                    // cursor unchanged; the cursor only moves forward.
                    DateTime? maxModified = updated
                        .Where(q => q.Modified.HasValue)
                        .Max(q => q.Modified);
                    if (maxModified.HasValue && (!_cursor.HasValue || maxModified.Value > _cursor.Value))
                        _cursor = maxModified;
                }

                Logger.Debug("Realtime delta fetch returned {0} quotes for {1} notifications",
                    updated.Count, drained.Count);

                // Publishes every drained notification, including those whose quote could not be
                // fetched, with the combined list of headers.
                Global.EventAggregator.GetEvent<QuotesChangedRemotely>().Publish(new QuotesChangedRemotely.Details
                {
                    UpdatedQuotes = updated,
                    Notifications = drained
                });

                // QuoteAssigned is published only for Assigned notifications whose header was
                // actually fetched.
                foreach (var assigned in drained.Where(n => n.EventType == QuoteChangeEventType.Assigned))
                {
                    var header = updated.FirstOrDefault(q => q.idQuote == assigned.idQuote);
                    if (header != null)
                        Global.EventAggregator.GetEvent<QuoteAssigned>().Publish(header);
                }
            }
            catch (Exception ex)
            {
                // Example: the first and second failures requeue the batch and reschedule the
                // timer; the third drops the batch.
                bool retry;
                lock (_pendingLock)
                {
                    _consecutiveFetchFailures++;
                    retry = _consecutiveFetchFailures < MaxConsecutiveFetchFailures;
                    if (retry)
                    {
                        // Inserting at the front keeps the failed batch ahead of notifications
                        // that arrived during the fetch.
                        _pendingNotifications.InsertRange(0, drained);
                        var dueIn = QuietPeriod + TimeSpan.FromMilliseconds(
                            _random.NextDouble() * MaxFetchJitter.TotalMilliseconds);
                        if (_fetchTimer == null)
                            _fetchTimer = new System.Threading.Timer(
                                _ => _ = FetchAndPublishAsync(), null, dueIn, Timeout.InfiniteTimeSpan);
                        else
                            _fetchTimer.Change(dueIn, Timeout.InfiniteTimeSpan);
                    }
                }

                if (retry)
                    Logger.Warn(ex, "Realtime delta fetch failed (attempt {0}), retrying", _consecutiveFetchFailures);
                else
                    Logger.Warn(ex, "Realtime delta fetch failed {0} times - waiting for the next notification (15-minute refresh reconciles)",
                        MaxConsecutiveFetchFailures);
            }
        }

        /// <summary>True for event types that imply the quote no longer exists.</summary>
        private static bool ImpliesRemoval(QuoteChangeEventType eventType)
        {
            return eventType == QuoteChangeEventType.Deleted;
        }

        public void Dispose()
        {
            // A repeated Dispose does nothing, so the handlers are removed and Shutdown runs only
            // once.
            if (_disposed)
                return;
            _disposed = true;

            _realtimeService.QuoteChangeReceived -= OnQuoteChangeReceived;
            _realtimeService.UserNotificationReceived -= OnUserNotificationReceived;
            _realtimeService.Connected -= OnConnected;
            _realtimeService.Disconnected -= OnDisconnected;
            if (Application.Current != null)
                Application.Current.Exit -= OnApplicationExit;

            // Runs after the handlers are removed, so no new notifications can requeue work while
            // the state is reset.
            Shutdown();
        }
    }
}
