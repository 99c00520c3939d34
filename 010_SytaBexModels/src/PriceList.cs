/*
 * PriceList names a dated price list with a Current flag; PriceListPrice holds one product's
 * prices within one list, linked by fidPriceList and fidProduct.
 */
using System;

namespace SytaBex.Models
{
    public class PriceList
    {
        public int idPriceList { get; set; }        
        public string Name { get; set; }        
        /// <summary>
        /// Both bounds are non-nullable, so an unset one holds DateTime.MinValue.
        /// </summary>
        public DateTime ValidFrom { get; set; }        
        public DateTime ValidTo { get; set; }       
        public bool Current { get; set; }
    }

    public class PriceListPrice
    {        
        public int idPriceListPrice { get; set; }        
        public int fidPriceList { get; set; }        
        public int fidProduct { get; set; }        
        /// <summary>
        /// Every price member is a nullable decimal, so a missing price is null rather than zero.
        /// </summary>
        public decimal? CostPrice { get; set; }        
        public bool? Disabled { get; set; }        
        public decimal? OnceOff { get; set; }        
        public decimal? Monthly { get; set; }
        public decimal? SourceCost { get; set; }
        public decimal? RetailPrice { get; set; }
        public decimal? MonthlyCost { get; set; }
        public decimal? OnceOffCost { get; set; }
        public decimal? MonthlyRetail { get; set; }
        public decimal? OnceOffRetail { get; set; }
    }

}
