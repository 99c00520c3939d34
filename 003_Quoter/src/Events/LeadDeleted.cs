using Prism.Events;
using Quoter.Leads;

namespace Quoter.Events
{

    // Not the best approach, but leads can be deleted from different spots and we need to refresh the leads dashboard when it happens.
    public class LeadDeleted: PubSubEvent<LeadItemViewModel>
    {

    }
}
