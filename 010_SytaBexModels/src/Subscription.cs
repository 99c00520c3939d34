namespace SytaBex.Models
{
    /// <summary>
    /// Feed of a product catalogue from elsewhere. ErrorCount and LastFetchError track failed
    /// fetches.
    /// </summary>
    public class Subscription
    {
        public int idSubscription { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string SecurityKey { get; set; }
        /// <summary>
        /// LastFetchedVersion is null until the first successful fetch.
        /// </summary>
        public int? LastFetchedVersion { get; set; }
        public int? ErrorCount { get; set; }
        public string LastFetchError { get; set; }
        public double? PriceModificationPercent { get; set; }
        public string Identifier { get; set; } //Identifies the organisation being subscribed to in the case of a shared subscription 
        public int? fidPriceList { get; set; }
    }
}
