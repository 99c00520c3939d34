/*
 * Child product with numeric flags and its own Children collection, so children can nest to any
 * depth.
 */
using System.Collections.Generic;

namespace SytaBex.Models
{
    public class ProductChild : Product, IProductWithChildren
    {
        public sbyte? Mandatory {  get; set; }
        public sbyte? NoModifyUnits {  get; set; }
        public sbyte? ShowOnQuote {  get; set; }
        public int? fidProductStyle { get; set; }
        public virtual ICollection<ProductChild> Children { get; set; }
    }
}
