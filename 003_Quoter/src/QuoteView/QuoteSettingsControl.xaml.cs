using System.Windows.Controls;

namespace Quoter.QuoteView
{
    /// <summary>
    /// Interaction logic for QuoteSettingsControl.xaml
    /// </summary>
    public partial class QuoteSettingsControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML. comboOverheadValueType has no handlers here.
        /// </summary>
        public QuoteSettingsControl()
        {
            InitializeComponent();
        }
    }
}
