/*
 * Code-behind for the payment options control, holding only the remove button's click handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for paymentoptionscontrol.xaml
    /// </summary>
    public partial class PaymentOptionsControl : UserControl
    {
        public PaymentOptionsControl()
        {
            InitializeComponent();
        }

        private void btnRemovePaymentOption_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's bound CalculationItem is looked up first, then the nearest
            // ListView ancestor, whose DataContext must be a PaymentOption; any failed lookup ends
            // the handler without a change.
            var item = HelperFunctions.ObjectFromSource<Quoter.Calculation.CalculationItem, Button>(sender);
            if (item != null)
            {
                var parent = HelperFunctions.TryFindParent<ListView>(sender as DependencyObject);
                if (parent != null)
                {
                    var po = parent.DataContext as PaymentOption;
                    if (po != null)
                    {
                    }
                }
            }
        }
    }
}
