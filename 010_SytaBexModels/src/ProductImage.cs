/*
 * Image bytes for one product within a company, with a key and a hash.
 */
namespace SytaBex.Models
{
    public class ProductImage
    {
        public int idProductImage { get; set; }
        public int fidProduct { get; set; }
        public int fidCompany { get; set; }
        public string Key { get; set; }
        public byte[] ImageData { get; set; }
        public string Hash { get; set; }
    }
}
