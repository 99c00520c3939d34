/*
 * Extends the client signing request with a generated quote document.
 */
using SytaBex.Models.Integration.Payloads;

namespace SytaBex.Models.DocumentSigning
{
    public class DocumentSignatureRequest : ClientDocumentSignatureRequest
    {
        public QuoteDocumentGenerated QuoteDocument { get; set; }
    }
}
