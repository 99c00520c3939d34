/*
 * Records one document-signing event with user, document and remote document id, a typed event
 * kind, messages, raw data and a UTC timestamp.
 */
using System;

namespace SytaBex.Models.DocumentSigning
{
    public class DocumentSigningEvent
    {
        public string UserName { get; set; }
        public string DocumentName { get; set; }
        public string RemoteDocumentId { get; set; }
        public DocumentSigningEventType EventType { get; set; }
        public string Message { get; set; }
        public string DetailedMessage { get; set; }
        public string Data { get; set; }
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
    }
}
