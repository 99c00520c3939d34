/*
 * Represents one integration event as a message: the event header, the acting user, and Metadata
 * and Data held as plain objects. A sender fills the properties and calls AsJson. A receiver
 * rebuilds the message with the string constructor and reads a typed payload through PayloadAs.
 * PayloadAs looks up the event's registered type in PayloadTypes and converts Data only when asked
 * for exactly that type. Because Data is typed object, parsing leaves it as Json.NET tokens or a
 * string, not as a model type.
 */
using SytaBex.Models.Integration.Payloads;
using SytaBex.Models.Payloads;
using SytaBex.Models.Plugins;
using SytaBex.Models.Targets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using SytaBex.Models.DocumentSigning;

namespace SytaBex.Models.Integration
{
    public class IntegrationMessage
    {
        public IntegrationEvent Event { get; set; }
        public UserContext User { get; set; }
        /// <summary>
        /// Typed object, so after parsing from JSON these hold a JObject, JArray, string or other
        /// primitive rather than a model instance.
        /// </summary>
        public object Metadata { get; set; }
        public object Data { get; set; }

        private static JsonSerializerSettings IgnoreNullOption = new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore};

        public IntegrationMessage() { }

        /// <summary>
        /// Copies the four properties out of the parsed JSON; if sourceString is the JSON literal
        /// null, the parse yields null and all four stay null, while malformed JSON throws from
        /// Json.NET.
        /// </summary>
        public IntegrationMessage(string sourceString)
        {
            // Json.NET builds this inner instance through the public parameterless constructor, so
            // the call does not re-enter the string constructor.
            var sourceModel = JsonConvert.DeserializeObject<IntegrationMessage>(sourceString);
            Event = sourceModel?.Event;
            User = sourceModel?.User;
            Data = sourceModel?.Data;
            Metadata = sourceModel?.Metadata;
        }

        /// <summary>
        /// IgnoreNullOption drops null properties at every depth, including null Metadata or Data.
        /// </summary>
        public string AsJson()
        {
            return JsonConvert.SerializeObject(this, IgnoreNullOption);
        }

        /// <summary>
        /// Registers the one payload type PayloadAs accepts for each event; an event absent here
        /// cannot be read through PayloadAs. Several events share a type, e.g. QuoteDeleted,
        /// QuoteArchived and QuoteRestored all use QuoteHeader. PluginSettingsChanged is registered
        /// as the interface IEnumerable&lt;Setting&gt;, so callers must ask for exactly that type.
        /// </summary>
        public static readonly IReadOnlyDictionary<PluginEventType, Type> PayloadTypes = new Dictionary<PluginEventType, Type>
        {
            {PluginEventType.QuoteSaved, typeof(Quote)},
            {PluginEventType.QuoteApprovalRequested, typeof(QuoteApprovalHeader)},
            {PluginEventType.QuoteApproved, typeof(QuoteApprovalHeader)},
            {PluginEventType.QuoteRejected, typeof(QuoteApprovalHeader)},
            {PluginEventType.UserLogin, typeof(UserBasic)},
            {PluginEventType.UserUpdated, typeof(UserBasic)},
            {PluginEventType.TimerEvent, typeof(TimerEvent)},
            {PluginEventType.DocumentCreated, typeof(QuoteDocumentGenerated)},
            {PluginEventType.CatalogSubscriptionProcessed, typeof(Subscription)},
            {PluginEventType.CatalogSubscriptionUpdated, typeof(SubscriptionCatalog)},
            {PluginEventType.QuoteStageChange, typeof(QuoteHeaderWithTags)},
            {PluginEventType.QuoteDeleted, typeof(QuoteHeader)},
            {PluginEventType.QuoteArchived, typeof(QuoteHeader)},
            {PluginEventType.QuoteRestored, typeof(QuoteHeader)},
            {PluginEventType.ClientCreated, typeof(Client)},
            {PluginEventType.ClientUpdated, typeof(Client)},
            {PluginEventType.ClientMerged, typeof(ClientMerge)},
            {PluginEventType.ClientTagged, typeof(ClientTaggedPayload)},
            {PluginEventType.ClientTagRemoved, typeof(ClientTaggedPayload)},
            {PluginEventType.UserAttachedToQuote, typeof(QuoteUserAttachment)},
            {PluginEventType.UserRemovedFromQuote, typeof(QuoteUserAttachment)},
            {PluginEventType.UserJoinedTeam, typeof(TeamMember)},
            {PluginEventType.UserLeftTeam, typeof(TeamMember)},
            {PluginEventType.TeamCreated, typeof(Team)},
            {PluginEventType.TeamUpdated, typeof(Team)},
            {PluginEventType.TargetCreated, typeof(Target)},
            {PluginEventType.TargetUpdated, typeof(Target)},
            {PluginEventType.UserReachedTarget, typeof(Target)},
            {PluginEventType.PluginSettingsChanged, typeof(IEnumerable<Setting>)},
            {PluginEventType.PluginActivated, typeof(Plugin)},
            {PluginEventType.PluginDeactivated, typeof(Plugin)},
            {PluginEventType.ProductSaved, typeof(Product)},
            {PluginEventType.PriceListUpdated, typeof(PriceList)},
            {PluginEventType.MemoCreated, typeof(Memo)},
            {PluginEventType.MemoUpdated, typeof(Memo)},
            {PluginEventType.MemoDeleted, typeof(Memo)},
            {PluginEventType.QuoteTagged, typeof(QuoteTaggedPayload)},
            {PluginEventType.QuoteTagRemoved, typeof(QuoteTaggedPayload)},
            {PluginEventType.LeadCreated, typeof(Lead)},
            {PluginEventType.LeadAssigned, typeof(Lead)},
            {PluginEventType.LeadConverted, typeof(Lead)},
            {PluginEventType.LeadDeleted, typeof(Lead)},
            {PluginEventType.DocumentSignatureRequest, typeof(DocumentSignatureRequest)}
        };

        /// <summary>
        /// T is compared with the registered type by exact equality, so base, derived or interface
        /// types throw: for PluginSettingsChanged, PayloadAs&lt;List&lt;Setting&gt;&gt;() throws
        /// while PayloadAs&lt;IEnumerable&lt;Setting&gt;&gt;() succeeds. Event must be set, or
        /// reading Event.Event throws NullReferenceException.
        /// </summary>
        public T PayloadAs<T>()
        {
            PluginEventType eventType = Event.Event;

            if (PayloadTypes.TryGetValue(eventType, out Type payloadType))
            {
                if (payloadType == typeof(T))
                {
                    // String Data is treated as JSON text and parsed into T, so a payload
                    // serialized before being placed in Data still converts.
                    if (Data is string && typeof(T) != typeof(string))
                    {
                        return JsonConvert.DeserializeObject<T>(Data.ToString());
                    }

                    // A JObject or JArray comes from deserialization; otherwise Data must already be
                    // a T or the cast throws. For IEnumerable<Setting>, Data arrives as JArray and is
                    // converted like a JObject.
                    return Data is JToken ? ((JToken)Data).ToObject<T>() : (T)Data;
                }
                else
                {
                    throw new InvalidCastException($"Expected payload type for {eventType} is {payloadType.Name}.");
                }
            }
            else
            {
                throw new InvalidCastException($"No payload type defined for event type {eventType}. Cannot cast as {typeof(T)}");
            }
        }
    }

    /// <summary>
    /// Identifies the user a message acts for by id, email and token.
    /// </summary>
    public class UserContext
    {
        public int ID { get; set; }
        public string Email { get; set; }
        public string Token { get; set; }
    }
}
