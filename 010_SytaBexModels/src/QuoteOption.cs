/*
 * Represents one option within a quote. It holds price totals, optional costs, acceptance state,
 * the accepted payment option name, and nested products, custom fields and payment options.
 */
using SytaBex.Models.Exceptions;
using System.Collections.Generic;

namespace SytaBex.Models
{
    public class QuoteOption
    {
        public int idOption { get; set; }
        public string OptionName { get; set; }
        public double BasePrice { get; set; }
        public double SalesPrice { get; set; }
        public double GrossProfit { get; set; }
        public double Settlements { get; set; }
        public double Monthly { get; set; }
        public double OnceOff { get; set; }
        /// <summary>
        /// The cost fields are nullable while the price fields are not, so a missing cost can be
        /// told apart from a zero cost.
        /// </summary>
        public double? SourceCost { get; set; }
        public double? MonthlyCost { get; set; }
        public double? OnceOffCost { get; set; }
        public bool OptionAccepted { get; set; }
        public string PaymentOptionAccepted { get; set; }
        public List<QuoteProduct> Products { get; set; }
        public List<QuoteCustomField> CustomFields { get; set; }
        public List<QuotePaymentOption> PaymentOptions { get; set; }
    }
}
