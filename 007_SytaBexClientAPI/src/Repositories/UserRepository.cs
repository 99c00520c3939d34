/*
 * Reads users: the current user, one user by email or id, a basic list, and profile pictures
 * singly or in a batch. Every call except GetCurrentUser first applies the caller's CacheOption to
 * the web service, defaulting to CacheOption.None. Paths are literal "users..." strings and do not
 * use BaseResourcePath.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Caches;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Repositories
{
    public class UserRepository : RepositoryBase<User>
    {
        public UserRepository(IWebService webService)
            : base(webService, "users")
        { }

        public virtual async Task<User> GetCurrentUser()
        {
            // Applies no cache option, so this always goes through the web service's default
            // behaviour.
            return await WebService.Get<User>("users/self");
        }

        public virtual async Task<User> Get(string email, CacheOption cacheOption = CacheOption.None)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                throw new System.ArgumentException();
            }
            var user = await WebService.WithCacheOption(cacheOption).Get<User>("users/" + email.Trim());
            return user;
        }

        public virtual async Task<User> Get(int userId, CacheOption cacheOption = CacheOption.None)
        {
            // Only 0 is rejected; negative ids are sent as they are.
            if (userId == 0)
            {
                throw new System.ArgumentException();
            }
            return await WebService.WithCacheOption(cacheOption).Get<User>($"users/{userId}");
        }


        public virtual async Task<IEnumerable<UserBasic>> GetUsers(CacheOption cacheOption = CacheOption.None)
        {
            // Returns UserBasic entries and is gzip-compressed, unlike the single-user gets.
            return await WebService.WithCacheOption(cacheOption).Get<IEnumerable<UserBasic>>("users", CompressionOptions.Gzip);
        }

        public virtual async Task<byte[]> GetUserProfilePic(int userId, CacheOption cacheOption = CacheOption.None)
        {
			if (userId == 0)
			{
                throw new System.ArgumentException();
			}
            return await WebService.WithCacheOption(cacheOption).Get<byte[]>($"users/{userId}/images/profile");
        }

        public virtual async Task<Dictionary<int, byte[]>> GetUserProfilePics(int[] userIds, CacheOption cacheOption = CacheOption.None)
        {
            // Null and empty arrays are rejected; duplicate ids are not removed.
            if (userIds == null || userIds.Length == 0)
            {
                throw new System.ArgumentException();
            }
            // Ids are joined into one query value, e.g. {3, 8, 15} gives "userIds=3,8,15". The
            // reply is deserialised as a map from id to image bytes.
            var strUserIds = string.Join(",", userIds);
            return await WebService.WithCacheOption(cacheOption).Get<Dictionary<int, byte[]>>("users/profileimages?userIds=" + strUserIds, CompressionOptions.Gzip);
        }
    }
}
