/*
 * Extends Plugin with an Events list and AddEvents overloads that only append to it, with no check
 * for duplicates. Overloads taking event types wrap each one in a new PluginEvent. The params
 * overloads forward to the sequence overloads.
 */
using System.Collections.Generic;
using System.Linq;

namespace SytaBex.Models.Plugins
{
    public class PluginWithEvents : Plugin
    {
        public IList<PluginEvent> Events { get; set; } = new List<PluginEvent>();

        public void AddEvents(IEnumerable<PluginEventType> events)
        {
            foreach (var type in events)
            {
                Events.Add(new PluginEvent(type));
            }
        }

        public void AddEvents(IEnumerable<PluginEvent> events)
        {
            foreach (var type in events)
            {
                Events.Add(type);
            }
        }

        public void AddEvents(params PluginEventType[] events)
        {
            // AsEnumerable is required: passing the array itself would bind back to this same
            // params overload and recurse without end.
            AddEvents(events.AsEnumerable());
        }

        public void AddEvents(params PluginEvent[] events)
        {
            AddEvents(events.AsEnumerable());
        }
    }
}
