/*
 * Prism event that uses itself as its payload, reporting which stage a package load has reached
 * and, optionally, the names of the tables loaded.
 */
using System.Collections.Generic;
using Prism.Events;

namespace Quoter.Events
{
    public class PackageLoadEvent: PubSubEvent<PackageLoadEvent>
    {
        public enum PackageLoadState
        {
            Start = 0,
            ResourcesLoaded,
            Completed,
            Failed,
            SpecificTablesLoaded
        }

        public PackageLoadState State { get; set; }
        /// <summary>
        /// Defaults to null rather than an empty list, so subscribers must check for null before
        /// reading the table names.
        /// </summary>
        public List<string> TablesLoaded { get; set; } = null;
    }
}
