/*
 * Code-behind for the package upload window, which loads its XAML layout and closes itself when
 * the Cancel button is clicked.
 */
using System.Windows;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for UploadPackageWindow.xaml
    /// </summary>
    public partial class UploadPackageWindow : Window
    {
        public UploadPackageWindow()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
