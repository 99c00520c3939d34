/*
 * Prism event whose payload is the qtQuote whose calculation has completed.
 */
using Prism.Events;

namespace Quoter.Events
{
    internal class QuoteCalcCompleted: PubSubEvent<qtQuote>
    {
    }
}
