/*
 * Prism event with no payload, published to announce that a package was saved.
 */
using Prism.Events;

namespace Quoter.Events
{
    internal class PackageSaved : PubSubEvent
    {
    }
}
