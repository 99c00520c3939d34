/*
 * Prism event whose payload is the MemoViewModel of a new memo.
 */
using Prism.Events;
using Quoter.QuoteView.Memos;

namespace Quoter.Events
{
    public class NewMemoEvent : PubSubEvent<MemoViewModel>
    {

    }
}
