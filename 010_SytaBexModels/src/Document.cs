/*
 * Generated document bytes with the document name and the quote id and number.
 */
namespace SytaBex.Models
{
    public class Document
    {
        public int idQuote { get; set; }
        public string DocumentName { get; set; }
        public string QuoteNumber { get; set; }        
        public byte[] Data { get; set; }
    }
}
