/*
 * Prism event that uses itself as its payload, describing a quote's move from one stage to
 * another.
 */
using SytaBex.Models;
using Prism.Events;

namespace Quoter.Events
{
    public class QuoteStageChanged : PubSubEvent<QuoteStageChanged>
    {
        public int idQuote { get; set; }
        /// <summary>
        /// Both stage ids are nullable, so either end of the move can be absent.
        /// </summary>
        public int? StageIdFrom { get; set; }
        public int? StageIdTo { get; set; }
        public string QuoteNumber { get; set; }
        public QuoteStage QuoteStage { get; set; }

    }
}
