/*
 * Payment option settings: name, period count, description, escalation rate, factor, team and
 * category strings, and billing frequency.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SytaBex.Models
{
    public class PaymentOption
    {
        public int idPaymentOption { get; set; }
        public string Name { get; set; }
        public int? Periods { get; set; }
        public string QuoteDescription { get; set; }
        public double? Escalation { get; set; }
        public string Factors { get; set; }
        public string Teams { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// Getter-only with no setter, so it stays 1 and incoming JSON cannot change it.
        /// </summary>
        public sbyte? UseFactorTable { get; } = 1;        

        [JsonConverter(typeof(StringEnumConverter))]
        public PaymentPeriod Frequency { get; set; } = PaymentPeriod.Month;
        
        public enum PaymentPeriod
        {
            Week,
            Month,
            Quarter,
            Semiyear,
            Year,
            Cash
        }
    }
}
