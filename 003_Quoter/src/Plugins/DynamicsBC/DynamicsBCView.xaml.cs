/*
 * Code-behind for the Dynamics BC settings view, copying the password box into the integration
 * item's Password setting.
 */
using SytaBex.Models;
using SytaBex.Models.Plugins;
using System.IO.Compression;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Quoter.Plugins.DynamicsBC
{
    /// <summary>
    /// Interaction logic for DynamicsBCView.xaml
    /// </summary>
    public partial class DynamicsBCView : UserControl
    {
        public DynamicsBCView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every text change and writes the box's full current Password each time; the
        /// DataContext is expected to be a DynamicsBCIntegrationItem.
        /// </summary>
        private void RadPasswordBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var integrationItem = DataContext as DynamicsBCIntegrationItem;
            integrationItem.Password = (sender as Telerik.Windows.Controls.RadPasswordBox).Password;
        }
    }
}
