/*
 * Bundles a quote, its approval request and the approvers, whose list starts empty rather than
 * null.
 */
using System.Collections.Generic;

namespace SytaBex.Models.Payloads
{
    public class ApprovalRequest
    {
        public QuoteHeader Quote { get; set; }
        public QuoteApprovalRequest Request { get; set; }
        public List<UserBasic> Approvers { get; set; } = new List<UserBasic>();
    }
}
