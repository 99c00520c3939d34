/*
 * Prism event whose payload is the ReportBase whose data was refreshed.
 */
using Prism.Events;
using Quoter.Report;

namespace Quoter.Events
{
    public class ReportDataRefreshed : PubSubEvent<ReportBase>
    {

    }
}
