/*
 * Holds one sales lead: its source, contact and site details, requirement notes, qualification
 * fields, timestamps, rejection text and tags. Assigned and Deleted are nullable times, Converted
 * is a flag, and QuoteNumber is plain text. The people involved appear twice, as UserBasic objects
 * and as plain name strings.
 */
using System;
using System.Collections.Generic;

namespace SytaBex.Models
{
    public class Lead
    {
        public int idLead { get; set; }
        public string LeadSource { get; set; }
        public string ClientName { get;set; }
        public string ContactName { get; set; }
        public string Salutation { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Requirements { get; set; }
        public string PhysicalAddress { get; set; }
        /// <summary>
        /// Not nullable, so a lead built without a value holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime Created { get; set; }
        public DateTime? Assigned { get; set; }
        public bool Converted { get; set; }
        /// <summary>
        /// A time, not a flag; null means no deletion time is recorded.
        /// </summary>
        public DateTime? Deleted { get; set; }
        public string QuoteNumber { get; set; }
        public string Website { get; set; }
        public string RejectionReason { get; set; }
        public string RejectionComments { get; set; }
        public string Reference { get; set; }
        public string Country { get; set; }
        public string Sector { get; set; }
        public string Region { get; set; }
        public string Area { get; set; }
        public string DecisionMakerName { get; set; }
        public string DecisionMakerPhone { get; set; }
        public string DecisionMakerEmail { get; set; }
        public string CurrentSupplier { get; set; }
        public string CurrentEquipment { get; set; }
        public decimal? CurrentSpend { get; set; }


        //friendly strings
        public UserBasic AssignedToUser { get; set; }
        public UserBasic CreatedByUser { get; set; }
        public UserBasic AssignedByUser { get; set; } 
        public UserBasic DeletedByUser { get; set; }
        public List<Tag> Tags { get; set; }
        public string CreatedBy { get; set; }
        public string AssignedBy { get; set; }
        public string AssignedTo { get; set; }
        public string DeletedBy { get; set; }
    }

    /// <summary>
    /// Carries only the two rejection fields that Lead also has under the same names.
    /// </summary>
    public class LeadRejection
    {
        public string RejectionReason { get; set; }
        public string RejectionComments { get; set; }
    }

}
