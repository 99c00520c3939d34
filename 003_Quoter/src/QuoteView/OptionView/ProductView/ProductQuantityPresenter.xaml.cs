/*
 * Code-behind that only loads the markup for showing a product quantity.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.QuoteView.OptionView.ProductView
{
    public partial class ProductQuantityPresenter : UserControl
    {
        public ProductQuantityPresenter()
        {
            InitializeComponent();
        }
    }
}
