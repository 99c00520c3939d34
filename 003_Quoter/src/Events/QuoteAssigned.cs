/*
 * Prism event whose payload is the QuoteHeader of the quote that was assigned.
 */
using SytaBex.Models;
using Prism.Events;
namespace Quoter.Events
{
    public class QuoteAssigned : PubSubEvent<QuoteHeader>
    {
    }
}
