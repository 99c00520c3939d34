// Stand-in for Telerik UI for WPF's rich-text engine: the import and export a format provider does
// not rebuild (DOCX, and the ones no caller uses) throw this.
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
