/*
 * Single image bytes keyed by the product id.
 */
namespace SytaBex.Models
{
    public class ProductMainImage
    {
        public int idProduct { get; set; }
        public byte[] Image { get; set; }
    }
}
