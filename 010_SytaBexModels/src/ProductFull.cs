/*
 * Extends ProductMain with integration, style, hash, calculation and configuration-workbook
 * settings. The Config members name a sheet, the columns to read for part, quantity, name,
 * description, price, markup and discount, and the first row. All of them are strings except the
 * nullable short row start and the nullable sbyte update flag.
 */
namespace SytaBex.Models
{
    public class ProductFull : ProductMain
    {
        public string Warehouse { get; set; }
        public int? IntegrationProductID { get; set; }
        public int? fidProductStyle { get; set; }
        public string Hash { get; set; }
        public string CalculationString { get; set; }
        public int? fidCalculationWorkbook { get; set; }
        public int? fidConfigurationWorkbook { get; set; }
        public string ConfigSheet { get; set; }
        public string ConfigPartColumn { get; set; }
        public string ConfigQuantityColumn { get; set; }
        public string ConfigNameColumn { get; set; }
        public string ConfigDescriptionColumn { get; set; }
        public string ConfigPriceColumn { get; set; }
        public string ConfigMarkupPercentColumn { get; set; }
        public string ConfigMarkupValueColumn { get; set; }
        public string ConfigDiscountPercentColumn { get; set; }
        public string ConfigDiscountValueColumn { get; set; }
        public short? ConfigRowStart { get; set; }
        public sbyte? ConfigOnlyUpdate { get; set; }
    }
}
