/*
 * Self-typed Prism event carrying a quote id with its rejection reason and description.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class QuoteRejectionReasonSet : PubSubEvent<QuoteRejectionReasonSet>
    {
        internal string RejectionReason { get; set; }
        internal string RejectionDescription { get; set; }
        internal int idQuote { get; set; }
    }
}
