/*
 * Pairs a quote and its tags with one tag; used for QuoteTagged and QuoteTagRemoved.
 */
namespace SytaBex.Models.Payloads
{
    public class QuoteTaggedPayload
    {
        public QuoteHeaderWithTags Quote { get; set; }
        public Tag Tag { get; set; }
    }
}
