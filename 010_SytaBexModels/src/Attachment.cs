/*
 * File attachment record with optional memo, quote and config links; fidConfigForQuoteProduct is a
 * public field, not a property.
 */
namespace SytaBex.Models;

public class Attachment
{
    public int idAttachment { get; set; }
    public int? fidMemo { get; set; }
    public int? fidQuote { get; set; }
    public long? Length {get;set;}
    public string FileName { get; set; }
    public int? fidConfigForQuoteProduct;

    public string Hash { get; set; }

}
