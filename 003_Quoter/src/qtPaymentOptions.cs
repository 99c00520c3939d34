/*
 * A collection of payment options whose Add skips a saved option (nonzero id) when another option
 * already has its name.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Quoter
{
    public class qtPaymentOptions : ObservableCollection<PaymentOption>
    {
        public qtPaymentOptions()
        {

        }

        public new void Add(PaymentOption option)
        {
            if (option.idPaymentOption == 0 || !this.Any(p => p.Name == option.Name))
                base.Add(option);
        }
    }
}
