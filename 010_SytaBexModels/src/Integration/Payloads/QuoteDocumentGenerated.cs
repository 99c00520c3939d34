/*
 * Carries a quote header, document name and raw bytes; Json.NET writes the bytes as base64.
 */
namespace SytaBex.Models.Integration.Payloads
{
    public class QuoteDocumentGenerated
    {
        public QuoteHeader Quote { get; set; }
        public string DocumentName { get; set; }
        public byte[] Data { get; set; }
    }
}
