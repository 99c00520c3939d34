/*
 * Loads the option summary's XAML layout, showing any load exception's message in a message box.
 */
using System.Windows.Controls;
namespace Quoter.QuoteView.OptionView
{
    /// <summary>
    /// Interaction logic for OptionSummaryControl.xaml
    /// </summary>
    public partial class OptionSummaryControl : UserControl
    {
        public OptionSummaryControl()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // The control stays constructed but may be partly built when InitializeComponent
                // fails.
                MessageBox.Show(e.Message);
                return;
            }
        }
    }
}
