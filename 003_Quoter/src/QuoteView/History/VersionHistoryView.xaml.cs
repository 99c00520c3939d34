/*
 * Code-behind that starts a history load whenever the view's visibility changes, relying on the
 * view model's own guards to skip loads that aren't needed.
 */
using DataObjects;
using LazyCache;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.QuoteView.History
{
	/// <summary>
	/// Interaction logic for VersionHistoryView.xaml
	/// </summary>
	public partial class VersionHistoryView : UserControl
	{
		public VersionHistoryView()
		{
			InitializeComponent();
		}

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// load the version history
			if (this.DataContext is QuoteHistoryViewModel vm)
			{
				// The task is not awaited, so the handler returns at once while the fetch
				// continues.
				vm.LoadQuoteHistory();
			}
		}
	}
}
