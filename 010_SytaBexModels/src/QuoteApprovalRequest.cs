/*
 * Carries who asked for a quote approval, their notes and the reason approval was required.
 */
namespace SytaBex.Models
{
    public class QuoteApprovalRequest
    {
        public string RequestedBy { get; set; }
        public string Notes { get; set; }
        public string RequiredReason { get; set; }
    }
}
