/*
 * Holds the reply to a signature request: ids, the document name, free-text status and message, a
 * success flag, a timestamp and a typed status.
 */
using System;

namespace SytaBex.DocSigningInterface
{
    public interface IDocumentSignatureRequestResponse
    {
        string IntegrationId { get; set; }
        string DocumentId { get; set; }
        string DocumentName { get; set; }
        /// <summary>
        /// This free-text Status is separate from the typed ResponseStatus, and the interface does
        /// not make them agree.
        /// </summary>
        string Status { get; set; }
        string Message { get; set; }
        bool Success { get; set; }
        DateTime Timestamp { get; set; }
        DocumentSignatureRequestResponseStatus ResponseStatus { get; set; }

    }
}
