/*
 * Holds a quote header with its stage before and after a change.
 */
namespace SytaBex.Models.Payloads
{
    public class QuoteStageChange
    {
        public QuoteHeader Quote { get; set; }
        public QuoteStage OldStage { get; set; }
        public QuoteStage NewStage { get; set; }
    }
}
