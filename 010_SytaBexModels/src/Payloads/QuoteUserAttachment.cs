/*
 * Pairs a quote with a user; used for attaching users to quotes and removing them.
 */
namespace SytaBex.Models.Payloads
{
    public class QuoteUserAttachment
    {
        public QuoteHeaderWithTags Quote { get; set; }
        public UserBasic User { get; set; }
    }
}
