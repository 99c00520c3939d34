using System.Windows.Controls;

namespace Quoter.Plugins.DocuSign
{
    /// <summary>
    /// Interaction logic for DocuSignView.xaml
    /// </summary>
    public partial class DocuSignView : UserControl
    {
        public DocuSignView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the secret from the password box on every change, because the password box is not
        /// data-bound. Expects DataContext to be a DocuSignItem.
        /// </summary>
        private void RadPasswordBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var integrationItem = DataContext as DocuSignItem;
            integrationItem.Secret = (sender as Telerik.Windows.Controls.RadPasswordBox).Password;
        }
    }
}
