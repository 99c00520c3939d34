/*
 * Pairs a client with a tag; used for ClientTagged and ClientTagRemoved events.
 */
namespace SytaBex.Models.Payloads
{
    public class ClientTaggedPayload
    {
        public Client Client { get; set; }
        public Tag Tag { get; set; }
    }
}
