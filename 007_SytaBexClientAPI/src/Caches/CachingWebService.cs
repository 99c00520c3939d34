/*
 * Adds an optional read-through cache in front of any IWebService. WithCacheOption picks either
 * the service itself or a CachingWebService wrapper. The wrapper sends the two path-only Get
 * overloads through Cached, which looks in WebServiceCache under a key made of access token,
 * result type and path, and stores non-null results after a miss. Every other member, including
 * the token setters and the AccessTokenChanged event, goes straight to the wrapped service, so
 * both share one token state.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;

namespace SytaBex.ClientAPI.Caches
{
    public static class WebServiceCacheExtensions
    {
        /// <summary>
        /// None hands back the web service itself; Cached wraps it so that its plain GETs are
        /// answered from WebServiceCache while an entry lives there.
        /// </summary>
        public static IWebService WithCacheOption(this IWebService webService, CacheOption cacheOption)
        {
            // Any option other than Cached returns the same instance, unwrapped.
            return cacheOption == CacheOption.Cached ? new CachingWebService(webService) : webService;
        }
    }

    /// <summary>
    /// Passes every call on to the wrapped web service; only the GETs read and fill the cache,
    /// keyed by access token and path so users never share entries.
    /// </summary>
    internal class CachingWebService : IWebService
    {
        private readonly IWebService inner;

        public CachingWebService(IWebService inner)
        {
            this.inner = inner;
        }

        private async Task<TResult> Cached<TResult>(string path, Func<Task<TResult>> fetch)
        {
            // For example, Get<string>("server/info") under token T uses the key
            // "T|System.String|server/info". A null token gives an empty first part. A new token
            // makes earlier entries unreachable but does not remove them. Compression and
            // cancellation are not part of the key.
            var key = $"{inner.CurrentAccessToken}|{typeof(TResult).FullName}|{path}";
            if (WebServiceCache.Get(key) is TResult cached)
                return cached;

            // A failure from fetch propagates and leaves the cache untouched.
            var result = await fetch();
            // Null results are never stored, so a null reply is fetched again on each call. Two
            // concurrent misses for one key both call fetch.
            if (result != null)
                WebServiceCache.Add(key, result);
            return result;
        }

        public Task<TResult> Get<TResult>(string path, CompressionOptions compression = CompressionOptions.None)
            => Cached(path, () => inner.Get<TResult>(path, compression));

        /// <summary>
        /// The token only cancels a fetch; a cache hit returns at once whatever the token's state.
        /// </summary>
        public Task<TResult> Get<TResult>(string path, CancellationToken cancellationToken, CompressionOptions compression = CompressionOptions.None)
            => Cached(path, () => inner.Get<TResult>(path, cancellationToken, compression));

        /// <summary>
        /// GETs that carry a body bypass the cache entirely.
        /// </summary>
        public Task<TResult> Get<TResult, TBody>(string path, TBody body, CompressionOptions compression = CompressionOptions.None)
            => inner.Get<TResult, TBody>(path, body, compression);

        /// <summary>
        /// Reads through to the inner service, so the cache key always uses the token currently set
        /// there.
        /// </summary>
        public string CurrentAccessToken => inner.CurrentAccessToken;

        public event Action AccessTokenChanged
        {
            // Handlers are subscribed on the inner service, so they fire whenever the inner
            // service's token changes, however it is set.
            add { inner.AccessTokenChanged += value; }
            remove { inner.AccessTokenChanged -= value; }
        }

        public void SetBasePath(string baseApiPath) => inner.SetBasePath(baseApiPath);
        public void SetHttpClientFactory(Func<HttpClient> factory) => inner.SetHttpClientFactory(factory);
        public void SetToken(string jwt) => inner.SetToken(jwt);
        public void SetRefreshToken(string jwt) => inner.SetRefreshToken(jwt);
        public void SetIntegrationToken(string integrationId, string jwt) => inner.SetIntegrationToken(integrationId, jwt);
        public Task RefreshAccessToken() => inner.RefreshAccessToken();
        public Task<bool> CheckIntegrationTokenValid() => inner.CheckIntegrationTokenValid();
        public Task EnsureIntegrationTokenValid() => inner.EnsureIntegrationTokenValid();
        public void ClearToken() => inner.ClearToken();
        public void IgnoreNullsInPost(bool ignoreNullsInPost) => inner.IgnoreNullsInPost(ignoreNullsInPost);
        public void IgnoreNullsInGet(bool ignoreNullsInGet) => inner.IgnoreNullsInGet(ignoreNullsInGet);
        public Task<TResult> Post<TResult, TBody>(string path, TBody body = default, CompressionOptions compression = CompressionOptions.None) => inner.Post<TResult, TBody>(path, body, compression);
        public Task<TResult> Post<TResult, TBody>(string path, TBody body, TimeSpan timeout, CompressionOptions compression = CompressionOptions.None) => inner.Post<TResult, TBody>(path, body, timeout, compression);
        public Task Post<TBody>(string path, TBody body = default, CompressionOptions compression = CompressionOptions.None) => inner.Post(path, body, compression);
        public Task<HttpResponseMessage> PostContent(string path, CancellationToken cancellationToken, HttpContent content = null, CompressionOptions compression = CompressionOptions.None) => inner.PostContent(path, cancellationToken, content, compression);
        public Task<HttpResponseMessage> GetResponse(string path, CancellationToken cancellationToken, CompressionOptions compression = CompressionOptions.None) => inner.GetResponse(path, cancellationToken, compression);
        public Task<HttpResponseMessage> PostResponse<TBody>(string path, TBody body, CancellationToken cancellationToken, CompressionOptions compression = CompressionOptions.None) => inner.PostResponse(path, body, cancellationToken, compression);
        public Task Delete(string path) => inner.Delete(path);
        public Task Delete<TBody>(string path, TBody body) => inner.Delete(path, body);
        public Task<TResult> GetResponseContentAs<TResult>(HttpResponseMessage message) => inner.GetResponseContentAs<TResult>(message);
    }
}
