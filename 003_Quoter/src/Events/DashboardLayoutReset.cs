/*
 * Prism event that signals a dashboard layout reset, with a bool payload.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class DashboardLayoutReset : PubSubEvent<bool>
    {

    }
}
