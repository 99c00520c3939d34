/*
 * Hosts a grid widget whose setup is deferred to the dispatcher at idle priority, then either
 * binds and refreshes the view model taken from resources or, in design mode, fills it with sample
 * quotes. On mouse enter the grid is lifted out of containerGrid into a popup at its current size;
 * mouse leave, lost focus, window deactivation or the popup closing move it back through
 * ReseatPipelineGrid. Each move removes the handlers that trigger it and adds those for the
 * reverse move. Double-clicks and rating changes run commands on the row's view model, and the
 * call sheet button opens a popup over the same quotes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using SytaBex.Models;
using Quoter.CallSheet;
using Quoter.Extensions;
using Telerik.Windows.Controls;

namespace Quoter.DashBoard.Widgets
{
	/// <summary>
	/// Interaction logic for PipelineControl.xaml
	/// </summary>
	public partial class PipelineControl : UserControl
	{
		public PipelineControl()
		{
			// Because of the ApplicationIdle deferral, InitializeComponent and the view model
			// lookup run after the constructor has returned, so nothing built by the XAML exists
			// yet when it returns.
			Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
			{
				InitializeComponent();

				PipelineViewModel vm = Resources["ViewModel"] as PipelineViewModel;
				if (!this.InDesignMode())
				{
					DataContext = vm;
					// Awaiting here frees the dispatcher while quotes load; design mode skips
					// loading entirely.
					await vm.RefreshQuotes();
				}
				else
				{
					vm.Quotes.Add(new PipelineQuoteViewModel()
					{
						QuoteNumber = "Q00001",
						Client = "ABC",
						SalesValue = 12345.33,
						GPValue = 1235.44,
						Created = DateTime.Now,
						Modified = DateTime.Now,
						OptionCount = 1,
						Status = "Draft"
					});
					vm.Quotes.Add(new PipelineQuoteViewModel()
					{
						QuoteNumber = "Q00002",
						Client = "Other client",
						SalesValue = 444.33,
						GPValue = 1235.44,
						Created = DateTime.Now,
						Modified = DateTime.Now,
						OptionCount = 1,
						Status = "Active"
					});
					// Design-time totals are set directly, not derived from the two sample quotes.
					vm.TotalActive = 100;
					vm.TotalDraft = 65;
				}

			}), DispatcherPriority.ApplicationIdle);
		}

		private void OnCallSheet_Click(object sender, RoutedEventArgs e)
		{
			var ctrl = new CallSheetControl();
			// The call sheet is bound to the same Quotes collection object the grid shows.
			ctrl.DataContext = (Resources["ViewModel"] as PipelineViewModel).Quotes;
			var newPop = new System.Windows.Controls.Primitives.Popup();
			newPop.AllowsTransparency = true;
			newPop.Child = ctrl;
			newPop.PlacementTarget = sender as UIElement;
			// With StaysOpen false, a click outside closes the call sheet popup.
			newPop.StaysOpen = false;
			newPop.IsOpen = true;
		}

		/// <summary>
		/// A double-clicked quote row opens the quote; a lead row turns the lead into a new quote.
		/// </summary>
		private void OnGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// A click whose source has some other data context does nothing.
			object item = (e.OriginalSource as FrameworkElement)?.DataContext;
			if (item is PipelineLeadViewModel lead)
				lead.OpenLeadCommand.Execute(null);
			else if (item is PipelineQuoteViewModel quote)
				quote.OpenQuoteCommand.Execute(null);
		}

		/// <summary>
		/// The exit handlers are attached only once the floating popup has opened.
		/// </summary>
		private void Pop_Opened(object sender, EventArgs e)
		{
			(sender as Popup).Closed += Pop_Closed;
			pipelineGrid.MouseLeave += OnPipelineGrid_MouseLeave;
			pipelineGrid.LostFocus += Pipelinegrid_LostFocus;
			Global.TheMainWindow.Deactivated += MainWindow_Deactivated;
			Global.TheMainWindow.LostFocus += MainWindow_LostFocus;
		}

		private void Pop_Closed(object sender, EventArgs e)
		{
			(sender as Popup).Closed -= Pop_Closed;
			(sender as Popup).Opened -= Pop_Opened;
			ReseatPipelineGrid();
		}

		private void MainWindow_LostFocus(object sender, RoutedEventArgs e)
		{
			ReseatPipelineGrid();
		}

		private void MainWindow_Deactivated(object sender, EventArgs e)
		{
			ReseatPipelineGrid();
		}

		private void ReseatPipelineGrid()
		{
			lock (pipelineGrid)
			{
				// This guard makes the several exit events safe to fire together: only the first
				// one moves the grid back, and later calls return here.
				if (pipelineGrid.Parent is not Popup)
					return;

				pipelineGrid.MouseLeave -= OnPipelineGrid_MouseLeave;
				pipelineGrid.LostFocus -= Pipelinegrid_LostFocus;
				Global.TheMainWindow.Deactivated -= MainWindow_Deactivated;
				Global.TheMainWindow.LostFocus -= MainWindow_LostFocus;

				var popPipelineGrid = pipelineGrid.Parent as Popup;
				// The popup must release the grid before containerGrid can take it, since an
				// element has only one logical parent.
				popPipelineGrid.Child = null;
				containerGrid.Children.Add(pipelineGrid);

				// NaN restores auto sizing, undoing the fixed size set on mouse enter.
				pipelineGrid.Width = double.NaN;
				pipelineGrid.Height = double.NaN;
				popPipelineGrid.IsOpen = false;
				popPipelineGrid = null;

				containerGrid.UpdateLayout();

				pipelineGrid.MouseEnter += OnPipelineGrid_MouseEnter;
			}
		}


		/// <summary>
		/// The reverse of ReseatPipelineGrid: the grid leaves containerGrid for a popup laid over it
		/// at its current size, so it can widen past the widget while the mouse is over it.
		/// </summary>
		private void OnPipelineGrid_MouseEnter(object sender, MouseEventArgs e)
		{
			lock (pipelineGrid)
			{
				if (pipelineGrid.Parent is Popup)
					return;

				// ReseatPipelineGrid adds this handler again once the grid is back in place.
				pipelineGrid.MouseEnter -= OnPipelineGrid_MouseEnter;

				// The rendered size is read before removal so the popup starts exactly over the
				// widget's footprint.
				double width = pipelineGrid.ActualWidth;
				double height = pipelineGrid.ActualHeight;
				containerGrid.Children.Remove(pipelineGrid);
				pipelineGrid.Width = width;
				pipelineGrid.Height = height;

				// Relative placement with no offset puts the popup's top-left corner on
				// containerGrid's top-left corner.
				var popPipelineGrid = new Popup
				{
					PlacementTarget = containerGrid,
					Placement = PlacementMode.Relative,
					StaysOpen = true,
					Child = pipelineGrid
				};
				popPipelineGrid.Opened += Pop_Opened;
				popPipelineGrid.IsOpen = true;
			}
		}

		private void Pipelinegrid_LostFocus(object sender, RoutedEventArgs e)
		{
			ReseatPipelineGrid();
		}

		private void OnPipelineGrid_MouseLeave(object sender, MouseEventArgs e)
		{
				ReseatPipelineGrid();
		}

		private void OnPipelineGrid_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
		{
			if (pipelineGrid.Parent is not Popup)
				return;

			// Example: columns of 120, 200 and 80 give 400; against a grid width of 350, tot stays
			// 400, and the popup width is set to 410 and then cleared back to auto.
			double tot = 0;
			foreach (var c in pipelineGrid.Columns)
			{
				tot += c.ActualWidth;
			}

			tot = Math.Max(tot, pipelineGrid.ActualWidth);

			var popPipelineGrid = pipelineGrid.Parent as Popup;

			popPipelineGrid.Width = tot + 10;
			popPipelineGrid.Width = double.NaN;
		}


		private void OnRating_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
		{
			PipelineQuoteViewModel dataContext = sender.GetDataContextObject<PipelineQuoteViewModel>();
			// A change from a null old value, such as the first value given to the control, does
			// not run the command.
			if (dataContext != null && e.OldValue != null)
			{
				dataContext.SetClosurePercentCommand.Execute(null);
			}
		}

		
	}
}
