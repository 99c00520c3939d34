/*
 * Code-behind for the integration's settings view; it copies the password box content into the
 * bound item's key.
 */
using System.Windows.Controls;

namespace Quoter.Plugins.SigniFlow
{
    /// <summary>
    /// Interaction logic for SigniFlowView.xaml
    /// </summary>
    public partial class SigniFlowView : UserControl
    {
        public SigniFlowView()
        {
            InitializeComponent();
        }

        private void RadPasswordBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SigniFlowIntegrationItem IntegrationItem = DataContext as SigniFlowIntegrationItem;
            // On every text change, the current password is written through the ApiKey setter,
            // which saves it with Private protection.
            IntegrationItem.ApiKey = (sender as Telerik.Windows.Controls.RadPasswordBox).Password;
        }
    }
}
