/*
 * Shows the upgrade as a modal dialog with its view model taken from the XAML resources.
 * PrepareUpgrade and then PerformUpgrade run on worker tasks, and the dialog closes with true on
 * success, or shows the error and closes with false on failure.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Database.RemovalProcess
{
    /// <summary>
    /// Interaction logic for RemovalWindow.xaml
    /// </summary>
    public partial class RemovalWindow : Window
    {
        RemovalViewModel vm;
        public RemovalWindow()
        {
            InitializeComponent();
            this.DataContext = this.Resources["ViewModel"];
            vm = this.DataContext as RemovalViewModel;
            // The handlers are attached before PrepareUpgrade starts, so none of its events are
            // missed.
            vm.UpgradeDone += OnUpgradeDone;
            vm.UpgradeFailed += OnUpgradeFailed;
            vm.UpgradePrepared += OnUpgradePrepared;
            TaskFactory tf = new TaskFactory();
            Task t = tf.StartNew(vm.PrepareUpgrade);

        }

        private void OnUpgradePrepared(object sender, EventArgs e)
        {
            TaskFactory tf = new TaskFactory();
            Task t = tf.StartNew(vm.PerformUpgrade);
        }

        private void OnUpgradeFailed(object sender, EventArgs e)
        {
            MessageBox.Show(vm.LastException.Message, "Upgrade Failed", MessageBoxButton.OK,
                MessageBoxImage.Warning);
            // DialogResult can be set only when the window was opened with ShowDialog.
            DialogResult = false;
            Close();
        }
        private void OnUpgradeDone(object sender, EventArgs e)
        {
            DialogResult = true;
            Close();

        }
    }
}
