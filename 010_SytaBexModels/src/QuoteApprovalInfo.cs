/*
 * Approval state for one quote version: request and response times, notes, who approved or
 * rejected it, version details and why approval is needed. Status derives one ApprovalStatus from
 * these values and is written by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace SytaBex.Models
{
    public class QuoteApprovalInfo
    {
        public int idQuote { get; set; }
        public int idUser { get; set; }
        public bool Approved { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime? ApprovalRequested { get; set; }
        public string ApprovalRequestNotes { get; set; }
        public DateTime? ApprovalResponse { get; set; }
        public DateTime? PDFGenerated { get; set; }
        public bool? Rejected { get; set; }
        public string RejectedBy { get; set; }
        public string ManagerNotes { get; set; }
        public bool? RevisionLocked { get; set; }
        public int Version { get; set; }
        public int? LatestVersionID { get; set; }
        public bool? IsLatestVersion { get; set; }
        public int? LatestVersionNumber { get; set; }
        public string ApprovalRequiredReason { get; set; }

        /// <summary>
        /// Checks in a fixed order: Rejected beats Approved, which beats a request time, which
        /// beats a required reason. For example, Approved and Rejected both true give Rejected, and
        /// a request with no answer gives Pending. A null Rejected counts as not rejected, and an
        /// empty reason with nothing else set gives NotRequired.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ApprovalStatus Status
        {
            get 
            {
                if (this.Rejected == true) { return ApprovalStatus.Rejected; }
                if (this.Approved == true) { return ApprovalStatus.Approved; }
                if(this.ApprovalRequested.HasValue) {return ApprovalStatus.Pending;}
                if(!string.IsNullOrEmpty(this.ApprovalRequiredReason)) {return ApprovalStatus.Required;}

                return ApprovalStatus.NotRequired;
            }
        }
    }
}
