/*
 * Prism event with no payload, published when the user logs out.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class UserLogoutEvent: PubSubEvent
    {
        
    }
}
