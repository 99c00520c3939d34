/*
 * Describes a plugin: identity, tier, active flag, access token, log level and how events reach
 * it, by webhook, an Azure bus or internally. Azure settings are stored as JSON text in
 * AzureSettings. AzureSettingsObject converts that text to and from an AzureSettings object on
 * each access. PluginWithIcon adds icon bytes to the same shape.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SytaBex.Models.Plugins
{
    public class Plugin
    {
        public int idPlugin { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public string Description { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public PluginTier Tier { get; set; }
        public string AccessToken { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public LogItem.LogTypeEnum LogLevel { get; set; } = LogItem.LogTypeEnum.Info;
        [JsonConverter(typeof(StringEnumConverter))]
        public PluginDeliveryMethod DeliveryMethod { get; set; }
        //For Webhook delivery
        public string WebhookMethod { get; set; } = "POST";
        public string WebhookURL { get; set; }
        public string AzureSettings { get; set; }
        public string WebhookHeaders { get; set; }

        /// <summary>
        /// Not marked JsonIgnore, so serialized plugins carry the Azure settings both as text and
        /// as this object.
        /// </summary>
        public AzureSettings AzureSettingsObject
        {
            get
            {
                // Parses on every read, so editing the returned object does not change
                // AzureSettings; assign a whole object back to keep a change. Null text gives
                // null, but malformed text throws from Json.NET.
                return AzureSettings != null ? JsonConvert.DeserializeObject<AzureSettings>(AzureSettings) :  null;
            }
            set
            {
                AzureSettings = value == null ? null : JsonConvert.SerializeObject(value);
            }
        }

        public enum PluginDeliveryMethod
        {
            AzureBus,
            Webhook,
            InternalPlugin
        }

        public enum PluginTier
        {
            Free,
            Basic,
            Premium
        }
    }

    /// <summary>
    /// Json.NET writes the icon bytes as a base64 string.
    /// </summary>
    public class PluginWithIcon : Plugin
    {
        public byte[] Icon { get; set; }
    }
}
