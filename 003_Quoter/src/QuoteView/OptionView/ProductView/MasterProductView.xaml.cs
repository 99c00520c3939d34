/*
 * Code-behind that only loads the product view's markup.
 */
using System.Windows.Controls;

namespace Quoter.QuoteView.OptionView.ProductView
{
    public partial class MasterProductView : ContentControl
    {
        public MasterProductView()
        {
            InitializeComponent();
        }
    }
}
