/*
 * Represents one product line on a quote option. It holds names, codes, quantities, unit and total
 * pricing, monthly and once-off amounts, optional costs, a level, parent and product ids, a
 * category and custom fields.
 */
using SytaBex.Models.Exceptions;
using System.Collections.Generic;

namespace SytaBex.Models
{
    public class QuoteProduct
    {
        public int idQuoteProduct { get; set; }
        public string ProductName { get; set; }
        public string Description { get; set; }
        public string PartNumber { get; set; }
        public string ItemCode { get; set; }
        /// <summary>
        /// Quantity and TotalQuantity are doubles, so they can hold fractional amounts.
        /// </summary>
        public double Quantity { get; set; }
        public double UnitPrice { get; set; }
        public double Value { get; set; }
        public double Monthly { get; set; }
        public double OnceOff { get; set; }
        public double? SourceCost { get; set; }
        public double? MonthlyCost { get; set; }
        public double? OnceOffCost { get; set; }
        public double TotalQuantity { get; set; }
        /// <summary>
        /// short holds values from -32768 to 32767.
        /// </summary>
        public short Level { get; set; }
        public string Category { get; set; }
        public int ParentID { get; set; }
        public int ProductID { get; set; }
        public List<QuoteCustomField> CustomFields { get; set; }
    }
}
