/*
 * Names one event type for a plugin, written by name in JSON, with optional Metadata, Cron and
 * TimerName strings; the typed constructor sets only EventType.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SytaBex.Models.Plugins
{
    public class PluginEvent
    {
        public PluginEvent() { }

        public PluginEvent(PluginEventType type) {
            EventType = type;
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public PluginEventType EventType { get; set; }
        public string Metadata { get; set; }
        public string Cron { get; set; }
        public string TimerName { get; set; }
    }
}
