/*
 * Holds a named custom field as either text or a number, with optional numeric bounds, who
 * overrode the range, and a Protected flag.
 */
using Newtonsoft.Json;

namespace SytaBex.Models
{
    public class QuoteCustomField
    {
        public string Name { get; set; }
        public string TextValue { get; set; }
        public double? NumericValue { get; set; }
        public double? MinValue { get; set; }
        public double? MaxValue { get; set; }
        public int? RangeOverrideUserId { get; set; }
        public string RangeOverrideBy { get; set; }
        public bool Protected { get; set; }
    }
}
