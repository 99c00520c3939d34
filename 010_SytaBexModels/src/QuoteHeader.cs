/*
 * Holds the summary fields of a quote: prices, costs, status, version, approval state, stage and
 * ownership. StageName and ApprovalStatus are computed rather than stored. StageName reads through
 * the nested stage. ApprovalStatus folds the separate approval fields into one enum value, which
 * is written to JSON as its name.
 */
using SytaBex.Models.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace SytaBex.Models
{
    public class QuoteHeader
    {
        public int idQuote { get; set; }
        public int fidUser { get; set; }        
        public string QuoteNumber { get; set; }
        public string ClientName { get; set; }
        public DateTime? Created { get; set; }
        public DateTime? DateFirstVersionCreated { get; set; }
        public DateTime? Modified { get; set; }
        public double GrossProfit { get; set; }
        public double SalesPrice { get; set; }
        public double BasePrice { get; set; } 
        public double Settlements { get; set; }
        public double MonthlyPrice { get; set; }
        public double OnceOffPrice { get; set; }
        public double? SourceCost { get; set; }
        public double? MonthlyCost { get; set; }
        public double? OnceOffCost { get; set; }
        public string Status { get; set; }
        
        public string UserEmail { get; set; }
        public string UserName { get; set; }
        public int Version { get; set; }
        /// <summary>
        /// sbyte limits the value to the range -128 to 127.
        /// </summary>
        public sbyte LatestVersionNumber { get; set; }

        public bool? Rejected { get; set; }
        public bool Approved { get; set; }
        public bool Archived { get; set; }
        public string Reference { get; set; }
        public DateTime? ApprovalRequested { get; set; }
        public int? ClosurePercentage { get; set; }
        public DateTime? ExpectedClosureDate { get; set; }  
        public DateTime? ApprovalResponse { get; set; }
        public QuoteStage Stage { get; set; }
        public int? fidLead { get; set; }

        /// <summary>
        /// The null-conditional chain returns null when Stage or its inner Stage is null, instead
        /// of throwing.
        /// </summary>
        public string StageName => Stage?.Stage?.Name;

        public string ApprovalRequiredReason { get; set; }

        /// <summary>
        /// The checks run in priority order and the first match wins: rejection, then approval,
        /// then a pending request, then a required reason. For example, Rejected true with Approved
        /// true gives Rejected. Rejected null, Approved false and ApprovalRequested set gives
        /// Pending, even if ApprovalRequiredReason is also set. With none of these set, the result
        /// is NotRequired.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ApprovalStatus ApprovalStatus
        {
            get
            {
                // Comparing against true makes null behave like false.
                if (Rejected == true)
                {
                    return ApprovalStatus.Rejected;
                }
                else if (Approved)
                {
                    return ApprovalStatus.Approved;
                }
                else if (ApprovalRequested.HasValue)
                {
                    return ApprovalStatus.Pending;
                }
                else if (!string.IsNullOrEmpty(ApprovalRequiredReason))
                {
                    // An empty reason counts as absent, the same as null.
                    return ApprovalStatus.Required;
                }
                else
                {
                    return ApprovalStatus.NotRequired;
                }
            }
        }
    }
}
