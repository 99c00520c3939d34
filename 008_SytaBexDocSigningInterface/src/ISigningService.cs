/*
 * Defines what a signing service offers: branding and identity, sending a document for signature,
 * and querying its events, send count, document and status. Every query is keyed by a quote number
 * and quote id, and some also take an optional remote document id. The service also reports
 * whether it supports draft mode and whether a document may be sent at all.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace SytaBex.DocSigningInterface
{
    public interface ISigningService
    {
        Uri LogoUri { get; }

        Uri SquareLogoUri { get; }

        string ServiceName { get; }

        string ServiceDescription { get; }

        string IntegrationId { get; }

        /// <summary>
        /// The asDraft flag requests a draft rather than a live send, which SupportsDraftMode tells
        /// callers is available.
        /// </summary>
        Task<IDocumentSignatureRequestResponse> SendForSignature
                   (  string quoteNumber,
                      int quoteId,
                      string documentName,
                      string message,
                      IEnumerable<ISignatureParticipant> participants,
                      bool asDraft
                   );

        /// <summary>
        /// When remoteDocumentId is left null, only the quote number and id identify the document.
        /// </summary>
        Task<IEnumerable<IDocumentSigningEvent>> GetEvents(string quoteNumber, int quoteId, string remoteDocumentId = null);

        Task<int> GetDocumentSendCount(string quoteNumber, int quoteId);

        Task<IDocumentSignatureRequestResponse> GetDocument(string quoteNumber, int quoteId, string remoteDocumentId = null);

        Task<DocumentSignatureRequestResponseStatus> GetStatus(string quoteNumber, int quoteId, string remoteDocumentId = null);


        // Validity checking functions
        bool SupportsDraftMode { get; }

        /// <summary>
        /// Lets a caller check the quote's status and stage before calling SendForSignature.
        /// </summary>
        Task<bool> CanSendForSignature
                   (  string quoteNumber,
                      int quoteId,
                      string documentName,
                      string status,
                      string stage
                   );
    }

}
