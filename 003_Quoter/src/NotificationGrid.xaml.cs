using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Quoter
{
    /// <summary>
    /// The stack of NotificationMessages in the lower right corner of the main window. QuoteSession
    /// adds and removes them on this control's dispatcher.
    /// </summary>
    public partial class NotificationGrid : UserControl
    {
        public NotificationGrid()
        {
            InitializeComponent();
        }

        public ObservableCollection<NotificationMessage> Messages { get; } = new ObservableCollection<NotificationMessage>();

        private void OnClose_Click(object sender, RoutedEventArgs e)
        {
            ((sender as FrameworkElement)?.DataContext as NotificationMessage)?.Remove();
        }
    }
}
