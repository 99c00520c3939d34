/*
 * Pairs a lead with a tag, in the same shape as ClientTaggedPayload.
 */
namespace SytaBex.Models.Payloads
{
    public class LeadTaggedPayload
    {
        public Tag Tag { get; set; }
        public Lead Lead { get; set; }
    }
}
