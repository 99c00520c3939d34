/*
 * BasicInfo holds per-quote summary figures and approval fields, and VersionInfo is a smaller
 * record that does not derive from DataObjectBase. As in PipelineQuoteInfo, ApprovalStatusEnum is
 * a computed view over the ApprovalStatus string and stores nothing itself.
 */
using System;

namespace DataObjects.Web.Quote {
    public class BasicInfo : DataObjectBase
    {
        public string QuoteNumber { get; set; }
        public int QuoteID { get; set; }
        public int Version { get; set; }
        public string UserName { get; set; }
        public int UserID { get; set; }
        public double AverageSalesPrice { get; set; }
        public double AverageBasePrice { get; set; }
        public double AverageGP { get; set; }
        public double AverageMonthly { get; set; }
        public double AverageOnceOff { get; set; }
        public double AverageQuantity { get; set; }
        public DateTime Created { get; set; }
        /// <summary>
        /// Unlike Created and Modified, this date is nullable, so a missing value stays null rather
        /// than DateTime.MinValue.
        /// </summary>
        public DateTime? DateFirstVersionCreated { get; set; }
        public DateTime Modified { get; set; }
        public string Status { get; set; }
        public string ClientName { get; set; }
        public int QuoteXmlLength { get; set; }
        public bool Deleted { get; set; }
        public string StatusMessage { get; set; }
        public string RejectionDescription { get; set; }
        public int ClosurePercentage { get; set; }
        public DateTime? ExpectedClosureDate { get; set; }
        public string Reference { get; set; }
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
                // This is written as Web.ApprovalStatus because the bare name binds to the string
                // property here. Web resolves to DataObjects.Web from this nested namespace.
                ApprovalStatus estatus = Web.ApprovalStatus.NotRequired;
                // "Rejected" gives Rejected (4). Numeric text also parses, so "3" gives Approved.
                // A failed parse gives NotRequired.
                Enum.TryParse<ApprovalStatus>(ApprovalStatus, out estatus);
                return estatus;
            }
            set
            {
                // The setter stores the member name, so Pending becomes "Pending" and the getter
                // parses it back exactly.
                ApprovalStatus = value.ToString();
            }
        }

    }

    public class VersionInfo
    {
        public int idQuote { get; set; }
        public int Version { get; set; }
        public DateTime Modified { get; set; }
        public DateTime Created { get; set; }
        public DateTime? DateFirstVersionCreated { get; set; }
        public bool RevisionLocked { get; set; }
        public DateTime? PDFGenerated { get; set; }
        public bool? Approved { get; set; }
    }
}
