/*
 * Pairs a quote with an approval response; Status reads the quote's and throws if Quote is null.
 */
namespace SytaBex.Models.Payloads
{
    public class ApprovalResponse
    {
        public QuoteHeader Quote { get; set; }
        public QuoteApprovalResponse Response { get; set; }
        public ApprovalStatus Status => Quote.ApprovalStatus;
    }
}
