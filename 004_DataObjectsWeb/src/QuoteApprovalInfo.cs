/*
 * Holds the ApprovalStatus enum and a record whose get-only Status works out a single state from
 * its boolean, date and reason fields.
 */
using System;

namespace DataObjects.Web
{
    public enum ApprovalStatus
    {
        /// <summary>
        /// Only NotRequired carries a Description attribute. Members are numbered 0 to 4 in order,
        /// so NotRequired is the default value.
        /// </summary>
        [System.ComponentModel.Description("-")]
        NotRequired,
        Required,
        Pending,
        Approved,
        Rejected
    }

    public class QuoteApprovalInfo : DataObjectBase
    {
        public bool Approved { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime? ApprovalRequested { get; set; }
        public string ApprovalRequestNotes { get; set; }
        public DateTime? ApprovalResponse { get; set; }
        public DateTime? PDFGenerated { get; set; }
        public bool Rejected { get; set; }
        public string RejectedBy { get; set; }
        public string ManagerNotes { get; set; }
        public bool RevisionLocked { get; set; }
        public int LatestVersionId { get; set; }
        public bool IsLatestVersion { get; set; }
        public int LatestVersionNumber { get; set; }
        public string ApprovalRequiredReason { get; set; }
        /// <summary>
        /// Convenience wrapper around the approval status properties to replace two boolean flags that are not nullable
        /// </summary>
        public ApprovalStatus Status
        {
            // The checks run in priority order: Rejected beats Approved, Approved beats a request
            // date, and a request date beats a reason. For example, Approved true with
            // ApprovalRequested set gives Approved, while Approved false with a request date gives
            // Pending.
            get
            {
                if (Rejected)
                    return ApprovalStatus.Rejected;
                if (Approved)
                    return ApprovalStatus.Approved;
                if (ApprovalRequested.HasValue)
                    return ApprovalStatus.Pending;
                
                //Added to enable team and user levels where certain values require approval
                if(!string.IsNullOrEmpty(this.ApprovalRequiredReason)){
                    return ApprovalStatus.Required;
                }

                return ApprovalStatus.NotRequired;
            }
        }
    }
}
