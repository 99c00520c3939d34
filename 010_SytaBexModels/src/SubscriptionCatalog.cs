/*
 * Describes a published catalog with its owning company, optional price list, creation and publish
 * dates, version, size, URL, key and identifiers. Unlike Subscription, PriceModificationPercent
 * here is non-nullable and defaults to 0.
 */
using System;

namespace SytaBex.Models
{
    public class SubscriptionCatalog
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
        public double PriceModificationPercent { get; set; }
    }
}
