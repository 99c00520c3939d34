/*
 * Pairs a client with the client it was merged into.
 */
namespace SytaBex.Models.Payloads
{
    public class ClientMerged
    {
        public Client Client { get; set; }
        public Client MergedInto { get; set; }
    }
}
