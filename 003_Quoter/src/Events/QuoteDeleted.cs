/*
 * Prism event whose int payload identifies the quote that was deleted.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class QuoteDeleted : PubSubEvent<int>
    {

    }
}
