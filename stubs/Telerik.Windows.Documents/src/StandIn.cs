// Stand-in for Telerik UI for WPF's rich-text engine: members that need Telerik's layout, caret,
// mail-merge or import/export engine are not rebuilt and throw this.
using System;

namespace Telerik.Windows.Documents
{
    internal static class StandIn
    {
        internal static NotSupportedException NotAvailable(string member)
        {
            return new NotSupportedException(member + " needs Telerik's rich-text engine, which this stand-in does not provide.");
        }
    }
}
