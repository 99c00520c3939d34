using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using NLog;
using Prism.Events;
using SytaBex.Models;

namespace Quoter.DashBoard.Widgets.Reminders
{
    /// <summary>
    /// The reminders widget: the current user's reminders, filtered by the reminder types picked
    /// in the type box and by the date range picked in the range box.
    /// </summary>
    public class ReminderWidgetViewModel : ViewModel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private List<ReminderViewModel> _allReminders = new List<ReminderViewModel>();
        private HashSet<ReminderType> _typeFilter = new HashSet<ReminderType>();
        private ReminderRangeFilterItem _dateFilter;
        // Dropped at logout, so a closed dashboard's widget loads no more reminders.
        private readonly List<SubscriptionToken> _subscriptionTokens = new List<SubscriptionToken>();

        private ObservableCollection<ReminderViewModel> _Reminders = new ObservableCollection<ReminderViewModel>();
        public ObservableCollection<ReminderViewModel> Reminders
        {
            get => _Reminders;
            set => SetValue(ref _Reminders, value);
        }

        public ReminderWidgetViewModel()
        {
            _ = LoadReminders();
            // Passing false keeps only a weak reference, so the subscription does not hold the
            // widget alive.
            _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.DashboardRefresh>().Subscribe(async r => await LoadReminders(),
                ThreadOption.BackgroundThread, false,
                r => r == Events.DashboardRefresh.RefreshItem.All || r == Events.DashboardRefresh.RefreshItem.Reminders));
            _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.UserLogoutEvent>().Subscribe(OnUserLogout));
        }

        private void OnUserLogout()
        {
            foreach (var token in _subscriptionTokens) token.Dispose();
            _subscriptionTokens.Clear();
        }

        internal async Task LoadReminders()
        {
            try
            {
                IEnumerable<Memo> memos = await Global.APIClient.Memos.GetAllRemindersForCurrentUser();
                _allReminders = (memos ?? Enumerable.Empty<Memo>())
                    .OrderBy(m => m.ReminderDate)
                    .Select(m => new ReminderViewModel(m))
                    .ToList();
                Application.Current?.Dispatcher.Invoke(ApplyFilters);
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Unable to load reminders");
            }
        }

        /// <summary>
        /// The selected reminder types; no selection shows every type.
        /// </summary>
        internal void SetFilterItems(IEnumerable selectedItems)
        {
            _typeFilter = new HashSet<ReminderType>((selectedItems ?? Array.Empty<object>()).OfType<ReminderType>());
            ApplyFilters();
        }

        /// <summary>
        /// Shows reminders due up to Days days from today, overdue ones included; Days of 0 or less
        /// shows all.
        /// </summary>
        internal void SetDateFilter(ReminderRangeFilterItem dateRange)
        {
            _dateFilter = dateRange;
            ApplyFilters();
        }

        private void ApplyFilters()
        {
            DateTime? lastDate = _dateFilter != null && _dateFilter.Days > 0
                ? DateTime.Today.AddDays(_dateFilter.Days + 1)
                : null;

            Reminders = new ObservableCollection<ReminderViewModel>(_allReminders.Where(r =>
                (_typeFilter.Count == 0 || _typeFilter.Contains(r.ReminderType))
                && (lastDate == null || (r.ReminderDate.HasValue && r.ReminderDate.Value < lastDate.Value))));
        }
    }
}
