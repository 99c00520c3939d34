// Stand-in for DocuSign.eSign.Client.Auth.OAuth (DocuSign eSign SDK): the token and userinfo
// shapes of the OAuth service, with the members 009_DocuSign reads.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DocuSign.eSign.Client.Auth
{
    public class OAuth
    {
        public class OAuthToken
        {
            public string access_token { get; set; }
            public string token_type { get; set; }
            public string refresh_token { get; set; }
            public int? expires_in { get; set; }
        }

        public class UserInfo
        {
            [JsonProperty("sub")]
            public string Sub { get; set; }
            [JsonProperty("accounts")]
            public List<Account> Accounts { get; set; }
        }

        public class Account
        {
            [JsonProperty("account_id")]
            public string AccountId { get; set; }
            [JsonProperty("is_default")]
            public string IsDefault { get; set; }
            [JsonProperty("base_uri")]
            public string BaseUri { get; set; }
        }
    }
}
