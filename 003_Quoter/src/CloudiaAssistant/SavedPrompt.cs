/*
 * Prompt record stored as JSON under camel-case names. A new instance gets a fresh GUID string Id,
 * empty text fields and the current time, and ToString gives the title.
 */
using System;
using Newtonsoft.Json;

namespace Quoter.CloudiaAssistant
{
    public class SavedPrompt
    {
        [JsonProperty("id")]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [JsonProperty("title")]
        public string Title { get; set; } = string.Empty;

        [JsonProperty("promptText")]
        public string PromptText { get; set; } = string.Empty;

        [JsonProperty("description")]
        public string Description { get; set; } = string.Empty;

        [JsonProperty("reportName")]
        public string ReportName { get; set; } = string.Empty;

        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; } = DateTime.Now;

        /// <summary>
        /// The manager refreshes a prompt from the defaults only when IsDefault is true and
        /// DefaultVersion is set and differs from the current defaults version.
        /// </summary>
        [JsonProperty("isDefault")]
        public bool IsDefault { get; set; } = false;

        [JsonProperty("defaultVersion")]
        public string DefaultVersion { get; set; }

        public override string ToString()
        {
            return Title; // For easy binding display
        }
    }
}
