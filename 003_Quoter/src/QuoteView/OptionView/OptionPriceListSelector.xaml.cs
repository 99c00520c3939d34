/*
 * Code-behind that only loads the option price list selector's XAML layout.
 */
using System.Windows.Controls;
namespace Quoter.QuoteView.OptionView
{
    /// <summary>
    /// Interaction logic for OptionPriceListSelector.xaml
    /// </summary>
    public partial class OptionPriceListSelector : UserControl
    {
        public OptionPriceListSelector()
        {
            InitializeComponent();
        }
    }
}
