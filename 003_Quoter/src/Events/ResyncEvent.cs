/*
 * Prism event that uses itself as its payload, reporting the stage a resync has reached and,
 * optionally, the tables it refreshed.
 */
using System.Collections.Generic;
using Prism.Events;

namespace Quoter.Events
{
    public class ResyncEvent : PubSubEvent<ResyncEvent>
    {
        public enum ResyncEventType
        {
            Started = 0,
            TablesRefreshed,
            Completed,
            Failed
        }

        public ResyncEventType EventType { get; set; }
        /// <summary>
        /// Defaults to null rather than an empty list, so subscribers must check for null.
        /// </summary>
        public List<string> SpecificTablesLoaded { get; set; } = null;

    }
}
