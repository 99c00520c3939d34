/*
 * Quote summary with nullable money, date and approval fields. The approval state is stored as the
 * ApprovalStatus string, and ApprovalStatusEnum converts it to and from the ApprovalStatus enum on
 * each access without holding any state of its own.
 */
using System;
using DataObjects.Web.Quote;

namespace DataObjects.Web
{
    public class PipelineQuoteInfo : DataObjectBase
    {
        public int idQuote { get; set; }

        public DateTime? Created { get; set; }

        public DateTime? Modified { get; set; }

        public string QuoteNumber { get; set; }

        public string Client { get; set; }

        public double? SalesValue { get; set; }

        public double? GPValue { get; set; }

        public double? Monthly { get; set; }

        public string Status { get; set; }

        public int OptionCount { get; set; }

        public string ContactName { get; set; }

        public string ContactNumber { get; set; }

        public string Salutation { get; set; }

        public string ContactPosition { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        public int? ClosurePercentage { get; set; }

        public string Reference { get; set; }

        public DateTime? ExpectedClosureDate { get; set; }

        public DateTime? ApprovalRequested { get; set; }

        public DateTime? ApprovalResponse { get; set; }

        public bool? Approved { get; set; }

        public string ApprovalStatus { get; set; }

        /// <summary>
        /// Convenience wrapper around ApprovalStatus to return the ApprovalStatus Enum value to any consuming code
        /// </summary>
        public ApprovalStatus ApprovalStatusEnum
        {
            get
            {
                // The Web. prefix is needed because inside this class a bare ApprovalStatus in an
                // expression binds to the string property, not to the enum.
                ApprovalStatus estatus = Web.ApprovalStatus.NotRequired;
                // The parse is case-sensitive, and a failed parse leaves value 0, which is
                // NotRequired. So "Pending" gives Pending, while "pending", "" or null give
                // NotRequired.
                Enum.TryParse<ApprovalStatus>(ApprovalStatus, out estatus);
                return estatus;
            }
            set
            {
                ApprovalStatus = value.ToString();
            }
        }
    }
}
