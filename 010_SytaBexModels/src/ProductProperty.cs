/*
 * Name and value pair for one product in one company, with sort, category, help text and hash;
 * IsFixed is a nullable sbyte, not a bool.
 */
namespace SytaBex.Models
{
    public class ProductProperty
    {
        public int idProductProperty { get; set; }        
        public int fidCompany { get; set; }        
        public int fidProduct { get; set; }        
        public string Name { get; set; }        
        public string Value { get; set; }        
        public sbyte? IsFixed { get; set; }        
        public int? Sort { get; set; }        
        public string Hash { get; set; }        
        public string Category { get; set; }        
        public string HelpText { get; set; }
    }
}
