/*
 * Property-based price record that links a fidProduct to a fidCompany, with non-nullable cost and
 * sales prices.
 */
namespace DataObjects.Web
{
    public class PriceListPrice : DataObjectBase
    {
        public int idPriceListPrice { get; set; }
        public int fidProduct { get; set; }
        public double CostPrice { get; set; }
        public double SalesPrice { get; set; }
        public bool Disabled { get; set; }
        public string Hash { get; set; }
        public int fidCompany { get; set; }
        // Optional extra data
        public double? SourceCost { get; set; }
        /// <summary>
        /// These optional amounts are nullable, so an amount that was never supplied stays null and
        /// is not confused with a real 0.0.
        /// </summary>
        public double? RetailPrice { get; set; }
        public double? MonthlyCost { get; set; }
        public double? OnceOffCost { get; set; }
        public double? MonthlyRetail { get; set; }
        public double? OnceOffRetail { get; set; }
    }
}
