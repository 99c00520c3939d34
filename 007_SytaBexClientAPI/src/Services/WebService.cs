/*
 * Sends every HTTP request for the client and turns the replies into typed results. All calls end
 * in Send, which joins the base path and path, chooses the bearer token, asks for gzip when told,
 * applies an optional per-call timeout and wraps transport failures. Typed overloads then pass the
 * reply through EnsureSuccess and GetResponseContentAs, while PostContent and GetResponse return
 * it raw. Base path, tokens, the cached HttpClient and the null flags are per-instance state, so
 * SetBasePath must be called before any request.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.Models;
using TimeoutException = SytaBex.ClientAPI.Exceptions.TimeoutException;

namespace SytaBex.ClientAPI.Services
{
    /// <summary>
    /// The HTTP layer under every repository: paths are relative to the base path
    /// (server + "/quoterweb/api"), bodies are JSON, and failed statuses become
    /// APICommunicationException subtypes.
    /// </summary>
    public class WebService : IWebService
    {
        private const string IntegrationIdHeader = "X-Integration-Id";

        /// <summary>
        /// Static, so one call to AllowSelfSignedCertificates affects every instance, but only
        /// through handlers that Client builds afterwards. A client that is already cached, or one
        /// made by the factory, keeps its own validation.
        /// </summary>
        private static bool allowSelfSignedCertificates;

        private string basePath;
        private Func<HttpClient> httpClientFactory;
        private HttpClient httpClient;
        private string accessToken;
        private string refreshToken;
        private string integrationId;
        private string integrationToken;
        private bool ignoreNullsInGet;
        private bool ignoreNullsInPost;

        public event Action AccessTokenChanged;

        public string CurrentAccessToken => accessToken;

        /// <summary>
        /// Accepts server certificates whose only fault is an untrusted (self-signed) chain, for
        /// this client and for the realtime connection, which defers to the same callback.
        /// </summary>
        public static void AllowSelfSignedCertificates()
        {
            allowSelfSignedCertificates = true;
            // Replaces any process-wide callback. It passes certificates with no errors or with
            // only chain errors, the same rule Client gives its own handler.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                errors == SslPolicyErrors.None || errors == SslPolicyErrors.RemoteCertificateChainErrors;
        }

        /// <summary>
        /// Reads the body as text, unzipping it when the server sent it gzip-compressed.
        /// </summary>
        public static async Task<string> GetContentStringUncompressed(HttpResponseMessage response)
        {
            var bytes = await response.Content.ReadAsByteArrayAsync();
            // 0x1f 0x8b are the gzip magic bytes. The check is needed because Client turns
            // automatic decompression off, so a gzip reply arrives still compressed. Bodies of two
            // bytes or fewer, and any other start, are decoded straight as UTF-8.
            if (bytes.Length > 2 && bytes[0] == 0x1f && bytes[1] == 0x8b)
            {
                using var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress);
                using var reader = new StreamReader(gzip, Encoding.UTF8);
                return await reader.ReadToEndAsync();
            }
            return Encoding.UTF8.GetString(bytes);
        }

        public void SetBasePath(string baseApiPath)
        {
            // Trailing slashes are trimmed so Send joins with exactly one: a base of "B/" with the
            // path "/areas" becomes "B/areas". A null base stays null and makes Send throw.
            basePath = baseApiPath?.TrimEnd('/');
        }

        public void SetHttpClientFactory(Func<HttpClient> factory)
        {
            httpClientFactory = factory;
            httpClient = null;
        }

        public void SetToken(string jwt)
        {
            // The event fires on every call, including for null or an unchanged token;
            // SetRefreshToken and SetIntegrationToken do not raise it.
            accessToken = jwt;
            AccessTokenChanged?.Invoke();
        }

        public void SetRefreshToken(string jwt)
        {
            refreshToken = jwt;
        }

        public void SetIntegrationToken(string integrationId, string jwt)
        {
            this.integrationId = integrationId;
            integrationToken = jwt;
        }

        /// <summary>
        /// Trades the refresh token for a new access token (and a new refresh token when the server
        /// issues one).
        /// </summary>
        public async Task RefreshAccessToken()
        {
            if (string.IsNullOrEmpty(refreshToken))
                throw new TokenInvalidException("No refresh token is held.");

            AuthTokens tokens;
            try
            {
                // Sent through this class's own Post, so the current access token, if any, still
                // goes in the Authorization header; only the refresh token is in the body.
                tokens = await Post<AuthTokens, AuthTokens>("login/refresh", new AuthTokens { RefreshToken = refreshToken });
            }
            catch (UnauthorizedException ex)
            {
                // Only UnauthorizedException becomes TokenInvalidException; any other failure of
                // the post propagates as it is.
                throw new TokenInvalidException("The refresh token was refused.", ex);
            }

            // When the reply has no refresh token, the old one is kept. The access token is always
            // replaced, so a null reply sets it to null and still raises AccessTokenChanged.
            if (!string.IsNullOrEmpty(tokens?.RefreshToken))
                refreshToken = tokens.RefreshToken;
            SetToken(tokens?.UserToken);
        }

        public async Task<bool> CheckIntegrationTokenValid()
        {
            if (string.IsNullOrEmpty(integrationId))
                return false;
            try
            {
                // Send prefers the access token, so while one is held this check authenticates
                // with it rather than with the integration token. GetResponse does not throw on
                // error statuses, so the status is read here; the catch covers a missing base path
                // and wrapped transport failures.
                using var response = await GetResponse($"plugins/{integrationId}", CancellationToken.None);
                return response.IsSuccessStatusCode;
            }
            catch (APICommunicationException)
            {
                return false;
            }
        }

        public async Task EnsureIntegrationTokenValid()
        {
            if (await CheckIntegrationTokenValid())
                return;

            // Only one refresh is tried. A refused refresh throws TokenInvalidException from
            // RefreshAccessToken before the second check can run, and the second check uses the
            // new access token.
            if (!string.IsNullOrEmpty(refreshToken))
            {
                await RefreshAccessToken();
                if (await CheckIntegrationTokenValid())
                    return;
            }

            throw new TokenInvalidException("The integration token is not valid.");
        }

        public void ClearToken()
        {
            // Only credentials are cleared; the base path, HttpClient and null flags are kept, and
            // subscribers are told of the change.
            accessToken = null;
            refreshToken = null;
            integrationId = null;
            integrationToken = null;
            AccessTokenChanged?.Invoke();
        }

        public void IgnoreNullsInPost(bool ignoreNullsInPost)
        {
            this.ignoreNullsInPost = ignoreNullsInPost;
        }

        public void IgnoreNullsInGet(bool ignoreNullsInGet)
        {
            this.ignoreNullsInGet = ignoreNullsInGet;
        }

        public Task<TResult> Get<TResult>(string path, CompressionOptions compression = CompressionOptions.None)
        {
            return Get<TResult>(path, CancellationToken.None, compression);
        }

        public async Task<TResult> Get<TResult>(string path, CancellationToken cancellationToken, CompressionOptions compression = CompressionOptions.None)
        {
            return await ReadResult<TResult>(await GetResponse(path, cancellationToken, compression));
        }

        public async Task<TResult> Get<TResult, TBody>(string path, TBody body, CompressionOptions compression = CompressionOptions.None)
        {
            return await ReadResult<TResult>(await Send(HttpMethod.Get, path, JsonContent(body, compression), compression, CancellationToken.None, null));
        }

        public async Task<TResult> Post<TResult, TBody>(string path, TBody body = default, CompressionOptions compression = CompressionOptions.None)
        {
            return await ReadResult<TResult>(await PostResponse(path, body, CancellationToken.None, compression));
        }

        public async Task<TResult> Post<TResult, TBody>(string path, TBody body, TimeSpan timeout, CompressionOptions compression = CompressionOptions.None)
        {
            // The only overload that passes a timeout to Send; all the others rely on the caller's
            // token or on the client's own timeout.
            return await ReadResult<TResult>(await Send(HttpMethod.Post, path, JsonContent(body, compression), compression, CancellationToken.None, timeout));
        }

        public async Task Post<TBody>(string path, TBody body = default, CompressionOptions compression = CompressionOptions.None)
        {
            EnsureSuccess(await PostResponse(path, body, CancellationToken.None, compression)).Dispose();
        }

        public Task<HttpResponseMessage> PostContent(string path, CancellationToken cancellationToken, HttpContent content = null, CompressionOptions compression = CompressionOptions.None)
        {
            // PostContent and GetResponse return the response unchecked and undisposed; the caller
            // must check the status and dispose the response.
            return Send(HttpMethod.Post, path, content, compression, cancellationToken, null);
        }

        public Task<HttpResponseMessage> GetResponse(string path, CancellationToken cancellationToken, CompressionOptions compression = CompressionOptions.None)
        {
            return Send(HttpMethod.Get, path, null, compression, cancellationToken, null);
        }

        public Task<HttpResponseMessage> PostResponse<TBody>(string path, TBody body, CancellationToken cancellationToken, CompressionOptions compression = CompressionOptions.None)
        {
            return Send(HttpMethod.Post, path, JsonContent(body, compression), compression, cancellationToken, null);
        }

        public async Task Delete(string path)
        {
            EnsureSuccess(await Send(HttpMethod.Delete, path, null, CompressionOptions.None, CancellationToken.None, null)).Dispose();
        }

        public async Task Delete<TBody>(string path, TBody body)
        {
            EnsureSuccess(await Send(HttpMethod.Delete, path, JsonContent(body, CompressionOptions.None), CompressionOptions.None, CancellationToken.None, null)).Dispose();
        }

        public async Task<TResult> GetResponseContentAs<TResult>(HttpResponseMessage message)
        {
            var content = await GetContentStringUncompressed(message);
            // For string results, non-JSON text is returned as it stands: a body of hello gives
            // "hello", while a quoted "hello" goes through the deserializer and also gives hello.
            if (typeof(TResult) == typeof(string) && !content.TrimStart().StartsWith("\""))
                return (TResult)(object)content;

            // With ignoreNullsInGet set, JSON nulls are skipped, so properties keep the values
            // their initializers give them.
            return JsonConvert.DeserializeObject<TResult>(content, new JsonSerializerSettings
            {
                NullValueHandling = ignoreNullsInGet ? NullValueHandling.Ignore : NullValueHandling.Include
            });
        }

        private async Task<TResult> ReadResult<TResult>(HttpResponseMessage response)
        {
            // The using only starts after EnsureSuccess returns, so a successful response is
            // disposed after reading while a failed one travels on inside the exception.
            using (EnsureSuccess(response))
                return await GetResponseContentAs<TResult>(response);
        }

        /// <summary>
        /// Failed statuses are thrown as the exception FromHttpResponse picks; that response stays
        /// undisposed in the exception so its error message can still be read.
        /// </summary>
        private static HttpResponseMessage EnsureSuccess(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
                throw APICommunicationException.FromHttpResponse(response);
            return response;
        }

        private HttpContent JsonContent<TBody>(TBody body, CompressionOptions compression)
        {
            // A null reference body means no content at all. A value-type body is never null, so 0
            // is still sent as "0".
            if (body == null)
                return null;

            var json = JsonConvert.SerializeObject(body, new JsonSerializerSettings
            {
                NullValueHandling = ignoreNullsInPost ? NullValueHandling.Ignore : NullValueHandling.Include
            });
            var bytes = Encoding.UTF8.GetBytes(json);

            if (compression == CompressionOptions.Gzip)
            {
                var compressed = new MemoryStream();
                // leaveOpen keeps compressed usable. ToArray has to come after this using ends,
                // because disposing the GZipStream is what writes the gzip trailer.
                using (var gzip = new GZipStream(compressed, CompressionLevel.Fastest, true))
                    gzip.Write(bytes, 0, bytes.Length);
                var content = new ByteArrayContent(compressed.ToArray());
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
                content.Headers.ContentEncoding.Add("gzip");
                return content;
            }

            return new StringContent(json, Encoding.UTF8, "application/json");
        }

        private HttpClient Client()
        {
            if (httpClient != null)
                return httpClient;

            // A factory-made client is used as it is: no self-signed handling, decompression
            // setting or infinite timeout is added.
            if (httpClientFactory != null)
                return httpClient = httpClientFactory();

            var handler = new HttpClientHandler { AutomaticDecompression = DecompressionMethods.None };
            if (allowSelfSignedCertificates)
                handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                    errors == SslPolicyErrors.None || errors == SslPolicyErrors.RemoteCertificateChainErrors;
            // The infinite client timeout leaves ending a request to the caller's token or to the
            // per-call timeout that Send sets up.
            return httpClient = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        }

        private async Task<HttpResponseMessage> Send(HttpMethod method, string path, HttpContent content, CompressionOptions compression,
            CancellationToken cancellationToken, TimeSpan? timeout)
        {
            if (string.IsNullOrEmpty(basePath))
                throw new APICommunicationException("No base path has been set.");

            // A null path counts as empty and leading slashes are dropped: a base of B with the
            // path "/areas/3" gives "B/areas/3".
            var request = new HttpRequestMessage(method, basePath + "/" + (path ?? "").TrimStart('/')) { Content = content };

            // The access token takes priority. The integration token and its id header are sent
            // only when no access token is held, and with neither the request goes out without
            // Authorization.
            if (!string.IsNullOrEmpty(accessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }
            else if (!string.IsNullOrEmpty(integrationToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", integrationToken);
                request.Headers.Add(IntegrationIdHeader, integrationId);
            }

            // Lets the server gzip its reply, which GetContentStringUncompressed unpacks because
            // automatic decompression is off.
            if (compression == CompressionOptions.Gzip)
                request.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));

            // The timeout clock starts here, before sending, and both sources live until SendAsync
            // returns. Since SendAsync reads the whole content by default, the timeout also covers
            // downloading the body.
            using var timeoutSource = timeout.HasValue ? new CancellationTokenSource(timeout.Value) : null;
            using var linked = timeoutSource != null
                ? CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutSource.Token)
                : null;

            try
            {
                return await Client().SendAsync(request, linked?.Token ?? cancellationToken);
            }
            catch (OperationCanceledException ex) when (timeoutSource != null && timeoutSource.IsCancellationRequested && !cancellationToken.IsCancellationRequested)
            {
                // This counts as a timeout only when this call's own timer fired and the caller's
                // token did not; if the caller cancelled, the OperationCanceledException passes
                // through unchanged. A 30-second timeout that elapses gives a TimeoutException
                // carrying the path and 00:00:30.
                throw new TimeoutException($"The request to {path} timed out after {timeout.Value}.", path, timeout.Value, ex);
            }
            catch (HttpRequestException ex)
            {
                // Transport failures such as refused connections or TLS errors become
                // APICommunicationException with the path. Error statuses are not exceptions here;
                // EnsureSuccess or the caller handles them.
                throw new APICommunicationException(ex.Message, ex, path);
            }
        }
    }
}
