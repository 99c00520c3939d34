/*
 * A settable string-to-string dictionary wrapper and a key/name string pair, with no behaviour
 * beyond auto-properties.
 */
using System.Collections.Generic;
using Quoter.Integration.ServerSync;

namespace Quoter
{
    public class qtPackageColumnHeaderMap
    {
        public Dictionary<string, string> HeaderMap { get; set; }
    }

    public class qtColumnHeaderEntry
    {
        public string Key { get; set; }
        public string Name { get; set; }
    }
}
