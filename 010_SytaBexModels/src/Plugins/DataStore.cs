/*
 * Models stored plugin data and the filter used to look it up. DataItem carries one string payload
 * with a key, a data type and optional links to a quote, user, lead, client, product, team or
 * memo. DataQueryOptions repeats those link fields and adds two ways to match on the key.
 */
using System;

namespace SytaBex.Models.Plugins
{
    public class DataItem
    {
        public int idPluginData { get; set; }
        public int fidPlugin { get; set; }
        public string DataType { get; set; }
        public string QuoteNumber { get; set; }
        public int? fidQuote { get; set; }
        public int? fidUser { get; set; }
        public int? fidLead { get; set; }
        public int? fidClient { get; set; }
        public int? fidProduct { get; set; }
        public int? fidTeam { get; set; }
        public int? fidMemo { get; set; }
        public string Data { get; set; }
        public string Key { get; set; }
        /// <summary>
        /// Created and Modified each default to the UTC time when the object is constructed, and a
        /// deserializer or caller can overwrite either one.
        /// </summary>
        public DateTime Created { get; set; } = DateTime.UtcNow;
        public DateTime Modified { get; set; } = DateTime.UtcNow;
    }


    public class DataQueryOptions
    {
        public string DataType { get; set; }
        public string QuoteNumber { get; set; }
        public int? fidQuote { get; set; }
        public int? fidUser { get; set; }
        public int? fidLead { get; set; }
        public int? fidClient { get; set; }
        public int? fidProduct { get; set; }
        public int? fidTeam { get; set; }
        public int? fidMemo { get; set; }
        public string KeyEquals { get; set; }
        public string KeyLike { get; set; }
    }
}
