/*
 * Wraps a price list with an access-control view model and exposes that model's availability text
 * for binding.
 */
using Quoter.UtilityClasses;

namespace Quoter.PriceListUI
{
    public class PriceListItemViewModel : ViewModel
    {
        public qtPriceList PriceList { get; set; }

        public string AvailableToText
        {
            get { return AccessControl.AvailableToText; }
        }
        public AccessControlViewModel AccessControl { get; } = new AccessControlViewModel();
    }
}
