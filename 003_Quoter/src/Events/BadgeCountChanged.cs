/*
 * Prism pub/sub event whose payload is a single integer count.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class BadgeCountChanged : PubSubEvent<int>
    {
    }
}
