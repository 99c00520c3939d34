/*
 * Describes one event in a document's signing history: who it concerns, when it happened, what
 * kind it was, its messages and data, and where the signed document can be fetched. The download
 * can be reached through a method or through a replaceable delegate.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace SytaBex.DocSigningInterface
{
    public enum DocumentSigningEventType
    {
        Info, Created, Sent, Signed, Updated, Completed, Error, Abandoned, Pending, Viewed, Declined, Expired, DocumentAvailable, Unknown, Approved
    }



    public interface IDocumentSigningEvent
    {
        /// <summary>
        /// Nullable, so an event may carry no time at all.
        /// </summary>
        DateTime? Timestamp { get; set; }
        string UserName { get; set; }
        string DocumentName { get; set; }
        string RemoteDocumentId { get; set; }
        DocumentSigningEventType EventType { get; set; }
        string Message { get; set; }
        string DetailedMessage { get; set; }
        string Data { get; set; }
        string DownloadUrl { get; set; }
        Task<Stream> DownloadDocumentAsync();
        /// <summary>
        /// The delegate takes an event as its argument and returns the same stream task as
        /// DownloadDocumentAsync, so one function can be assigned to many events.
        /// </summary>
        Func<IDocumentSigningEvent, Task<Stream>> DownloadDocumentAsyncAction { get; set; }
    }
}
