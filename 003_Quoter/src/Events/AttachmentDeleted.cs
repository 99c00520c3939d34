using SytaBex.Models;
using Prism.Events;
using Quoter.QuoteView.Memos;

namespace Quoter.Events
{
    /// <summary>
    /// When a Memo Attachment is deleted, the event should contain the MemoAttachment modle as a data context.
    /// </summary>
    public class AttachmentDeleted : PubSubEvent<MemoAttachmentViewModel> { }
}
