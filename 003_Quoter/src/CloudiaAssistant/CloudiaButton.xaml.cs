/*
 * Code-behind for the assistant button, which replays its media element from the start whenever it
 * becomes visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.CloudiaAssistant
{
    /// <summary>
    /// Interaction logic for CloudiaButton.xaml
    /// </summary>
    public partial class CloudiaButton : UserControl
    {
        public CloudiaButton()
        {
            InitializeComponent();
        }

        private void MediaElement_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a loaded element that turns visible restarts; hiding it, or a visibility change
            // before load, is ignored.
            if (sender is MediaElement element && element.IsLoaded && e.NewValue is bool isVisible && isVisible)
            {
                element.Position = System.TimeSpan.FromSeconds(0);
                element.Play();
            }
        }
    }
}
