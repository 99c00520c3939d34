/*
 * Prism event announcing refreshed latest news, with an int as its payload.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class LatestNewsRefreshed : PubSubEvent<int>
    {
    }
}
