/*
 * Prism event whose payload picks the export format, either CSV or Excel, for a report.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class ReportExportRequest : PubSubEvent<ReportExportRequest.ReportExportFormat>
    {
        public enum ReportExportFormat
        {
            CSV = 0,
            Excel
        }
    }
}
