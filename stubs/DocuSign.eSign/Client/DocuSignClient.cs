// Stand-in for DocuSign.eSign.Client.DocuSignClient (DocuSign eSign SDK): real HTTP calls with
// HttpClient + Newtonsoft.Json to the REST base path it is given (e.g. https://host/restapi) and
// to the OAuth host set with SetOAuthBasePath. The interactive sign-in (authorization URI, code
// exchange) is a plain stand-in: sign-in services are not rebuilt, the code handed back on the
// redirect is taken as the access token.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using DocuSign.eSign.Client.Auth;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DocuSign.eSign.Client
{
    public class DocuSignClient
    {
        private static readonly HttpClient Http = new HttpClient();

        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            // Dates stay the strings the service sends; the model holds them as text.
            DateParseHandling = DateParseHandling.None
        };

        public Configuration Configuration { get; set; } = new Configuration();

        private string oAuthBasePath;

        public DocuSignClient() : this("https://www.docusign.net/restapi") { }

        public DocuSignClient(string apiBasePath)
        {
            Configuration.BasePath = apiBasePath;
        }

        /// <summary>
        /// A bare host ("account-d.docusign.com") is reached over https; a value with a scheme is
        /// used as it stands.
        /// </summary>
        public void SetOAuthBasePath(string oauthBaseUri)
        {
            oAuthBasePath = oauthBaseUri.Contains("://") ? oauthBaseUri.TrimEnd('/') : "https://" + oauthBaseUri.TrimEnd('/');
        }

        public OAuth.UserInfo GetUserInfo(string accessToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, oAuthBasePath + "/oauth/userinfo");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            return JsonConvert.DeserializeObject<OAuth.UserInfo>(SendAsync(request).GetAwaiter().GetResult(), JsonSettings);
        }

        public Uri GetAuthorizationUri(string clientId, System.Collections.Generic.List<string> scopes, string redirectUri, string responseType, string state = null)
        {
            var query = $"response_type={Uri.EscapeDataString(responseType)}&scope={Uri.EscapeDataString(string.Join(" ", scopes))}"
                        + $"&client_id={Uri.EscapeDataString(clientId)}&redirect_uri={Uri.EscapeDataString(redirectUri)}";
            if (state != null) query += "&state=" + Uri.EscapeDataString(state);
            return new Uri(oAuthBasePath + "/oauth/auth?" + query);
        }

        /// <summary>
        /// Plain stand-in for the code exchange: the code from the redirect becomes the token.
        /// </summary>
        public OAuth.OAuthToken GenerateAccessToken(string clientId, string clientSecret, string code)
        {
            return new OAuth.OAuthToken { access_token = code, token_type = "Bearer", expires_in = 3600 };
        }

        internal async Task<T> CallApiAsync<T>(HttpMethod method, string path, object body = null)
        {
            var json = await SendAsync(CreateRequest(method, path, body)).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(json, JsonSettings);
        }

        internal async Task<Stream> CallApiForStreamAsync(string path)
        {
            var response = await Http.SendAsync(CreateRequest(HttpMethod.Get, path, null)).ConfigureAwait(false);
            await EnsureSuccess(response).ConfigureAwait(false);
            var stream = new MemoryStream(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
            return stream;
        }

        private HttpRequestMessage CreateRequest(HttpMethod method, string path, object body)
        {
            var request = new HttpRequestMessage(method, Configuration.BasePath.TrimEnd('/') + path);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Configuration.AccessToken);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
            }
            return request;
        }

        private static async Task<string> SendAsync(HttpRequestMessage request)
        {
            var response = await Http.SendAsync(request).ConfigureAwait(false);
            await EnsureSuccess(response).ConfigureAwait(false);
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        private static async Task EnsureSuccess(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new HttpRequestException($"Error calling {response.RequestMessage?.RequestUri}: {(int)response.StatusCode} {content}", null, response.StatusCode);
            }
        }
    }
}
