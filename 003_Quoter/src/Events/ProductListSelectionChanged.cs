/*
 * Prism event whose payload is the qtProduct now selected in a product list.
 */
using Prism.Events;

namespace Quoter.Events
{
    public class ProductListSelectionChanged : PubSubEvent<qtProduct>
    {
     
    }
}
