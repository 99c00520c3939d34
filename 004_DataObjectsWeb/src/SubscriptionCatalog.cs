/*
 * Catalog record with nullable version, size, price list and date fields, serialized through
 * DataObjectBase.
 */
using System;

namespace DataObjects.Web {
    public class SubscriptionCatalog : DataObjectBase
    {
        public int idSubscriptionCatalog { get; set; }
        public int fidCompany { get; set; }
        public int? fidPriceList { get; set; }
        public string Name { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? LastPublished { get; set; }
        public int? LatestVersion { get; set; }
        public int? Size { get; set; }
        public string Url { get; set; }
        public string SecurityKey { get; set; }
        public string SubscriptionIdentifier { get; set; }
        public string CompanyUniqueID { get; set; }
        /// <summary>
        /// This is a plain double, unlike the nullable one on Subscription, so an absent value
        /// reads as 0.
        /// </summary>
        public double PriceModificationPercent { get; set; }
        public bool CanPublish { get; set; }
    }
}
