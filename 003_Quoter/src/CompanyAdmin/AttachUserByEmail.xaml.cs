/*
 * Modal dialog window whose Cancel and Save buttons only set DialogResult and then close it, so
 * the caller learns the choice from the ShowDialog result.
 */
using System.Windows;

namespace Quoter.CompanyAdmin
{
    /// <summary>
    /// Interaction logic for AttachUserByEmail.xaml
    /// </summary>
    public partial class AttachUserByEmail : Window
    {
        public AttachUserByEmail()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
