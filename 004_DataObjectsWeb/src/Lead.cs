/*
 * Property-based record with nullable ids and dates and string contact fields. It does not derive
 * from DataObjectBase, so it has no ToJson or ToXml and needs JsonConvert or XmlSerializer called
 * directly.
 */
using System;

namespace DataObjects.Web
{
    public class Lead
    {
        public int IdLead { get; set; }

        public string ClientName { get; set; }

        public string ContactName { get; set; }

        public string Salutation { get; set; }

        /// <summary>
        /// Each nullable fid id is paired by name with a UserName string below, and nothing in this
        /// class keeps each pair in step.
        /// </summary>
        public int? fidCreatedBy { get; set; }

        public int? fidAssignedBy { get; set; }

        public int? fidAssignedTo { get; set; }

        public DateTime? Created { get; set; }

        public DateTime? Assigned { get; set; }

        public string Requirements { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public string Website { get; set; }
        
        public string LeadSource { get; set; }

        public string PhysicalAddress { get; set; }

        public string UserNameCreatedBy { get; set; }

        public string UserNameAssignedBy { get; set; }

        public string UserNameAssignedTo { get; set; }

    }
}
