/*
 * Prism event whose payload is the MemoViewModel of the memo that was deleted.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class MemoDeleted : PubSubEvent<QuoteView.Memos.MemoViewModel>
    {
        
    }
}
