/*
 * Carries a dragged product and its price list, plus a DropHandled flag that drop handlers can
 * set.
 */
namespace Quoter.UtilityClasses;

internal class ProductDragDropContext
{
    internal qtProduct Product { get; set; }

    internal qtPriceList PriceList { get; set; }

    internal bool DropHandled { get; set; }

}
