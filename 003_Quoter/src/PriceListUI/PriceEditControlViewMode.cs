/*
 * Price control that always builds the read-only TextBlock display.
 */
namespace Quoter.PriceListUI
{
    public class PriceEditControlViewMode : PriceEditControl
    {

        public PriceEditControlViewMode()
            : base(false)
        {

        }

    }
}
