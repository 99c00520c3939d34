/*
 * Record linked to a catalog by fidSubscriptionCatalog. Its version, publish date, size and
 * download count are all nullable.
 */
using System;

namespace DataObjects.Web {
    public class SubscriptionCatalogItem : DataObjectBase
    {
        public int idSubscriptionCatalogItem { get; set; }

        public int fidSubscriptionCatalog { get; set; }

        public int fidCompany { get; set; }

        public int? Version { get; set; }

        public DateTime? DatePublished { get; set; }

        public int? Size { get; set; }

        public int? DownloadCount { get; set; }        
    }
}
