/*
 * Calls the document endpoints of the web service. It lists quote templates, asks whether
 * documents must be uploaded, streams a generated quote document and reports that a document was
 * generated. No resource name goes to the base class, so every path is written here, and the
 * template name passes through UrlEncode wherever it is part of the path.
 */
using SytaBex.ClientAPI.Extensions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Repositories
{
    public class DocumentsRepository : RepositoryBase
    {
        public DocumentsRepository(IWebService webService): base (webService)
        {
        }

        public virtual async Task<string[]> GetQuoteTemplates()
        {
            return await WebService.Get<string[]>("documents/templates").ConfigureAwait(false);
        }

        public virtual async Task<bool> DocumentsRequireUpload()
        {
            return await WebService.Get<bool>("documents/requiresupload").ConfigureAwait(false);
        }

        public virtual async Task<Stream> DownloadQuoteDocument(int quoteId, string templateName, int signingParticipantCount, CancellationToken cancellationToken)
        {
            var url = $"documents/{templateName.UrlEncode()}/{quoteId}?signingParticipantCount={signingParticipantCount}";

            // Takes the raw response instead of a deserialized value so the body can be handed
            // back as a stream. EnsureSuccessStatusCode throws for any non-success status before
            // the content is read. The caller owns the returned stream.
            HttpResponseMessage result = await WebService.GetResponse(url, cancellationToken).ConfigureAwait(false);

            result.EnsureSuccessStatusCode();

            return await result.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public virtual async Task<int> NotifyOfDocumentGeneration(int quoteId, string templateName)
        {
            return await WebService.Post<int, object>($"documents/notify/{quoteId}/{templateName.UrlEncode()}/generated", null).ConfigureAwait(false);
        }
    }
}
