// Stand-in for DocuSign.eSign.Api.EnvelopesApi (DocuSign eSign SDK): the envelope calls of the
// eSignature REST API v2.1, made over HTTP through DocuSignClient.
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using DocuSign.eSign.Client;
using DocuSign.eSign.Model;

namespace DocuSign.eSign.Api
{
    public class EnvelopesApi
    {
        private readonly DocuSignClient client;

        public EnvelopesApi(DocuSignClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// No argument is checked here, so a null id leaves an empty path segment, unlike the
        /// DocuSign SDK, which throws ApiException for a missing required parameter.
        /// </summary>
        public Task<EnvelopeSummary> CreateEnvelopeAsync(string accountId, EnvelopeDefinition envelopeDefinition) =>
            client.CallApiAsync<EnvelopeSummary>(HttpMethod.Post, $"/v2.1/accounts/{accountId}/envelopes", envelopeDefinition);

        public Task<Envelope> GetEnvelopeAsync(string accountId, string envelopeId) =>
            client.CallApiAsync<Envelope>(HttpMethod.Get, $"/v2.1/accounts/{accountId}/envelopes/{envelopeId}");

        public Task<Stream> GetDocumentAsync(string accountId, string envelopeId, string documentId) =>
            client.CallApiForStreamAsync($"/v2.1/accounts/{accountId}/envelopes/{envelopeId}/documents/{documentId}");

        public Task<EnvelopeAuditEventResponse> ListAuditEventsAsync(string accountId, string envelopeId) =>
            client.CallApiAsync<EnvelopeAuditEventResponse>(HttpMethod.Get, $"/v2.1/accounts/{accountId}/envelopes/{envelopeId}/audit_events");
    }
}
