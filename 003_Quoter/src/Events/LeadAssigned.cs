/*
 * Prism event whose payload is the LeadItemViewModel of the lead that was assigned.
 */
using Prism.Events;
using Quoter.Leads;

namespace Quoter.Events
{
    internal class LeadAssigned : PubSubEvent<LeadItemViewModel>
    {
    }
}
