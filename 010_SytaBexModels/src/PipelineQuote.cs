/*
 * Quote header extended with client contact details, an option count and closure forecast values.
 */
using System;

namespace SytaBex.Models
{
    public class PipelineQuote : QuoteHeader
    {
        public string Client { get; set; }
        public int OptionCount { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public string Salutation { get; set; }
        public string ContactPosition { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }
        public int? ClosurePercentage { get; set; }
        public DateTime? ExpectedClosureDate { get; set; }
        public DateTime? ApprovalResponse { get; set; }
        /// <summary>
        /// Read-only copy of the inherited ApprovalStatus under another name; with no converter
        /// here, it is written as a number unless serializer settings say otherwise.
        /// </summary>
        public ApprovalStatus ApprovalStatusEnum { get { return this.ApprovalStatus; } }
    }
}
