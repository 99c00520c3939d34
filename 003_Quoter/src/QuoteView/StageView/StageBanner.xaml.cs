using System.Windows.Controls;
namespace Quoter.QuoteView.StageView
{
    /// <summary>
    /// Interaction logic for StageBanner.xaml
    /// </summary>
    public partial class StageBanner : UserControl
    {
        /// <summary>
        /// Loads the control's XAML, and no other setup runs here.
        /// </summary>
        public StageBanner()
        {
            InitializeComponent();
        }
    }
}
