/*
 * Keeps a newest-first news feed list in step with a news repository. It loads the last month,
 * then fetches incremental updates by an "updated" time cursor and older pages by the smallest
 * item id seen. Every fetched batch goes through Merge, which orders it by descending id and
 * applies it on the dispatcher captured at construction. Items are keyed by id, so a repeated item
 * updates its existing view model instead of appearing twice. Merging also advances the time
 * cursor and the oldest-id marker that later loads read, and recomputes the badge count. Type
 * definitions are needed for formatting, so each load calls RefreshTypesAsync first.
 */
using System.Security;
using Quoter.ExceptionViewer;
using Quoter.Extensions;
using System.Windows.Threading;
using Quoter.UtilityClasses;

using SytaBex.Models.News;
using SytaBex.ClientAPI.Repositories;

namespace Quoter.NewsFeed
{
    internal sealed class Manager
    {
        private const int PageSize = 50;
        private const int InitialMinimumItems = 20;
        private const int UpdateLimit = 100;
        /// <summary>
        /// Lower bound of the date range used when paging back through history rather than through
        /// the recent window.
        /// </summary>
        private static readonly DateTime HistoryStartDate = new DateTime(2000, 1, 1);

        private readonly NewsRepository _newsRepository;
        /// <summary>
        /// These lookups mirror FeedList by item id; _likedByCache holds the liked-by string per
        /// item until likes change.
        /// </summary>
        private readonly Dictionary<int, NewsFeedTypeDefinition> _typesById = [];
        private readonly Dictionary<int, NewsItemViewModel> _itemsById = [];
        private readonly Dictionary<int, string> _likedByCache = [];
        /// <summary>
        /// Captured from the thread that constructs the Manager; RunOnDispatcher marshals feed
        /// changes onto it.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        private bool _typesLoaded;
        /// <summary>
        /// Latest updated-or-created time seen by non-older merges; LoadUpdatesAsync starts its
        /// queries from here.
        /// </summary>
        private DateTime _updatedCursor;
        /// <summary>
        /// Smallest item id merged so far, including items skipped as hidden; null until the first
        /// item arrives, and used as the paging key for older pages.
        /// </summary>
        private int? _oldestItemId;
        private int _badgeCount;

        internal BulkObservableCollection<NewsItemViewModel> FeedList { get; } = [];

        internal Manager()
        {
            _newsRepository = Global.APIClient.News;
            _updatedCursor = DateTime.Now.AddMonths(-1).BeginningOfDay();
        }

        internal async Task LoadInitialAsync()
        {
            await RefreshTypesAsync();

            // Resets the window to start of day one month ago through end of today; Merge then
            // moves the cursor forward to the newest time it sees.
            _updatedCursor = DateTime.Now.AddMonths(-1).BeginningOfDay();
            var pageEnd = DateTime.Now.EndOfDay();

            var page = await _newsRepository.GetPage(_updatedCursor, pageEnd, PageSize, includeComments: true);
            Merge(page);

            // Back-fills from full history when the month window gave too few items.
            await EnsureInitialMinimumItemsAsync(pageEnd);
        }

        internal async Task LoadUpdatesAsync()
        {
            await RefreshTypesAsync();

            // Stepping back one second refetches items whose update time equals the cursor;
            // refetching is harmless because Merge updates existing items by id.
            var cursor = _updatedCursor.AddSeconds(-1);
            int? afterId = null;

            while (true)
            {
                var updates = (await _newsRepository.GetUpdates(cursor, UpdateLimit, afterId, includeComments: true)).ToArray();
                Merge(updates);

                // A page shorter than the limit means no more updates. A full page of 100 makes
                // the next request start at the page's latest time, with afterId set to the
                // highest id among the items that carry exactly that time.
                if (updates.Length < UpdateLimit)
                    break;

                // An updated value of DateTime.MinValue means the item was never edited, so its
                // creation time counts instead, the same rule Merge applies.
                var maxUpdated = updates.Max(u => u.updated == DateTime.MinValue ? u.time : u.updated);
                cursor = maxUpdated;
                afterId = updates.Where(u => (u.updated == DateTime.MinValue ? u.time : u.updated) == maxUpdated).Max(u => u.id);
            }
        }

        internal async Task<bool> LoadOlderAsync()
        {
            // With nothing merged yet there is no id to page back from.
            if (!_oldestItemId.HasValue)
                return false;

            await RefreshTypesAsync();
            var page = (await _newsRepository.GetPage(
                HistoryStartDate,
                DateTime.Now.EndOfDay(),
                PageSize,
                _oldestItemId,
                includeComments: true)).ToArray();

            Merge(page, appendOlder: true);

            // A full page means more history may exist; false tells the caller to stop asking.
            return page.Length == PageSize;
        }

        internal async Task RefreshTypesAsync()
        {
            // Types load at most once per Manager; if GetTypes throws, the flag stays false and
            // the next call retries.
            if (_typesLoaded)
                return;

            var types = await _newsRepository.GetTypes();
            _typesById.Clear();
            foreach (var type in types)
                _typesById[type.id] = type;

            _typesLoaded = true;
        }

        /// <summary>
        /// Tops FeedList up to InitialMinimumItems. Hidden items from other users do not add to the
        /// count, so more than one extra page may be needed.
        /// </summary>
        private async Task EnsureInitialMinimumItemsAsync(DateTime pageEnd)
        {
            if (FeedList.Count >= InitialMinimumItems)
                return;

            // An empty month window leaves no oldest id, so the newest page of full history is
            // fetched first.
            if (!_oldestItemId.HasValue)
            {
                var page = (await _newsRepository.GetPage(HistoryStartDate, pageEnd, PageSize, includeComments: true)).ToArray();
                Merge(page);

                // A short page means the whole history has been read.
                if (page.Length < PageSize)
                    return;
            }

            // Pages backward until the minimum is reached or a short or empty page shows history
            // is exhausted.
            while (FeedList.Count < InitialMinimumItems && _oldestItemId.HasValue)
            {
                var page = (await _newsRepository.GetPage(HistoryStartDate, pageEnd, PageSize, _oldestItemId, includeComments: true)).ToArray();
                if (page.Length == 0)
                    return;

                Merge(page, appendOlder: true);
                if (page.Length < PageSize)
                    return;
            }
        }

        /// <summary>
        /// Escapes the type's format string first and then substitutes escaped values. Placeholders
        /// survive escaping because braces are not escaped, and the inserted bold tags stay markup
        /// while user text cannot add tags. For example, user "A&amp;B" with format "{user} posted"
        /// gives "&lt;bold&gt;A&amp;amp;B&lt;/bold&gt; posted". An unknown type falls back to the
        /// escaped raw content.
        /// </summary>
        internal string ApplyContentFormat(NewsItemViewModel newsitem)
        {
            if (_typesById.TryGetValue(newsitem.TypeID, out var newsItemType))
            {
                var format = newsItemType.format;
                format = SecurityElement.Escape(format);
                format = format.Replace("{user}", "<bold>" + SecurityElement.Escape(newsitem.UserName ?? string.Empty) + "</bold>");
                format = format.Replace("{orig_user}", "<bold>" + SecurityElement.Escape(newsitem.OriginalUserName ?? string.Empty) + "</bold>");
                format = format.Replace("{content}", SecurityElement.Escape(newsitem.Content ?? string.Empty));
                format = format.Replace("{itemtype}", SecurityElement.Escape(newsItemType.name ?? string.Empty));
                if (format.Contains("{value}"))
                {
                    // The currency lookup runs only when the format uses {value}.
                    var baseCurrency = Global.Package.Currencies.GetBaseCurrency()?.Symbol ?? string.Empty;
                    format = format.Replace("{value}", baseCurrency + " " + newsitem.Value.ToCompressedString());
                }
                format = format.Replace("{team}", "<bold>" + SecurityElement.Escape(newsitem.TeamName ?? string.Empty) + "</bold>");
                return format;
            }

            return SecurityElement.Escape(newsitem.Content ?? string.Empty);
        }

        internal async Task<int> ShoutAsync(string shout)
        {
            await RefreshTypesAsync();

            // Requires exactly one type named Announcement, matched case-insensitively; with none,
            // the user is notified and 0 is returned.
            var announcementType = _typesById.Values.SingleOrDefault(f => f.name.Equals("Announcement", StringComparison.OrdinalIgnoreCase));
            if (announcementType == null)
            {
                Global.Session.AddNotification(new NotificationMessage("Announcement", "Couldn't make your announcement: no valid news item types available.", 5));
                return 0;
            }

            try
            {
                long returnId = await _newsRepository.Shout(Global.User.idUser, shout);
                // An id beyond int range throws here and lands in the catch, which returns 0.
                int itemId = Convert.ToInt32(returnId);
                DateTime now = DateTime.Now;

                // Builds the item locally from the current user instead of refetching it, so it
                // appears at the top at once.
                var newsitem = new NewsItemViewModel
                {
                    ItemID = itemId,
                    Content = shout,
                    Timestamp = now,
                    UserName = Global.User.FullName,
                    UserID = Global.Session.UserID,
                    UserEmail = Global.User.Email,
                    FuzzyTime = now.FuzzyRelativeTime(),
                    TypeID = announcementType.id
                };
                newsitem.FormattedContent = ApplyContentFormat(newsitem);

                RunOnDispatcher(() =>
                {
                    _itemsById[itemId] = newsitem;
                    FeedList.Insert(0, newsitem);
                    // Keeps the oldest-id marker valid when this is the first item in the feed.
                    _oldestItemId = _oldestItemId is null || itemId < _oldestItemId.Value ? itemId : _oldestItemId;
                    RaiseBadgeCount();
                });

                return itemId;
            }
            catch (Exception ex)
            {
                ExceptionViewManager.AddException(ex);
                Global.Session.AddNotification(new NotificationMessage("Announcement", "Couldn't make your announcement: " + ex.Message, 5));
                return 0;
            }
        }

        /// <summary>
        /// Only drops the cached liked-by list; Liked and Likes change on the next merge.
        /// Repository errors propagate to the caller.
        /// </summary>
        internal async Task<bool> LikeItemAsync(int itemId, bool like)
        {
            await _newsRepository.SetLike(itemId, like);
            _likedByCache.Remove(itemId);
            return true;
        }

        internal async Task<string> GetUsersWhoLikeAsync(int itemId)
        {
            if (_likedByCache.TryGetValue(itemId, out var users))
                return users;

            users = await _newsRepository.GetUsersWhoLike(itemId);
            _likedByCache[itemId] = users;
            return users;
        }

        /// <summary>
        /// Copies the server's id, author and time onto the comment. A returned id of 0 is treated
        /// as not created, so nothing is added locally, and 0 is returned.
        /// </summary>
        internal async Task<int> CommentOnItemAsync(CommentItemViewModel comment, NewsItemViewModel newsitem)
        {
            var created = await _newsRepository.Comment(comment.ItemID, comment.Comment);
            comment.CommentID = created.id;
            comment.UserID = created.uid;
            comment.UserName = created.uname;
            comment.Created = created.time;
            comment.Email = created.email;
            comment.FuzzyTime = created.time.FuzzyRelativeTime();

            if (comment.CommentID != 0)
            {
                RunOnDispatcher(() =>
                {
                    newsitem.EnsureCommentsList();
                    newsitem.CommentList!.Add(comment);
                    newsitem.Comments++;
                });
            }

            return comment.CommentID;
        }

        internal async Task<bool> RemoveCommentAsync(CommentItemViewModel comment, NewsItemViewModel newsitem)
        {
            await _newsRepository.DeleteComment(comment.ItemID, comment.CommentID);
            RunOnDispatcher(() =>
            {
                // The count is decremented even when no local list exists.
                newsitem.CommentList?.Remove(comment);
                newsitem.Comments--;
            });

            return true;
        }

        internal async Task<bool> HideNewsItemAsync(NewsItemViewModel newsitem, bool hide = true)
        {
            await _newsRepository.SetHidden(newsitem.ItemID, hide);
            // Hiding changes the badge count because hidden items are excluded from it.
            newsitem.Hidden = hide;
            RaiseBadgeCount();
            return true;
        }

        internal int BadgeCount => _badgeCount;

        private void Merge(IEnumerable<NewsFeedItem> items, bool appendOlder = false)
        {
            // Descending order keeps FeedList newest-first, both for sorted inserts and for
            // appending older pages; the array is built before the dispatcher runs it.
            var orderedItems = items.OrderByDescending(i => i.id).ToArray();
            RunOnDispatcher(() => MergeOnDispatcher(orderedItems, appendOlder));
        }

        private void MergeOnDispatcher(IEnumerable<NewsFeedItem> items, bool appendOlder)
        {
            // Batches the change notifications; the finally block resumes them even if an item
            // throws.
            FeedList.SuspendNotifications();
            try
            {
                foreach (var item in items)
                {
                    try
                    {
                        // Only non-older merges move the update cursor.
                        if (!appendOlder)
                        {
                            var updated = item.updated == DateTime.MinValue ? item.time : item.updated;
                            if (updated > _updatedCursor)
                                _updatedCursor = updated;
                        }

                        // Runs before the hidden check, so paging continues past hidden items.
                        _oldestItemId = _oldestItemId is null || item.id < _oldestItemId.Value ? item.id : _oldestItemId;

                        // Other users' hidden items are dropped; the current user's own hidden
                        // items stay, with Hidden set.
                        if (item.hidden && item.userid != Global.Session.UserID)
                        {
                            RemoveIfPresent(item.id);
                            continue;
                        }

                        var exists = _itemsById.TryGetValue(item.id, out var newsitem);
                        if (!exists)
                        {
                            newsitem = new NewsItemViewModel();
                            _itemsById[item.id] = newsitem;
                        }

                        UpdateViewModel(newsitem!, item);

                        if (!exists)
                        {
                            // Older pages append at the end; other new items are placed by id.
                            FeedList.Insert(appendOlder ? FeedList.Count : GetSortedInsertIndex(item.id), newsitem);
                        }
                    }
                    catch (Exception)
                    {
                        // One bad item should not kill the whole page.
                    }
                }
            }
            finally
            {
                FeedList.ResumeNotifications();
            }

            UpdateFuzzyTimes();
            RaiseBadgeCount();
        }

        private void UpdateViewModel(NewsItemViewModel newsitem, NewsFeedItem item)
        {
            newsitem.ItemID = item.id;
            newsitem.UserID = item.userid;
            newsitem.Timestamp = item.time;
            // A changed like count makes the cached liked-by list stale.
            if (newsitem.Likes != item.likes)
                _likedByCache.Remove(item.id);
            newsitem.Liked = item.liked_by_user;
            newsitem.Likes = item.likes;
            newsitem.Comments = item.comment_count;
            newsitem.Content = item.content;
            newsitem.UserName = item.user_name;
            newsitem.TypeID = item.type_id;
            newsitem.Value = item.value;
            newsitem.Hidden = item.hidden;
            newsitem.DataID = item.dataid;
            newsitem.OriginalUserName = item.orig_user_name;
            newsitem.OrigUserID = item.original_user_id;
            newsitem.UserEmail = item.email;
            newsitem.OrigUserEmail = item.orig_email;
            newsitem.TeamName = item.teamname;
            newsitem.TeamID = item.teamid;
            // Types named Target or Team Target get the TargetReached look.
            newsitem.ItemType = IsTargetType(item.type_id) ? NewsItemType.TargetReached : NewsItemType.Default;
            newsitem.RefreshProfileImage();

            SyncComments(newsitem, item);
            newsitem.FormattedContent = ApplyContentFormat(newsitem);
        }

        private bool IsTargetType(int typeId)
        {
            return _typesById.TryGetValue(typeId, out var type)
                && (type.name == "Target" || type.name == "Team Target");
        }

        /// <summary>
        /// A null comments list means comments were not sent: the local list is cleared only when
        /// the count is 0 and otherwise left as is. When comments are sent, local ones missing from
        /// the batch are removed and the rest are updated in time order. New comments are appended,
        /// so existing ones are not reordered.
        /// </summary>
        private void SyncComments(NewsItemViewModel newsitem, NewsFeedItem item)
        {
            if (item.comments == null)
            {
                if (item.comment_count == 0)
                    newsitem.CommentList?.Clear();
                return;
            }

            newsitem.EnsureCommentsList();
            var incomingIds = new HashSet<int>(item.comments.Select(c => c.id));
            foreach (var removed in newsitem.CommentList!.Where(c => !incomingIds.Contains(c.CommentID)).ToArray())
                newsitem.CommentList.Remove(removed);

            foreach (var comment in item.comments.OrderBy(c => c.time))
            {
                var existing = newsitem.CommentList.SingleOrDefault(c => c.CommentID == comment.id);
                if (existing == null)
                {
                    existing = new CommentItemViewModel();
                    newsitem.CommentList.Add(existing);
                }

                existing.Comment = comment.comment;
                existing.UserID = comment.uid;
                existing.UserName = comment.uname;
                existing.Created = comment.time;
                existing.CommentID = comment.id;
                existing.ItemID = item.id;
                existing.Email = comment.email;
                existing.FuzzyTime = comment.time.FuzzyRelativeTime();
            }
        }

        private void RemoveIfPresent(int itemId)
        {
            if (_itemsById.TryGetValue(itemId, out var newsitem))
            {
                _itemsById.Remove(itemId);
                FeedList.Remove(newsitem);
            }
        }

        /// <summary>
        /// Linear scan for the first item with a smaller id, relying on the descending order. For
        /// ids [9, 7, 3], inserting 5 returns index 2.
        /// </summary>
        private int GetSortedInsertIndex(int itemId)
        {
            for (int i = 0; i < FeedList.Count; i++)
            {
                if (FeedList[i].ItemID < itemId)
                    return i;
            }
            return FeedList.Count;
        }

        /// <summary>
        /// Recomputed for every item on each merge, so relative labels age as time passes.
        /// </summary>
        private void UpdateFuzzyTimes()
        {
            foreach (var item in FeedList)
            {
                try
                {
                    item.FuzzyTime = item.Timestamp.FuzzyRelativeTime();
                    if (item.CommentList != null)
                    {
                        foreach (var comment in item.CommentList)
                            comment.FuzzyTime = comment.Created.FuzzyRelativeTime();
                    }
                }
                catch (Exception)
                {
                    // Don't break the whole page for one timestamp.
                }
            }
        }

        private void RaiseBadgeCount()
        {
            // Counts visible items timestamped today; the event fires only when the number
            // changes.
            var badgeCount = FeedList.Count(s => !s.Hidden && s.Timestamp >= DateTime.Today);
            if (badgeCount == _badgeCount)
                return;

            _badgeCount = badgeCount;
            BadgeMonitor.RaiseNotificationBadgeEvent(_badgeCount);
        }

        /// <summary>
        /// Runs inline on the UI thread; otherwise Invoke blocks the caller until the action
        /// finishes.
        /// </summary>
        private void RunOnDispatcher(Action action)
        {
            if (_dispatcher.CheckAccess())
                action();
            else
                _dispatcher.Invoke(action);
        }
    }
}
