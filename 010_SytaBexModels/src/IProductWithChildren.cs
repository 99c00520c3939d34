/*
 * Product identified by idProduct that owns a collection of ProductChild entries.
 */
namespace SytaBex.Models;

public interface IProductWithChildren
{
    int idProduct { get; set; }
    ICollection<ProductChild> Children { get; set; }
}
