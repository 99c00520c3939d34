/*
 * Prism event whose payload is the MemoViewModel of the memo whose reminder is done.
 */
using Prism.Events;
using Quoter.QuoteView.Memos;

namespace Quoter.Events
{
    public class MemoReminderDone : PubSubEvent<MemoViewModel>
    {
    }
}
