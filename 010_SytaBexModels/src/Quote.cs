/*
 * Extends the quote header with full detail. It adds acceptance and status text, coordinates,
 * primary and alternate contact fields, the linked client and user, and nested lists of options,
 * custom fields, tags and attached users.
 */
using System;
using System.Collections.Generic;

namespace SytaBex.Models
{
    public class Quote : QuoteHeader
    {
        public string StatusMessage { get; set; }
        /// <summary>
        /// Null means no acceptance date is recorded.
        /// </summary>
        public DateTime? DateAccepted { get; set; } 
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int LatestVersionID { get; set; }
        public string MobileNumber { get; set; }
        public string AltContactName { get; set; }
        public string AltContactEmail { get; set; }
        public string AltContactPhone { get; set; }
        public string AltContactMobileNumber { get; set; }
        public string AltContactPosition { get; set; }
        public string AltContactSalutation { get; set; }
        public int? fidClientContact { get; set; }
        public int? fidAltClientContact { get; set; }        
        public Client Client { get; set; }
        /// <summary>
        /// The list properties have no initializer, so they stay null until assigned, and readers
        /// should check for null before iterating.
        /// </summary>
        public List<QuoteOption> Options { get; set; }
        public List<QuoteCustomField> CustomFields { get; set; }
        public List<Tag> Tags { get; set; }
        public List<UserBasic> AttachedUsers { get; set; }
        public UserBasic User { get; set; }
    }
}
