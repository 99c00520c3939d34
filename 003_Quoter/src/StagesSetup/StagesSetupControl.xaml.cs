/*
 * Code-behind for the stages grid: adds default stages to the bound StageSetupViewModel, stops
 * group rows from expanding or collapsing, and commits the row being edited when focus leaves the
 * grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Quoter.StagesSetup
{
	public partial class StagesSetupControl : UserControl
	{
		public StagesSetupControl()
		{
			InitializeComponent();
		}

		private void OnAddStage_Click(object sender, RoutedEventArgs e)
		{
			// A new stage takes StageViewModel()'s defaults; its unassigned status must be changed
			// before the package editor saves.
			(DataContext as StageSetupViewModel)?.Stages.Add(new StageViewModel());
		}

		private void OnGroupRowIsExpandedChanging(object sender, GroupRowCancelEventArgs e)
		{
			e.Cancel = true;
		}

		private void gridStages_LostFocus(object sender, RoutedEventArgs o)
		{
			// An edit is committed only when a row is in edit mode and the event did not come from
			// the grid itself, a drop-down button, a checkbox or any part of a slider; in every
			// case the event is marked handled.
			if (!(o.OriginalSource is RadGridView) &&
				!(o.OriginalSource is RadDropDownButton) &&
				!(o.OriginalSource is CheckBox) &&
				!(o.OriginalSource is ContentControl tc && tc.TemplatedParent is RadSlider) &&
				!IsChildOfRadSlider(o.OriginalSource as DependencyObject) &&
				o.Source is RadGridView grid && grid.RowInEditMode != null)
			{
				grid.RowInEditMode.CommitEdit();
				o.Handled = true;
			}
			else
			{
				o.Handled = true;
			}
		}

		// Helper method to check if element is inside a RadSlider
		static bool IsChildOfRadSlider(DependencyObject element)
		{
			// Walks up the visual parents until a RadSlider is found or the root is passed, so a
			// null element gives false.
			while (element != null)
			{
				if (element is RadSlider)
					return true;

				element = VisualTreeHelper.GetParent(element);
			}
			return false;
		}
	}
}
