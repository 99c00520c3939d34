// Stand-in for DocuSign.eSign.Api.UsersApi (DocuSign eSign SDK): lists an account's users over
// HTTP through DocuSignClient.
using System.Net.Http;
using System.Threading.Tasks;
using DocuSign.eSign.Client;
using DocuSign.eSign.Model;

namespace DocuSign.eSign.Api
{
    public class UsersApi
    {
        private readonly DocuSignClient client;

        public UsersApi(DocuSignClient client)
        {
            this.client = client;
        }

        public Task<UserInformationList> ListAsync(string accountId) =>
            client.CallApiAsync<UserInformationList>(HttpMethod.Get, $"/v2.1/accounts/{accountId}/users");
    }
}
