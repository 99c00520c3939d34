/*
 * Code-behind for the Dynamics CE settings view, forwarding the password box into the item's
 * ClientSecret setting.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Quoter.Plugins.DynamicsCE
{
    /// <summary>
    /// Interaction logic for DynamicsCEView.xaml
    /// </summary>
    public partial class DynamicsCEView : UserControl
    {
        public DynamicsCEView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Writes the whole box content on each change and expects a DynamicsCEIntegrationItem as
        /// DataContext.
        /// </summary>
        private void RadPasswordBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var integrationItem = DataContext as DynamicsCEIntegrationItem;
            integrationItem.ClientSecret = (sender as Telerik.Windows.Controls.RadPasswordBox).Password;
        }
    }
}
