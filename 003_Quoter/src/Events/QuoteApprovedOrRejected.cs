/*
 * Prism event whose payload is its own type: a quote number, id and approval status.
 */
using SytaBex.Models;
using Prism.Events;

namespace Quoter.Events
{
    internal class QuoteApprovedOrRejected : PubSubEvent<QuoteApprovedOrRejected>
    {
        internal string QuoteNumber { get; set; }
        internal int QuoteId { get; set; }
        internal ApprovalStatus ApprovalStatus { get; set; }
    }
}
