/*
 * Requests a change of quote status, with an optional accepted option index, a status message and
 * a rejection description.
 */
namespace SytaBex.Models
{
    public class StatusChange
    {
        public QuoteStatusEnum Status { get; set; }
        public int? AcceptedOptionIndex { get; set; }
        public string StatusMessage { get; set; }

        public string RejectionDescription { get; set; }
    }
}
