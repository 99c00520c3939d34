/*
 * Models a payment option on a quote option: installment amounts with and without tax, factors,
 * the number of periods, overrides and a payment frequency. FrequencyProperty and Frequency expose
 * the same value in two forms, a string and an enum.
 */
using System;

namespace SytaBex.Models
{
    public class QuotePaymentOption
    {
        public int idQuotePaymentOption { get; set; }
        public int fidQuote { get; set; }
        public int fidQuoteOption { get; set; }
        public string Name { get; set; }
        public decimal Installment { get; set; }
        public decimal InstallmentExTax { get; set; }
        public int Periods { get; set; }
        public bool Selected { get; set; }
        public decimal FactorUsed { get; set; }
        public decimal FactorUsedExTax { get; set; }
        public decimal BankFactor { get; set; }
        public string Category { get; set; }
        public string QuoteDescription { get; set; }
        public double? Escalation { get; set; }
        public decimal? FactorOverride { get; set; }
        public int? FactorOverrideBy { get; set; }
        public decimal OriginalInstallment { get; set; }
        public decimal OriginalInstallmentExTax { get; set; }
        public string Factors { get; set; }
        /// <summary>
        /// Gives a string view of Frequency that JSON ignores. The setter parses an enum name and
        /// leaves Frequency unchanged if parsing fails, for example on null or an unknown name.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string FrequencyProperty
        {
            get { return Frequency.ToString(); }
            set
            {
                // This Enum.TryParse overload is case-sensitive, and it also accepts numeric
                // strings, including values not defined in the enum.
                if (Enum.TryParse<PaymentOption.PaymentPeriod>(value, out var frequency))
                {
                    Frequency = frequency;
                }

            }
        }

        /// <summary>
        /// Defaults to Month and is written to JSON as the enum name rather than its number.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PaymentOption.PaymentPeriod Frequency { get; set; } = PaymentOption.PaymentPeriod.Month;
    }
}
