using SytaBex.Models;
using Prism.Events;

namespace Quoter.Events
{
    /// <summary>
    /// This event is fired when the client merge complete.
    /// </summary>
    public class ClientMergeComplete : PubSubEvent<MergeClientResultSet> { }
}
