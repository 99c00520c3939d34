/*
 * Prism event with no payload, published to ask for a report refresh.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class RefreshReport : PubSubEvent
    {
    }
}
