/*
 * Prism event whose payload is a CustomProtocolAction received through a custom URL.
 */
using Prism.Events;
using static Quoter.UtilityClasses.CustomURLProtocol;

namespace Quoter.Events
{
    internal class CustomUrlMessageReceivedEvent: PubSubEvent<CustomProtocolAction>
    {
    }
}
