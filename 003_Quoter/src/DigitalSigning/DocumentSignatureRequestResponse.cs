/*
 * Holds the outcome of one document signature request: identifiers, status text, a success flag
 * and a status value, plus a creation time stamped in UTC.
 */
using SytaBex.DocSigningInterface;
using System;

namespace Quoter.DigitalSigning
{
    public class DocumentSignatureRequestResponse : IDocumentSignatureRequestResponse
    {
        public string IntegrationId { get; set; }
        public string DocumentId { get; set; }  
        public string DocumentName { get; set; }    
        public string Status { get; set; }
        public string Message { get; set; }
        public bool Success { get; set; }
        public DocumentSignatureRequestResponseStatus ResponseStatus { get; set; }
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
    }
}
