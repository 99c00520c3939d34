/*
 * Property-based subscription record. Its nullable counters and error text keep "not yet set"
 * apart from zero, and its price adjustment is a nullable double.
 */
namespace DataObjects.Web {

    public class Subscription : DataObjectBase {
        public int idSubscription { get; set; }
        public int fidCompany { get; set; }
        public string SecurityKey { get; set; }
        public int? LastFetchedVersion { get; set; }
        public int? ErrorCount { get; set; }
        public string LastFetchError { get; set; }
        public double? PriceModificationPercent { get; set; }
        public string Identifier { get; set; }
        public string Url { get; set; }
        public string Name { get; set; }
        public string CompanyUniqueID { get; set; }
        public int fidPriceList { get; set; }
    }
}
