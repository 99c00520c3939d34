/*
 * One imported price row keyed by part number and item code; its prices are nullable doubles,
 * whereas PriceListPrice uses decimals, so values change type between the two.
 */
namespace SytaBex.Models
{
    public class PriceListUpdateItem
    {
        public string PartNumber { get; set; }
        public string ItemCode { get; set; }
        public double? BasePrice { get; set; }
        public double? Monthly { get; set; }
        public double? OnceOff { get; set; }
        public double? SourceCost { get; set; }
        public double? RetailPrice { get; set; }
        public double? MonthlyCost { get; set; }
        public double? OnceOffCost { get; set; }
        public double? MonthlyRetail { get; set; }
        public double? OnceOffRetail { get; set; }
    }
}
