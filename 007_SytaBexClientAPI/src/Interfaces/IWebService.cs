using SytaBex.ClientAPI.Services;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Interfaces
{
    public interface IWebService
    {
        void SetBasePath(string baseApiPath);
        /// <summary>
        /// Sets a HttpClient factory (that creates HttpClients). This is Useful for scenarios where HttpClient needs to be mocked (eg tests)
        /// </summary>
        void SetHttpClientFactory(Func<HttpClient> factory);
        /// <summary>
        /// Raises AccessTokenChanged when implemented as its name implies; other callers subscribe
        /// to keep their copies current.
        /// </summary>
        void SetToken(string jwt);
        string CurrentAccessToken { get; }
        event Action AccessTokenChanged;
        void SetRefreshToken(string jwt);
        void SetIntegrationToken(string integrationId, string jwt);
        Task RefreshAccessToken();
        /// <summary>
        /// Reports validity without throwing, unlike EnsureIntegrationTokenValid.
        /// </summary>
        Task<bool> CheckIntegrationTokenValid();
        /// <summary>
        /// Will check that the integration token is valid, and then throw an exception if it isn't.
        /// This will get a new access token if the current one is invalid and the refresh token is valid too.
        /// </summary>
        Task EnsureIntegrationTokenValid();

        void ClearToken();
        /// <summary>
        /// Controls whether null properties are left out when request bodies are serialized.
        /// </summary>
        void IgnoreNullsInPost(bool ignoreNullsInPost);
        void IgnoreNullsInGet(bool ignoreNullsInGet);
        Task<TResult> Get<TResult>(string path, CompressionOptions compression = CompressionOptions.None);
        Task<TResult> Get<TResult>(string path, CancellationToken cancellationToken, CompressionOptions compression = CompressionOptions.None);
        Task<TResult> Get<TResult, TBody>(string path, TBody body, CompressionOptions compression = CompressionOptions.None);
        
        Task<TResult> Post<TResult, TBody>(string path, TBody body = default, CompressionOptions compression = CompressionOptions.None);
        /// <summary>
        /// A per-call timeout; exceeding it is expected to surface as this library's
        /// TimeoutException.
        /// </summary>
        Task<TResult> Post<TResult, TBody>(string path, TBody body, TimeSpan timeout, CompressionOptions compression = CompressionOptions.None);

        Task Post<TBody>(string path, TBody body = default, CompressionOptions compression = CompressionOptions.None);

        /// <summary>
        /// Returns the raw response, so the caller must check its status and dispose it.
        /// </summary>
        Task<HttpResponseMessage> PostContent(string path, CancellationToken cancellationToken, HttpContent content = null, CompressionOptions compression = CompressionOptions.None);

        Task<HttpResponseMessage> GetResponse(string path, CancellationToken cancellationToken, CompressionOptions compression = CompressionOptions.None);
        Task<HttpResponseMessage> PostResponse<TBody>(string path, TBody body, CancellationToken cancellationToken, CompressionOptions compression = CompressionOptions.None);

        Task Delete(string path);

        Task Delete<TBody>(string path, TBody body);

        /// <summary>
        /// Deserializes a response already fetched through GetResponse or PostResponse.
        /// </summary>
        Task<TResult> GetResponseContentAs<TResult>(HttpResponseMessage message);
    }
}
