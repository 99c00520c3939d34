/*
 * Carries the notes and the approver's email returned for a quote approval.
 */
namespace SytaBex.Models
{
    public class QuoteApprovalResponse
    {
        public string Notes { get; set; }
        public string ApprovedByEmail { get; set; }
    }
}
