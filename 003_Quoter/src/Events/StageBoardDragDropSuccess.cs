/*
 * Prism event with no payload, published after a drag and drop on the stage board succeeds.
 */
using Prism.Events;
namespace Quoter.Events
{
    public class StageBoardDragDropSuccess: PubSubEvent
    {
    }
}
