/*
 * Payloadless Prism event; subscribers learn only that it was published.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class TagCacheReset : PubSubEvent
    {
    }
}
