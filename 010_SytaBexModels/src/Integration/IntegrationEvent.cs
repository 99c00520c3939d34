/*
 * Identifies an integration event and its source: company id and name, server address, the event
 * type written by name in JSON, a token and a UTC timestamp.
 */
using System;
using SytaBex.Models.Plugins;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SytaBex.Models.Integration
{
    public class IntegrationEvent
    {
        public string CompanyID { get; set; }
        public string CompanyName { get; set; }
        public string ServerAddress { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public PluginEventType Event { get; set; }
        public string Token { get; set; }
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
    }
}
