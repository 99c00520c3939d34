/*
 * Serves user and team pictures as frozen WPF BitmapImages from one shared in-memory LazyCache,
 * keyed "user_<id>" or "team_<id>", with each entry expiring an hour after it is added. User
 * lookups that miss the cache are batched. The first miss starts a background task, and every
 * later miss moves a shared deadline 1000 ms ahead and queues its id. Once the deadline passes,
 * the task fetches all distinct ids in one API call, fills the cache and clears the deadline,
 * which releases the waiting callers. Team images are fetched one id at a time. ProfileImageCache
 * wraps these lookups and assigns the finished image by reflection to a named property of a weakly
 * held object.
 */
using System.Drawing;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using SytaBex.ClientAPI.Caches;
using SytaBex.Models;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Quoter
{
    public static class ProfileImageCacheNew
    {
        /// <summary>
        /// Shared by user and team lookups; the "user_" and "team_" key prefixes keep the two id
        /// spaces from colliding.
        /// </summary>
        static readonly IAppCache _cache = new CachingService();

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Expiry in seconds, so 3600 means one hour counted from when each entry is added.
        /// </summary>
        private static readonly int _defaultCacheTime = 3600;

        /// <summary>
        /// Milliseconds of quiet needed before a batch runs; each new miss resets the deadline to
        /// now plus this value, so a steady stream of misses keeps postponing the fetch.
        /// </summary>
        private const int _batchFetchPushback = 1000;
        /// <summary>
        /// Null means no batch is pending; otherwise it is the pending batch's deadline, which
        /// waiting callers poll until the batch task sets it back to null.
        /// </summary>
        private static DateTime? _batchFetchTime = null;

        /// <summary>
        /// Ids queued for the pending batch, possibly with duplicates; changed only while the
        /// semaphore is held.
        /// </summary>
        private static List<int> _batchFetchIds = new List<int>();

        /// <summary>
        /// Single-slot semaphore that serializes the callers and the batch task when they touch the
        /// deadline and id list.
        /// </summary>
        private static System.Threading.SemaphoreSlim _lockingSemaphore = new System.Threading.SemaphoreSlim(1, 1);

        private static BitmapImage m_defaultImage;
        internal static BitmapImage DefaultUserImage
        {
            get
            {
                if (m_defaultImage == null)
                {
                    // Built on the dispatcher thread and frozen, so the one shared instance can be
                    // handed to callers on any thread.
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        var bi = new BitmapImage(new Uri("pack://application:,,,/img/user.ico"));
                        bi.Freeze();
                        DefaultUserImage = bi;
                    });
                }
                return m_defaultImage;
            }
            set
            {
                m_defaultImage = value;
            }
        }

        private static BitmapImage m_appUserImage;
        internal static BitmapImage ApplicationUserImage
        {
            get
            {
                if (m_appUserImage == null)
                {
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        // The branding lookup may return null, hence the null-conditional Freeze;
                        // the field then stays null and the next read tries again.
                        var bi = HelperFunctions.TryGetBrandingImage("Menu_Icon_2024.png");
                        bi?.Freeze();
                        ApplicationUserImage = bi;
                    });
                }
                return m_appUserImage;
            }
            set
            {
                m_appUserImage = value;
            }
        }

        /// <summary>
        /// Will return the profile image for the given user from the cache or if not available from the 
        /// API directly. This may take a while!
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static async Task<BitmapImage> UserImage(int userId)
        {
            // Id -1 gives the branding image and 0 gives the default icon; every other id,
            // including other negatives, goes through the batched path.
            switch (userId)
            {
                case -1:
                {                
                    return ApplicationUserImage;                 
                }
                case 0:
                {                
                    return DefaultUserImage;
                }
                default:
                    break;
            }

            return await UserImageFromBatchAsync(userId);
        }

        /// <summary>
        /// Will return the team image for the given team from the cache or if not available from the 
        /// API directly. This may take a while!
        /// </summary>
        /// <param name="teamId"></param>
        /// <returns></returns>
        public static async Task<BitmapImage> TeamImage(int teamId)
        {
            switch (teamId)
            {
                case -1:
                    {
                        return ApplicationUserImage;
                    }
                case 0:
                    {
                        return DefaultUserImage;
                    }
                default:
                    break;
            }

            string key = "team_" + teamId;

            // The factory runs only on a cache miss, and its result, including a fallback image,
            // stays cached for the full expiry.
            return await _cache.GetOrAddAsync(
                key,
                () => FetchTeamImageAsync(teamId),
                DateTimeOffset.Now.AddSeconds(_defaultCacheTime)
            );
        }

        private static async Task<BitmapImage> FetchUserImageAsync(int userId)
        {
            try
            {
                Logger.Trace($"User profile image for {userId} not found in cache, fetching from API.");
                Logger.Debug("Fetching image for user {0}", userId);

                var data = await Global.APIClient.Users.GetUserProfilePic(userId, CacheOption.None);
                // Decodes with size argument 300; an undecodable result falls back to the default
                // icon.
                BitmapImage image = HelperFunctions.ImageFromBytes(data, 300) ?? DefaultUserImage;
                return image;
            }
            catch (Exception ex)
            {
                 // Any API or decoding failure also yields the default icon, which the calling
                 // GetOrAddAsync then caches.
                 return DefaultUserImage;
            }
        }

        private static async Task<BitmapImage> FetchTeamImageAsync(int teamId)
        {
            try
            {
                Logger.Debug("Fetching image for team {0}", teamId);

                Team team = await Global.APIClient.Teams.Get(teamId);
                // Team failures fall back to the branding image rather than the default icon.
                BitmapImage image = HelperFunctions.ImageFromBytes(team.Image, 300) ?? ApplicationUserImage;
                return image;
            }
            catch (Exception ex)
            {
                 return ApplicationUserImage;
            }
        }

        public static async Task<BitmapImage> UserImageFromBatchAsync(int userId)
        {
            string key = "user_" + userId;
            // A hit returns at once and skips both the batch queue and its delay.
            if(_cache.TryGetValue(key, out BitmapImage bmi))
                return bmi;

            try
            {
                await _lockingSemaphore.WaitAsync();
                // Only the first miss after an idle period starts the batch task; later misses
                // only extend the deadline and add their ids.
                if (_batchFetchTime == null)
                {
                    // If this is the first request, start the batch fetch process asynchronously.
                    _ = Task.Run(() => FetchBatchImages());
                }                
                _batchFetchTime = System.DateTime.Now.AddMilliseconds(_batchFetchPushback);
                _batchFetchIds.Add(userId);
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Error fetching user image from batch");                
            }
            finally
            {
                _lockingSemaphore.Release();
            }

            // Polls every 50 ms until the batch task clears the deadline; for example, misses at 0
            // ms and 400 ms push it to 1400 ms, so both callers wait about 1.4 s plus the fetch.
            while (_batchFetchTime != null)
            {
                // Wait until the batch fetch time is reached, then fetch the images.
                await Task.Delay(50);
            }

            // Normally a cache hit after the batch; if the batch failed or left this id out, the
            // factory fetches the image on its own.
            return await _cache.GetOrAddAsync(
                key,
                () => FetchUserImageAsync(userId),
                DateTimeOffset.Now.AddSeconds(_defaultCacheTime)
            );
        }

        private static async Task FetchBatchImages()
        {
            // Wait until the current user is fetched first
            await Task.Delay(20);

            // Re-reads the deadline after each sleep because new misses may have moved it, so the
            // loop ends only after a full window with no new ids.
            while (_batchFetchTime != null && _batchFetchTime > System.DateTime.Now)
            {
                // Clamped at zero because the deadline can pass between the check and this
                // subtraction.
                int msToWait = Math.Max(0, (int)(_batchFetchTime.Value - System.DateTime.Now).TotalMilliseconds);
                Logger.Trace($"Waiting {msToWait}ms until fetch time");
                await Task.Delay(msToWait);
            }

            try
            {
                await _lockingSemaphore.WaitAsync();
                Logger.Trace("Fetching batch images for: " + string.Join(",", _batchFetchIds));

                // Fetch the images from the API.
                var distinctIds = _batchFetchIds.Distinct().ToArray();
                Logger.Trace("Distinct ids: " + string.Join(",", distinctIds));
                // Returns id-to-bytes pairs; each is decoded, with the default icon for bytes that
                // fail to decode, and stored with Add, replacing any entry under that key.
                var images = await Global.APIClient.Users.GetUserProfilePics(distinctIds, CacheOption.None);
                foreach (var img in images)
                {
                    string key = "user_" + img.Key;
                    BitmapImage image = HelperFunctions.ImageFromBytes(img.Value, 300) ?? DefaultUserImage;
                    _cache.Add(key, image, DateTimeOffset.Now.AddSeconds(_defaultCacheTime));
                }                
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error fetching batch images");
            }
            finally
            {
                // Runs even after an error, so every polling caller is released and the next miss
                // starts a fresh batch with an empty id list.
                _batchFetchTime = null;
                _batchFetchIds.Clear();
                _lockingSemaphore.Release();
            }
        }

        /// <summary>
        /// Replaces the cached team image for a full expiry period; unlike ReplaceUserImage, it has
        /// no null check.
        /// </summary>
        public static void ReplaceTeamImage(int teamId, BitmapImage img)
        {
            string key = "team_" + teamId;
            _cache.Add(key, img, DateTimeOffset.Now.AddSeconds(_defaultCacheTime));
        }

        public static void ReplaceUserImage(int userId, BitmapImage img)
        {
            // A null replacement is ignored, so any cached image stays in place.
            if (img == null)
                return;
            string key = "user_" + userId;
            _cache.Add(key, img, DateTimeOffset.Now.AddSeconds(_defaultCacheTime));
        }
    }

    /// <summary>
    /// Starts an image load and assigns the result to a named property of a target object, so
    /// callers never await it.
    /// </summary>
    internal static class ProfileImageCache
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        internal static BitmapImage DefaultUserImage => ProfileImageCacheNew.DefaultUserImage;
        internal static BitmapImage ApplicationUserImage => ProfileImageCacheNew.ApplicationUserImage;

        internal static void LoadUserImage(int user_id, string user_email, object target, string property_name)
        {
            // Maps 0 to -1, so a missing user id shows the branding image instead of the default
            // icon.
            int safeUserId = user_id == 0 ? -1 : user_id;

            // The image task starts before the target check, so fetching and caching happen even
            // when nothing gets assigned; failures are logged in LoadAndAssignImageAsync.
            _ = LoadAndAssignImage(
                ProfileImageCacheNew.UserImage(safeUserId),
                target,
                property_name);
        }

        internal static void LoadTeamImage(int team_id, object target, string property_name)
        {
            _ = LoadAndAssignImage(
                ProfileImageCacheNew.TeamImage(team_id),
                target,
                property_name);
        }

        private static Task LoadAndAssignImage(Task<BitmapImage> imageTask, object target, string propertyName)
        {
            if (target == null || string.IsNullOrWhiteSpace(propertyName))
                return Task.CompletedTask;

            // Held weakly so a pending load does not keep the target alive; the type name is taken
            // now so the log can name it even after the target is collected.
            var weakTarget = new WeakReference<object>(target);
            var targetTypeName = target.GetType().Name;

            return LoadAndAssignImageAsync(imageTask, weakTarget, targetTypeName, propertyName);
        }

        private static async Task LoadAndAssignImageAsync(
            Task<BitmapImage> imageTask,
            WeakReference<object> weakTarget,
            string targetTypeName,
            string propertyName)

        {
            try
            {
                var image = await imageTask;
                // If the target was collected during the wait, the image is dropped without
                // assignment.
                if (!weakTarget.TryGetTarget(out var liveTarget))
                    return;

                // The property is set on the dispatcher thread; GetProperty finds only a public
                // property, and a missing one is skipped.
                await App.Current.Dispatcher.InvokeAsync(() =>
                {
                    var property = liveTarget.GetType().GetProperty(propertyName);
                    if (property == null)
                        return;
                    property.SetValue(liveTarget, image, null);
                });
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Failed assigning a cached profile image to {0}.{1}", targetTypeName, propertyName);
            }
        }
    }
}
