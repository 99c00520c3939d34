/*
 * Prism event whose payload is the nested Details: two read-only lists, updated quote headers with
 * tags and change notifications.
 */
using System.Collections.Generic;
using SytaBex.Models;
using Prism.Events;

namespace Quoter.Events
{
    public class QuotesChangedRemotely : PubSubEvent<QuotesChangedRemotely.Details>
    {
        public class Details
        {
            public IReadOnlyList<QuoteHeaderWithTags> UpdatedQuotes { get; set; }
            public IReadOnlyList<QuoteChangeNotification> Notifications { get; set; }
        }
    }
}
