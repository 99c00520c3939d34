/*
 * Code-behind for the import dialog. It takes its view model from the DataContext set in XAML and
 * loads the chosen file's sheets in the background. It closes with DialogResult true only when the
 * import succeeds.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using Path = System.IO.Path;

namespace Quoter.ImportExport.Clients
{
    /// <summary>
    /// Interaction logic for ClientImportWindow.xaml
    /// </summary>
    public partial class ClientImportWindow : RadWindow
    {
        public ClientImportWindow()
        {
            RadWindowInteropHelper.SetShowInTaskbar(this, true);
            RadWindowInteropHelper.SetAllowTransparency(this, false);

            InitializeComponent();
            ViewModel = DataContext as ClientImportViewModel;
        }

        private ClientImportViewModel ViewModel;

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog { DefaultExt = ".csv", Filter = "CSV, Text or Excel Files (*.csv, *.txt, *.xlsx)|*.csv;*.xlsx;*.txt" };
            if (dlg.ShowDialog().Value)
            {
                txtImportFile.Text = dlg.FileName;
                // Don't wait
        #pragma warning disable 4014
                Task.Run(() =>
                {
                    ViewModel.LoadSheetNames(dlg.FileName);
                    if (ViewModel.SheetNames.Count() == 1)
                        ViewModel.LoadFileHeaders(dlg.FileName, ViewModel.SheetNames.First());
                });
        #pragma warning restore 4014
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            // PerformImport shows its own error message before rethrowing, so swallowing the
            // exception here keeps the window open for another attempt.
            try
            {
                ViewModel.PerformImport();
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                // Ignore
            }
        }
    }
}
