/*
 * Describes one change to a quote: the event type, the quote's id and number, the acting user, an
 * optional stage and assignee, and a UTC timestamp.
 */
using System;

namespace SytaBex.Models
{
    public class QuoteChangeNotification
    {
        public QuoteChangeEventType EventType { get; set; }
        public int idQuote { get; set; }
        public string QuoteNumber { get; set; }
        public int ActingUserId { get; set; }
        public int? StageId { get; set; }
        public int? AssignedToUserId { get; set; }
        public DateTime TimestampUtc { get; set; }
    }
}
