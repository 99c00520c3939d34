/*
 * Reports the outcome of a signature request: document id and name, status text, a success flag, a
 * typed status, the request type and a UTC timestamp.
 */
using System;

namespace SytaBex.Models.DocumentSigning
{
    public class DocumentSignatureRequestResponse
    {
        public string IntegrationId { get; set; }
        public string DocumentId { get; set; }
        public string DocumentName { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
        public bool Success { get; set; }
        public DocumentSignatureRequestResponseStatus ResponseStatus { get; set; }
        public SignatureRequestType RequestType { get; set; }
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
    }
}
