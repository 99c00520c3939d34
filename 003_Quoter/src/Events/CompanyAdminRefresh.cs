/*
 * Prism pub/sub event with no payload, so subscribers receive only the notification.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class CompanyAdminRefresh : PubSubEvent { }
}
