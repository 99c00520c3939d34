/*
 * Code-behind for a Telerik RadWindow that loads its XAML layout on construction and closes itself
 * when its close button is clicked.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace Quoter.Plugins
{
	/// <summary>
	/// Interaction logic for PluginErrorStateNotificationWindow.xaml
	/// </summary>
	public partial class PluginErrorStateNotificationWindow : RadWindow
	{
		public PluginErrorStateNotificationWindow()
		{
			InitializeComponent();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
