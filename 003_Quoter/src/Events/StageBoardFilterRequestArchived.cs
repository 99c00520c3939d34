/*
 * Prism event with no payload, published to request the archived filter on the stage board.
 */
using Prism.Events;
namespace Quoter.Events
{
    public class StageBoardFilterRequestArchived : PubSubEvent
    {
    }
}
