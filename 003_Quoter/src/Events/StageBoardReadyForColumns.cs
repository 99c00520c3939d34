/*
 * Prism event with no payload, published when the stage board is ready for its columns.
 */
using Prism.Events;

namespace Quoter.Events
{
    internal class StageBoardReadyForColumns: PubSubEvent
    {

    }
}
