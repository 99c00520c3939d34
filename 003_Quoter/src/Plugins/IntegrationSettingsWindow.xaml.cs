using SytaBex.Models.Plugins;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Quoter.Plugins
{
    /// <summary>
    /// Interaction logic for IntegrationSettingsWindow.xaml
    /// </summary>
    public partial class IntegrationSettingsWindow : Window
    {
        public IntegrationSettingsWindow()
        {
            InitializeComponent();
        }

        private IntegrationItem IntegrationContext => DataContext as IntegrationItem;

        /// <summary>
        /// If SaveSettings returns false or throws, the window stays open and DialogResult is left
        /// unset.
        /// </summary>
        private void OnSave_Click(object sender, RoutedEventArgs e)
        {
            // Read on the UI thread, because DataContext is a dependency property and cannot be
            // read from the pool thread used below.
            var context = IntegrationContext;
            bool savedSuccessfully = false;

            Task.Run(async () =>
            {
                try
                {
                    savedSuccessfully = await context.SaveSettings();
                }
                catch (Exception eg)
                {
                    throw;
                }
            }).ContinueWith(t =>
            {
                if (savedSuccessfully)
                {
                    // ContinueWith runs off the UI thread, so DialogResult and Close must be
                    // marshalled back through the dispatcher.
                    Dispatcher.Invoke(() =>
                    {
                        DialogResult = true;
                        Close();
                    });
                }
            });
        }

        private void OnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OnLogs_Click(object sender, RoutedEventArgs e)
        {
            var logDialog = new PluginLogViewer() { DataContext = new PluginLogViewModel() { Plugin = IntegrationContext}, Owner = this };
            logDialog.ShowDialog();
        }

        protected void RadLayoutControl_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {

            // Multi-line text boxes and combo boxes keep the wheel for their own scrolling or
            // selection. Editable combo text boxes are caught by the ancestor checks below.
            if (!e.Handled && (e.Source as TextBox)?.AcceptsReturn != true && !(e.Source is ComboBox) && !(e.Source is RadComboBox)) //support for combobox editable text boxes!
            {
                // prevent scrolling on comboboxes...
                if (e.OriginalSource is FrameworkElement frameworkElement)
                {
                    var comboBox = frameworkElement.ParentOfType<System.Windows.Controls.ComboBox>();
                    if (comboBox != null)
                        return; //disable scroll on mouse wheel over combobox

                    var radComboBox = frameworkElement.ParentOfType<RadComboBox>();
                    if (radComboBox != null)
                        return; //disable scroll on mouse wheel over combobox

                    //for some reason we dont want the scroll viewer handling ths event if the parent is an editable (multi-line) text box! I think this is so that you can then scroll up and down a textbox
                    var tBox = frameworkElement.ParentOfType<System.Windows.Controls.TextBox>();
                    if (tBox != null && tBox.AcceptsReturn)
                        return;
                }

                // get the outer most layout control on a dialog(maximised state) it needs to be the dlg scrollviewer
                ScrollViewer vwr = null;
                // Both the layout control and its groups scroll the window's first ScrollViewer,
                // not their own nearest one.
                if (sender is RadLayoutControl layoutControl)
                {
                    var dlg = layoutControl.TryFindParent<IntegrationSettingsWindow>();
                    if (dlg == null)
                        return;

                    vwr = dlg.FindChildByType<ScrollViewer>();
                    if (vwr == null)
                        return;
                }
                else if (sender is LayoutControlGroup layoutGroup)
                {
                    var dlg = layoutGroup.TryFindParent<IntegrationSettingsWindow>();
                    if (dlg == null)
                        return;

                    vwr = dlg.FindChildByType<ScrollViewer>();
                    if (vwr == null)
                        return;
                }

                // whacky non recyceview scrolling on mouse wheel
                var delta = e.Delta;
                var offset = vwr.VerticalOffset;
                // Delta is positive for wheel-up. For example, a notch of 120 at offset 300
                // scrolls to 180.
                vwr.ScrollToVerticalOffset(offset - delta);
                // Marking the event handled keeps inner scroll viewers from scrolling a second
                // time.
                e.Handled = true;
            }
        }
    }
}
