/*
 * Prism event whose payload is the array of Stage objects that were added.
 */
using SytaBex.Models;
using Prism.Events;


namespace Quoter.Events
{
    public class DealStageAdded: PubSubEvent<Stage[]>
    {
    }
}
