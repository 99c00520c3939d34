/*
 * Models a webhook registration: its target URL, subscribed event names, payload format, secret,
 * headers and delivery health fields. EnsureValid checks the required fields and collects every
 * problem into one exception rather than stopping at the first.
 */
using SytaBex.Models.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace SytaBex.Models
{
    public class Webhook
    {
        public int idWebhook { get; set; }
        /// <summary>
        /// Events are stored as strings, and EnsureValid accepts only strings that parse as
        /// WebhookEvent.
        /// </summary>
        public string[] Events { get; set; }
        public string URL { get; set; }
        /// <summary>
        /// Format is written to JSON as the enum name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public WebhookFormat Format { get; set; }
        public string Secret { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public int ConsecutiveFailureCount { get; set; }
        public DateTime? LastFailureAt { get; set; }
        public DateTime? LastSuccessAt { get; set; }
        public DateTime? AutoDisabledAt { get; set; }
        public string AutoDisabledReason { get; set; }
        public short? LastFailureHTTPStatus { get; set; }
        public string Headers { get; set; }

        /// <summary>
        /// Validates the webhook entity and throws ModelValidationException if invalid.
        /// </summary>
        public void EnsureValid()
        {
            // Starts as null and is reassigned from each AppendArgumentException call, so failures
            // from every check can be reported together.
            ModelValidationException validationExceptions = null;
            if (string.IsNullOrWhiteSpace(URL))
            {
                validationExceptions = validationExceptions.AppendArgumentException("URL is required.", nameof(URL));
            }
            if (string.IsNullOrWhiteSpace(Name))
            {
                validationExceptions = validationExceptions.AppendArgumentException("Name is required.", nameof(Name));
            }
            if (Events == null || Events.Length == 0)
            {
                validationExceptions = validationExceptions.AppendArgumentException("Events is required.", nameof(Events));
            }
            else
            {
                // Every entry is checked. An array holding one blank entry and one unknown name
                // therefore records two errors under Events.
                foreach (var evt in Events)
                {
                    if (string.IsNullOrWhiteSpace(evt))
                    {
                        validationExceptions = validationExceptions.AppendArgumentException("Event cannot be null or empty.", nameof(Events));
                    }
                    else if (!Enum.TryParse(evt, out WebhookEvent _))
                    {
                        // Enum.TryParse here is case-sensitive, so a name that differs only in
                        // case is rejected. A numeric string, however, parses successfully.
                        validationExceptions = validationExceptions.AppendArgumentException($"Event '{evt}' is not a valid event.", nameof(Events));
                    }
                }
            }
            // Throws only when at least one check failed; a valid webhook returns normally.
            if (validationExceptions != null)
                throw validationExceptions;
        }

    }
}
