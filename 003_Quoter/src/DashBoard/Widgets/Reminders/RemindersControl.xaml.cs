/*
 * Code-behind that forwards the two combo box selections to the ReminderWidgetViewModel bound as
 * DataContext. The type box passes all its selected items, while the range box passes only the
 * newly added item.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.DashBoard.Widgets.Reminders
{
    /// <summary>
    /// Interaction logic for RemindersControl.xaml
    /// </summary>
    public partial class RemindersControl : UserControl
    {
        public RemindersControl()
        {
            InitializeComponent();
        }

        private void RadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dataContext = DataContext as ReminderWidgetViewModel;
            dataContext?.SetFilterItems(reminderTypeFilterBox.SelectedItems);
        }

        private void RadComboBoxDateRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dataContext = DataContext as ReminderWidgetViewModel;
            // Exits when no view model is bound or nothing was added, for example when the
            // selection is cleared; only the first added item is used.
            if (dataContext == null || e.AddedItems == null || e.AddedItems.Count == 0) return;

            if (e.AddedItems[0] is ReminderRangeFilterItem dateRange)
                dataContext.SetDateFilter(dateRange);
        }
    }
}
