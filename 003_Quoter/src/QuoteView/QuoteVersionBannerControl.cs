/*
 * Code-behind that only loads the quote version banner's XAML layout.
 */
using System.Windows.Controls;

namespace Quoter.QuoteView
{
    /// <summary>
    /// Interaction logic for QuoteVersionBannerControl.xaml
    /// </summary>
    public partial class QuoteVersionBannerControl : UserControl
    {
        public QuoteVersionBannerControl()
        {
            InitializeComponent();
        }
    }
}
