/*
 * Top-level product with category, stock, sort and tag text, plus child products, properties and
 * images. The three collections are virtual and have no initializer, so each is null until
 * assigned.
 */
using System.Collections.Generic;

namespace SytaBex.Models
{
    public class ProductMain : Product, IProductWithChildren
    {
        public string Category { get; set; }
        public string TreeCategory { get; set; }
        public int? StockLevel { get; set; }
        public string StockLevelMessage { get; set; }
        public string StockLevelColour { get; set; }
        public string CustomSortString { get; set; }
        public string Tags { get; set; }

        public virtual ICollection<ProductChild> Children { get; set; }
        public virtual ICollection<ProductProperty> Properties { get; set; }
        public virtual ICollection<ProductImage> Images { get; set; }
    }
}
