/*
 * Wraps the news feed endpoints: feed type definitions, pages of items bounded by dates, updates
 * after a given time, shouts, likes, comments and hiding. All paths sit under the fixed news
 * prefix instead of a base-class resource name. Date filters pass through QueryDate, so every
 * request formats them the same way. Most calls return the web service task directly; only Comment
 * awaits, because it must check the raw response before reading it.
 */
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models.News;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Repositories
{
    public class NewsRepository : RepositoryBase
    {
        private const string BasePath = "news";

        public NewsRepository(IWebService webService) : base(webService)
        {
        }

        public Task<IEnumerable<NewsFeedTypeDefinition>> GetTypes()
        {
            return WebService.Get<IEnumerable<NewsFeedTypeDefinition>>($"{BasePath}/types", CompressionOptions.Gzip);
        }

        public Task<IEnumerable<NewsFeedItem>> GetPage(DateTime from, DateTime to, int limit, int? beforeId = null, bool includeComments = true)
        {
            // bool.ToString gives True or False, so it is lowered to true or false. beforeId is
            // added only when supplied, so the first page can be requested without it.
            var url = $"{BasePath}?dateTimeFrom={QueryDate(from)}&dateTimeTo={QueryDate(to)}&limit={limit}&includeComments={includeComments.ToString().ToLowerInvariant()}";

            if (beforeId.HasValue)
            {
                url += $"&beforeId={beforeId.Value}";
            }

            return WebService.Get<IEnumerable<NewsFeedItem>>(url, CompressionOptions.Gzip);
        }

        public Task<IEnumerable<NewsFeedItem>> GetUpdates(DateTime updatedAfter, int limit, int? afterId = null, bool includeComments = true)
        {
            var url = $"{BasePath}?updatedAfter={QueryDate(updatedAfter)}&limit={limit}&includeComments={includeComments.ToString().ToLowerInvariant()}";

            if (afterId.HasValue)
            {
                url += $"&afterId={afterId.Value}";
            }

            return WebService.Get<IEnumerable<NewsFeedItem>>(url, CompressionOptions.Gzip);
        }

        public Task<long> Shout(int userId, string content)
        {
            // The user id and text travel in an Announcement body, and the long that the service
            // returns is passed straight through.
            return WebService.Post<long, Announcement>($"{BasePath}/shout", new Announcement() { idUser = userId, Content = content });
        }

        /// <summary>
        /// Set if a user likes a post
        /// </summary>
        /// <param name="id"></param>
        /// <param name="like"></param>
        /// <returns></returns>
        public Task SetLike(int id, bool like)
        {
            return WebService.Post<object>($"{BasePath}/{id}/like/{like.ToString().ToLowerInvariant()}", null);
        }

        /// <summary>
        /// Get a comma delimited list of users who like that post
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Task<string> GetUsersWhoLike(int id)
        {
            return WebService.Get<string>($"{BasePath}/{id}/likedby");
        }

        public async Task<Comment> Comment(int id, string text)
        {
            // The comment text is sent as a UTF-8 plain-text body instead of being serialized. The
            // content object is disposed when the call finishes.
            using (var content = new StringContent(text, Encoding.UTF8, "text/plain"))
            {
                var result = await WebService.PostContent($"{BasePath}/{id}/comment", CancellationToken.None, content);

                // A failed status is turned into an APICommunicationException built from the
                // response instead of being deserialized.
                if (!result.IsSuccessStatusCode)
                {
                    throw APICommunicationException.FromHttpResponse(result);
                }

                // On success, the response is disposed only after its body has been read into a
                // Comment.
                using (result)
                {
                    return await WebService.GetResponseContentAs<Comment>(result);
                }
            }
        }

        public Task DeleteComment(int id, int commentId)
        {
            return WebService.Delete($"{BasePath}/{id}/comment/{commentId}");
        }

        /// <summary>
        /// Set if a user may not view a post
        /// </summary>
        /// <param name="id"></param>
        /// <param name="hide"></param>
        /// <returns></returns>
        public Task SetHidden(int id, bool hide)
        {
            return WebService.Post<object>($"{BasePath}/{id}/hide/{hide.ToString().ToLowerInvariant()}", null);
        }

        private static string QueryDate(DateTime value)
        {
            // The pattern uses invariant culture and has no offset or fractional seconds, so the
            // DateTime's Kind has no effect. Escaping turns each colon into %3A.
            return Uri.EscapeDataString(value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
        }
    }
}
