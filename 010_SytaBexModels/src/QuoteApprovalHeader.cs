/*
 * Quote header with its approval details attached as one object.
 */
namespace SytaBex.Models
{
    public class QuoteApprovalHeader : QuoteHeader
    {
        public QuoteApprovalInfo ApprovalInfo { get; set; }
    }
}
