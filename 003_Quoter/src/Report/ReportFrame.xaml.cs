/*
 * Code-behind for a WPF report screen. It switches the report content hosts as the selection
 * changes and lets charts drill down on click and back up on right click. At the last level, a
 * click opens the quote behind the chart item. It edits and deletes custom reports through the API
 * client and announces the result with CustomReportAction. It also moves reports between the
 * visible and hidden lists by drag and drop, and animates a chat panel in and out. The drag
 * handlers share the start point and dragged item in two fields. The drop handlers place a
 * line-shaped drop indicator inside reportListPanel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using SytaBex.Models;
using Quoter.Events;
using Prism.Events;
using Telerik.Windows.Controls.ChartView;
using Telerik.Charting;
using System.Windows.Media;
using System.Windows.Input;
using System.Security.Claims;
using System.Windows.Media.Animation;
using Quoter.CloudiaAssistant;
using Quoter.Report.RadReports.CustomReport;

namespace Quoter.Report
{
	/// <summary>
	/// Interaction logic for ReportFrame.xaml
	/// </summary>
	public partial class ReportFrame : UserControl
	{
		/// <summary>
		/// Window-relative point where the left button was pressed on a drag handle.
		/// PreviewMouseMove measures movement from here against the system drag threshold.
		/// </summary>
		private Point _reportDragStartPoint;
		/// <summary>
		/// Report picked up at the press. It is cleared when the drag starts, so one press starts
		/// at most one DoDragDrop.
		/// </summary>
		private ReportListItem _draggedReportItem;

		/// <summary>
		/// Null when the DataContext is not a ReportFrameViewModel. The drop handlers guard with
		/// VM?, while the chart handlers dereference it inside try/catch.
		/// </summary>
		public ReportFrameViewModel VM => DataContext as ReportFrameViewModel;
		
		public ReportFrame()
		{
			Init();
		}
    
    private void Init()
    {
      this.InitializeComponent();
			// The pulse runs from construction, stops once the chat frame has faded in, and
			// restarts after it fades away.
			PulseCloudiaButton(true);
			// Add handler for ReportData refresh
			Global.EventAggregator.GetEvent<ReportDataRefreshed>().Subscribe(r =>
		  {
				// Only refreshes of a Report replay the pie animations, and only on the first
				// series. UIThread delivery lets the handler touch the chart directly.
				if (r is Report)
				{
					RadPieChart chart = this.FindChildByType<RadPieChart>();
					if (chart != null)
					{
						chart.Series[0].PlayPointAnimations();
						chart.Series[0].PlaySeriesAnimation();
					}
				}
			}, ThreadOption.UIThread);
		}

		private void toolkitchart_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Only the first added item is used. Below the final level, the clicked item's Name
			// selects the next level. At the final level the item stands for a quote, opened by
			// its QuoteID.
			if (e.AddedItems.Count > 0)
			{
        try
				{
					ChartData current = e.AddedItems[0] as ChartData;
					Report chartReport = VM.CurrentReport as Report;
					if (chartReport != null)
					{
					  if (!chartReport.IsFinalLevel)
					  {
						  chartReport.NextLevel(current.Name);
					  }
					  else
					  {
						  if (Global.CurrentSecurity.ViewAllQuotes) // Only download, no modification
						  {
							  // The busy cursor covers the download call and is set back to the
							  // arrow afterwards.
							  this.Cursor = Cursors.AppStarting;
							  Global.Session.DownloadAndOpenQuote(current.QuoteID);
							  UpdateLayout();
							  this.Cursor = Cursors.Arrow;
							}
					  }
				  }
				}
				catch (Exception)
				{
					// Can cause odd behavior if too performance intensive, place in a try/catch
				}
			}
		}

		private void Chart_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// A right click climbs one drill-down level, undoing NextLevel.
			if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
			{
				try
				{
					Report chartReport = VM.CurrentReport as Report;
					chartReport?.UpOneLevel();
				}
				catch (Exception)
				{
					// Can cause odd behavior if too performance intensive, place in a try/catch
				}
			}
		}

		private void ReportListItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
		}

		/// <summary>
		/// Edits a custom report in the same dialog that creates one; after the server has saved it,
		/// the report list is told through CustomReportAction.
		/// </summary>
		private async void EditCustomReport_Click(object sender, RoutedEventArgs e)
		{
			// Goes on only when the clicked element's DataContext is a ReportListItem wrapping a
			// CustomReportViewModel whose definition has an Id. Anything else returns without a
			// message.
			if ((sender as FrameworkElement)?.DataContext is not ReportListItem { Report: CustomReportViewModel report } || report.Definition?.Id is not int reportId)
				return;

			SytaBex.Models.Reports.ReportEditDefinition reportObject;
			try
			{
				// The editable definition is fetched before the dialog opens. A failure posts a
				// notification with the exception text, and no dialog is shown.
				reportObject = await Global.APIClient.Reports.GetForEditing(reportId);
			}
			catch (Exception ex)
			{
				Global.Session.AddNotification(new NotificationMessage("Unable to load custom report", ex.Message, 10));
				return;
			}

			CreateEditCustomReport dlg = new CreateEditCustomReport();
			dlg.Owner = Global.TheMainWindow.ParentOfType<Window>();
			dlg.DataContext = reportObject;
			// The dialog calls this to save. It sends the name, description and query the dialog
			// edited on reportObject, keeps the definition the server returns, and marks the
			// report as needing a refresh. Update exceptions are not caught here. True is returned
			// only after the update finished.
			dlg.SaveAsync = async () =>
			{
				report.Definition = await Global.APIClient.Reports.Update(reportId, new SytaBex.Models.Reports.ReportUpdateRequest
				{
					Name = reportObject.Name,
					Description = reportObject.Description,
					Query = reportObject.Query
				});
				report.NeedsRefresh = true;
				Global.EventAggregator.GetEvent<CustomReportAction>().Publish(new CustomReportAction(CustomReportAction.ActionType.Updated, report));
				return true;
			};
			dlg.ShowDialog();
		}

		private async void DeleteCustomReport_Click(object sender, RoutedEventArgs e)
		{
			if ((sender as FrameworkElement)?.DataContext is not ReportListItem { Report: CustomReportViewModel report } || report.Definition?.Id is not int reportId)
				return;
			// Only an explicit Yes goes on to delete.
			if (MessageBox.Show($"Are you sure you want to delete the report \"{report.Name}\"?", "Delete Report", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
				return;

			try
			{
				// Removed is published only after the server delete succeeds. On failure the list
				// is left unchanged and a notification is shown.
				await Global.APIClient.Reports.Delete(reportId);
				Global.EventAggregator.GetEvent<CustomReportAction>().Publish(new CustomReportAction(CustomReportAction.ActionType.Removed, report));
			}
			catch (Exception ex)
			{
				Global.Session.AddNotification(new NotificationMessage("Unable to delete custom report", ex.Message, 10));
			}
		}

		private void ReportDragHandle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_reportDragStartPoint = e.GetPosition(null);
			_draggedReportItem = (sender as FrameworkElement)?.DataContext as ReportListItem;
			// Marking the preview handled keeps the list underneath from also handling this press.
			e.Handled = true;
		}

		private void ReportDragHandle_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton != MouseButtonState.Pressed || _draggedReportItem == null)
				return;

			Point position = e.GetPosition(null);
			Vector delta = _reportDragStartPoint - position;
			// The drag starts only when movement reaches the system minimum on either axis. For
			// example, with a 4-pixel threshold, moving 3 right and 2 down does nothing.
			if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance &&
				Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
				return;

			var draggedReport = _draggedReportItem;
			// Cleared before DoDragDrop, which blocks until the drop or cancel ends. Otherwise
			// later moves with the button still held would start another drag.
			_draggedReportItem = null;
			DragDrop.DoDragDrop(sender as DependencyObject, draggedReport, DragDropEffects.Move);
			// The indicator is hidden after every drag, whether it was dropped or cancelled.
			HideReportDropIndicator();
			e.Handled = true;
		}

		private void VisibleReportsList_PreviewDragOver(object sender, DragEventArgs e)
		{
			SetReportDragEffect(e);
			ShowReportDropIndicator(sender as ListView, e);
		}

		private void HiddenReportsArea_PreviewDragOver(object sender, DragEventArgs e)
		{
			SetReportDragEffect(e);
			// The indicator follows hiddenReportsList whatever element raised the event inside the
			// hidden area.
			ShowReportDropIndicator(hiddenReportsList, e);
		}

		private void ReportDropArea_DragLeave(object sender, DragEventArgs e)
		{
			// DragLeave also fires when crossing child elements, so the indicator is hidden only
			// when the pointer is outside reportListPanel. For example, (-1, 10) hides it and (5,
			// 10) keeps it.
			if (reportListPanel == null)
				return;

			Point position = e.GetPosition(reportListPanel);
			if (position.X < 0 || position.Y < 0 || position.X > reportListPanel.ActualWidth || position.Y > reportListPanel.ActualHeight)
				HideReportDropIndicator();
		}

		private void VisibleReportsList_Drop(object sender, DragEventArgs e)
		{
			ReportListItem report = GetDraggedReportItem(e);
			if (report == null)
				return;

			// false targets the visible list, at the index under the pointer.
			VM?.MoveReport(report, false, GetDropIndex(sender as ListView, e));
			HideReportDropIndicator();
			e.Handled = true;
		}

		private void HiddenReportsList_Drop(object sender, DragEventArgs e)
		{
			ReportListItem report = GetDraggedReportItem(e);
			if (report == null)
				return;

			VM?.MoveReport(report, true, GetDropIndex(sender as ListView, e));
			HideReportDropIndicator();
			e.Handled = true;
		}

		private void HiddenReportsArea_Drop(object sender, DragEventArgs e)
		{
			ReportListItem report = GetDraggedReportItem(e);
			if (report == null)
				return;

			// A drop on the hidden area outside the list appends the report at the end, index
			// HiddenReports.Count.
			VM?.MoveReport(report, true, VM.HiddenReports.Count);
			HideReportDropIndicator();
			e.Handled = true;
		}

		private void SetReportDragEffect(DragEventArgs e)
		{
			// Only a ReportListItem payload accepts a move. Other data gets the no-drop effect.
			e.Effects = e.Data.GetDataPresent(typeof(ReportListItem)) ? DragDropEffects.Move : DragDropEffects.None;
			e.Handled = true;
		}

		private ReportListItem GetDraggedReportItem(DragEventArgs e)
		{
			return e.Data.GetData(typeof(ReportListItem)) as ReportListItem;
		}

		/// <summary>
		/// Finds the ListViewItem under the pointer and adds one when the pointer is in its lower
		/// half. For an item at index 2 with height 30, y=20 gives 3 and y=10 gives 2. No item
		/// under the pointer, or an unknown container, gives Items.Count, which appends. A null
		/// list gives 0.
		/// </summary>
		private int GetDropIndex(ListView listView, DragEventArgs e)
		{
			if (listView == null)
				return 0;

			DependencyObject source = e.OriginalSource as DependencyObject;
			ListViewItem targetItem = source?.ParentOfType<ListViewItem>();
			if (targetItem == null)
				return listView.Items.Count;

			int targetIndex = listView.ItemContainerGenerator.IndexFromContainer(targetItem);
			if (targetIndex < 0)
				return listView.Items.Count;

			Point relativePoint = e.GetPosition(targetItem);
			if (relativePoint.Y > targetItem.ActualHeight / 2)
				targetIndex++;

			return targetIndex;
		}

		private void ShowReportDropIndicator(ListView listView, DragEventArgs e)
		{
			// Hides the indicator when any needed element is missing or the payload is not a
			// report.
			if (reportDropIndicator == null || reportListPanel == null || listView == null || !e.Data.GetDataPresent(typeof(ReportListItem)))
			{
				HideReportDropIndicator();
				return;
			}

			try
			{
				double y = GetDropIndicatorY(listView, e);
				if (double.IsNaN(y))
				{
					HideReportDropIndicator();
					return;
				}

				TranslateTransform transform = reportDropIndicator.RenderTransform as TranslateTransform;
				if (transform != null)
					transform.Y = Math.Max(0, y - reportDropIndicator.Height / 2);

				reportDropIndicator.Visibility = Visibility.Visible;
			}
			catch
			{
				// A layout error, such as TransformToAncestor on an element outside the panel,
				// hides the indicator rather than ending the drag.
				HideReportDropIndicator();
			}
		}

		/// <summary>
		/// The y value is in reportListPanel coordinates and mirrors GetDropIndex: the top of the
		/// item under the pointer, or its bottom in the lower half. Otherwise it uses the bottom of
		/// the last item's container when one exists. Failing that, it uses the list top plus its
		/// height capped at 24, so a 10-high list gives top+10.
		/// </summary>
		private double GetDropIndicatorY(ListView listView, DragEventArgs e)
		{
			DependencyObject source = e.OriginalSource as DependencyObject;
			ListViewItem targetItem = source?.ParentOfType<ListViewItem>();
			if (targetItem != null && listView.ItemContainerGenerator.IndexFromContainer(targetItem) >= 0)
			{
				Point itemPoint = targetItem.TransformToAncestor(reportListPanel).Transform(new Point(0, 0));
				Point relativePoint = e.GetPosition(targetItem);
				return itemPoint.Y + (relativePoint.Y > targetItem.ActualHeight / 2 ? targetItem.ActualHeight : 0);
			}

			if (listView.Items.Count > 0)
			{
				ListViewItem lastItem = listView.ItemContainerGenerator.ContainerFromIndex(listView.Items.Count - 1) as ListViewItem;
				if (lastItem != null)
				{
					Point itemPoint = lastItem.TransformToAncestor(reportListPanel).Transform(new Point(0, 0));
					return itemPoint.Y + lastItem.ActualHeight;
				}
			}

			Point emptyListPoint = listView.TransformToAncestor(reportListPanel).Transform(new Point(0, 0));
			return emptyListPoint.Y + Math.Min(24, Math.Max(0, listView.ActualHeight));
		}

		private void HideReportDropIndicator()
		{
			if (reportDropIndicator != null)
				reportDropIndicator.Visibility = Visibility.Collapsed;
		}

		private ReportBase GetReportFromListItem(object item)
		{
			// List items can be ReportListItem wrappers or bare ReportBase objects, and both are
			// unwrapped.
			return (item as ReportListItem)?.Report ?? item as ReportBase;
		}

		private void ReportList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      // A Report shows in one host and any other ReportBase in the pie/bar host, so the old item's
      // type decides which host to collapse.
      if (e.RemovedItems.Count > 0)
      {
        ReportBase oldItem = GetReportFromListItem(e.RemovedItems[0]);
        if (oldItem is Report)
						contentReportFrameContainer_Report.Visibility = System.Windows.Visibility.Collapsed;
				else if (oldItem != null)
          contentReportFrameContainer_RadPieAndBar.Visibility = System.Windows.Visibility.Collapsed;
      }

      if (e.AddedItems.Count > 0)
      {
        ReportBase newReportBase = GetReportFromListItem(e.AddedItems[0]);
        Report newReport = newReportBase as Report;
        if (newReport != null)
        {
          contentReportFrameContainer_Report.Content = newReportBase;
          this.contentReportFrameContainer_Report.Visibility = System.Windows.Visibility.Visible;
          // A Report refreshes only when marked as needing it. Other reports refresh on every
          // selection, under an app-wide busy cursor for the call.
          if (newReport.NeedsRefresh)
					  newReport.Refresh();
        }
        else if (newReportBase != null)
          {
          Mouse.OverrideCursor = Cursors.AppStarting;
          contentReportFrameContainer_RadPieAndBar.Content = newReportBase;
          this.contentReportFrameContainer_RadPieAndBar.Visibility = System.Windows.Visibility.Visible;
          newReportBase.Refresh();
          Mouse.OverrideCursor = null;
        }
      }
    }

    private void aiButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // The frame is shown before the fade-in so the animation is visible. On close, the splitter
      // hides at once and the frame collapses only when the fade-out completes.
      if (chatFrame.Visibility == System.Windows.Visibility.Collapsed)
      { 
        chatFrame.Visibility = System.Windows.Visibility.Visible;
        if (this.Resources["FadeInChatFrame"] is Storyboard aniFadeIn)
        {
          // Attached on each opening and removed in the handler, so each run raises it once.
          aniFadeIn.Completed += OnFadeInStoryBoardComplete;
          aniFadeIn.Begin();
        }
        chatFrame.Focus();
      }
      else
      {
        chatGridSplitter.Visibility = System.Windows.Visibility.Collapsed;
        if (this.Resources["FadeAwayChatFrame"] is Storyboard aniFadeAway)
        {
          aniFadeAway.Completed += OnFadeAwayStoryBoardComplete;
          aniFadeAway.Begin();
        }
      }
    }

    private void OnFadeInStoryBoardComplete(object sender, EventArgs e)
    {
      // Unsubscribe to the Completed event
      if (this.Resources["FadeInChatFrame"] is Storyboard aniFadeIn)
      {
        aniFadeIn.Completed -= OnFadeInStoryBoardComplete;
        // The splitter appears only after the fade-in ends, and the pulse stops while the chat is
        // open.
        aniFadeIn.Stop();
        chatGridSplitter.Visibility = System.Windows.Visibility.Visible;
      }
      PulseCloudiaButton(false);
    }
    
    private void OnFadeAwayStoryBoardComplete(object s, EventArgs e)
    {
      chatFrame.Visibility = System.Windows.Visibility.Collapsed;
			if (this.Resources["FadeAwayChatFrame"] is Storyboard aniFadeAway)
			{
				aniFadeAway.Completed -= OnFadeAwayStoryBoardComplete;
				aniFadeAway.Stop();
			}
			PulseCloudiaButton(true);
    }
    
    private void PulseCloudiaButton(bool pulseOn)
    {
			// Storyboards are looked up by key in this control's Resources. A missing key makes
			// the call do nothing.
			if (this.Resources["PulseCloudiaButton"] is Storyboard aniPulse)
			{
				if (pulseOn)
				{
					aniPulse.Begin();
				}
				else
        {
          aniPulse.Stop();
				}
			}
    }

		private void PieChartSelectionBehavior_SelectionChanged(object sender, ChartSelectionChangedEventArgs e)
		{
			var behavior = sender as ChartSelectionBehavior;
			if (behavior == null)
				return;
			var chart = behavior.Chart as RadPieChart;
			if (chart == null)
				return;
			if (chart.Series.Count == 0)
				return;
			// Clears IsSelected on every point of the first series. The first added point then
			// drives the same drill-down or quote-opening path as toolkitchart_SelectionChanged.
			foreach (PieDataPoint dataPoint in chart.Series[0].DataPoints)
			{
				dataPoint.IsSelected = false;
			}

			// Get clicked PieDataPoint item
			if (e.AddedPoints.Count == 0)
				return;
			var current = e.AddedPoints[0];
			try
			{
				ChartData ds = current.DataItem as ChartData;
				Report chartReport = VM.CurrentReport as Report;
				if (chartReport != null)
				{
					if (!chartReport.IsFinalLevel)
						chartReport.NextLevel(ds.Name);
					else
					{
						if (Global.CurrentSecurity.ViewAllQuotes) // Only download, no modification
					  {
							Cursor = Cursors.AppStarting;
							Global.Session.DownloadAndOpenQuote(ds.QuoteID);
							UpdateLayout();
							Cursor = Cursors.Arrow;
					  }
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Same as Chart_MouseDown, without the button check, because this event already fires only
		/// for the right button.
		/// </summary>
		private void pieChart_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Right mouse CLick, so, jump up one level
			try
			{
				Report chartReport = VM.CurrentReport as Report;
				chartReport?.UpOneLevel();
			}
			catch (Exception)
			{
				// Can cause odd behavior if too performance intensive, place in a try/catch
			}
		}

		private void PieSeries_SeriesAnimationCompleted(object sender, EventArgs e)
    {
    }
  }
}
