/*
 * Code-behind for a client list shown in a Telerik tree list view (clientGridView), plus the tabs,
 * panes and context menu around it. It keeps each column's width, order and visibility through a
 * ClientGridColumnPreferencesManager. Preferences are loaded and applied on Loaded. Later user
 * edits schedule a save through a 350 ms DispatcherTimer, and Unloaded saves once more directly.
 * The _applyingColumnPreferences flag is shared by all these paths so that column changes made by
 * the code itself don't re-enter handlers or schedule saves. When the DataContext becomes a
 * ClientMainViewModel, the control gives it delegates for deferring grid refresh, rebuilding the
 * search filter and reading the clients currently in the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeListView;
using Telerik.Windows.Data;
using System.Threading.Tasks;
using SytaBex.ClientAPI;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Threading;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

namespace Quoter.ClientView
{
    /// <summary>
    /// Interaction logic for ClientViewMain.xaml
    /// </summary>
    public partial class ClientViewMain : UserControl
    {
        /// <summary>
        /// Holds the IDisposable returned by DeferRefresh between the view model's
        /// SuspendTreeUpdates and ResumeTreeUpdates calls; the grid refreshes again once it is
        /// disposed.
        /// </summary>
        private IDisposable? _treeRefreshDeferral;
        /// <summary>
        /// The one search filter this control has added, kept so RefreshClientSearchFilter can
        /// remove it before adding a new one.
        /// </summary>
        private FilterDescriptor<ClientViewModel>? _clientSearchFilterDescriptor;
        private readonly ClientGridColumnPreferencesManager _columnPreferencesManager = new ClientGridColumnPreferencesManager();
        private readonly DispatcherTimer _columnPreferencesSaveTimer;
        /// <summary>
        /// Re-entrancy guard, set while the code itself changes columns or options. While it is
        /// true, the property-change, reorder, width and option callbacks return early and
        /// ScheduleSaveColumnPreferences does nothing.
        /// </summary>
        private bool _applyingColumnPreferences;
        /// <summary>
        /// True from a completed OnLoaded until OnUnloaded. It stops a repeated Loaded event from
        /// applying preferences twice, and stops saves from being scheduled before the saved
        /// preferences have been applied.
        /// </summary>
        private bool _columnPreferencesInitialized;

        /// <summary>
        /// The status column is pinned to display index 0 and forced visible. Its saved width is
        /// never restored, and it is left out of ColumnOptions.
        /// </summary>
        private const string StatusColumnKey = "status";
        private const string LogoColumnKey = "logo";
        private const string NameColumnKey = "name";

        /// <summary>
        /// Case-insensitive map from a column's UniqueName to the label shown in the options list
        /// and stored as Header. Columns not listed here fall back to their header text.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> ColumnDisplayNames =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["logo"] = "Logo",
                ["name"] = "Name (required)",
                ["registeredName"] = "Registered Name",
                ["contacts"] = "Contacts",
                ["primaryContact"] = "Primary Contact",
                ["primaryEmail"] = "Primary Email",
                ["primaryPhone"] = "Primary Phone",
                ["assignedTo"] = "Assigned To",
                ["lastQuotedBy"] = "Last Quoted By",
                ["lastQuoted"] = "Last Quoted",
                ["lastActivity"] = "Last Activity",
                ["accountNumber"] = "Account #",
                ["physicalAddress"] = "Physical Address",
                ["registrationNumber"] = "Reg Number",
                ["tags"] = "Tags",
                ["alternativeContact"] = "Alternative Contact",
                ["alternativePhone"] = "Alternative Phone",
                ["alternativeEmail"] = "Alternative Email",
                ["country"] = "Country",
                ["region"] = "Region",
                ["area"] = "Area",
                ["sector"] = "Sector"
            };

        /// <summary>
        /// Bound list with one entry per managed column except status, rebuilt in display order by
        /// RefreshColumnOptions. Each entry gets ApplySavedColumnVisibility as its callback.
        /// </summary>
        public ObservableCollection<ClientGridColumnOption> ColumnOptions { get; } = new ObservableCollection<ClientGridColumnOption>();

        public ClientViewMain()
        {
            InitializeComponent();
            // Debounce: each ScheduleSaveColumnPreferences call restarts this timer. A burst of
            // resizes therefore ends in a single save 350 ms after the last change.
            _columnPreferencesSaveTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(350)
            };
            _columnPreferencesSaveTimer.Tick += OnColumnPreferencesSaveTimerTick;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised more than once for the same control, so preferences are applied
            // and handlers attached only on the first pass after each unload.
            if (_columnPreferencesInitialized)
            {
                return;
            }

            LoadAndApplyColumnPreferences();
            SubscribeToColumnChanges();
            _columnPreferencesInitialized = true;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (!_columnPreferencesInitialized)
            {
                return;
            }

            // Stopping the timer first keeps a pending tick from saving a second time after the
            // direct save below and after the column handlers are detached.
            _columnPreferencesSaveTimer.Stop();
            SaveColumnPreferences();
            UnsubscribeFromColumnChanges();
            _columnPreferencesInitialized = false;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clears the delegates on the outgoing view model so it no longer calls into this
            // control's grid.
            if (e.OldValue is ClientMainViewModel oldVm)
            {
                oldVm.SuspendTreeUpdates = null;
                oldVm.ResumeTreeUpdates = null;
                oldVm.RefreshTreeSearchFilter = null;
                oldVm.GetCurrentViewClients = null;
            }

            if (e.NewValue is ClientMainViewModel vm)
            {
                // DeferRefresh postpones the grid's refresh until the stored deferral is disposed
                // by ResumeTreeUpdates, so a batch of changes to the items is shown in one
                // refresh.
                vm.SuspendTreeUpdates = () => _treeRefreshDeferral = clientGridView.DeferRefresh();
                vm.ResumeTreeUpdates = () => {
                    _treeRefreshDeferral?.Dispose();
                    _treeRefreshDeferral = null;
                };
                vm.RefreshTreeSearchFilter = RefreshClientSearchFilter;
                vm.GetCurrentViewClients = GetCurrentViewClients;

                // Trigger initial setup
                vm.IsVisibleChanged.Execute(true);
            }

            // ShowLogos lives on the view model, so a new view model needs the logo option's
            // current state pushed to it. Before loading completes ColumnOptions is empty, so this
            // only runs afterwards.
            if (_columnPreferencesInitialized)
            {
                ApplyLogoColumnPreference();
            }
        }

        /// <summary>
        /// Order matters. First each saved width and visibility is applied, then the saved order,
        /// then status is re-pinned, then the hierarchy index is worked out from the final order,
        /// and last the options list is rebuilt from the final state. Columns with no saved entry
        /// keep their XAML defaults but still take part in the reordering.
        /// </summary>
        private void LoadAndApplyColumnPreferences()
        {
            _applyingColumnPreferences = true;

            try
            {
                var savedPreferences = _columnPreferencesManager.Load()
                    .ToDictionary(p => p.Key, StringComparer.OrdinalIgnoreCase);
                var columns = GetManagedColumns().ToList();

                foreach (var column in columns)
                {
                    if (!savedPreferences.TryGetValue(column.UniqueName, out var preference))
                    {
                        continue;
                    }

                    // The status column's saved width is ignored; only other columns get their
                    // width restored.
                    if (!string.Equals(column.UniqueName, StatusColumnKey, StringComparison.OrdinalIgnoreCase))
                    {
                        ApplySavedWidth(column, preference);
                    }

                    // Status and name cannot be hidden, so a saved IsVisible of false for either
                    // is overridden here.
                    var isVisible = preference.IsVisible;
                    if (string.Equals(column.UniqueName, StatusColumnKey, StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(column.UniqueName, NameColumnKey, StringComparison.OrdinalIgnoreCase))
                    {
                        isVisible = true;
                    }

                    SetColumnVisibility(column, isVisible);
                }

                ApplySavedColumnOrder(columns, savedPreferences);
                EnsureStatusColumnPosition();
                UpdateHierarchyColumnIndex();
                RefreshColumnOptions();
            }
            finally
            {
                _applyingColumnPreferences = false;
            }
        }

        /// <summary>
        /// Restores a width only when the saved value is finite and above zero and the unit name
        /// parses as a GridViewLengthUnitType. It parses the ToString output written by
        /// SaveColumnPreferences. A value of 0 or NaN, or an unknown unit name, leaves the XAML
        /// width as it is.
        /// </summary>
        private static void ApplySavedWidth(GridViewColumn column, ClientGridColumnPreferenceEntry preference)
        {
            if (!(preference.WidthValue > 0 && !double.IsNaN(preference.WidthValue) && !double.IsInfinity(preference.WidthValue)))
            {
                return;
            }

            if (!Enum.TryParse(preference.WidthUnitType, out GridViewLengthUnitType unitType))
            {
                return;
            }

            column.Width = new GridViewLength(preference.WidthValue, unitType);
        }

        /// <summary>
        /// Sorts the columns and then assigns display indices 0..n-1. Status sorts first
        /// (int.MinValue). Other columns use their saved DisplayOrder, or their current
        /// DisplayIndex if nothing was saved, and ties fall back to the current index. Example:
        /// status, then saved contacts=1, unsaved logo at index 2 and saved name=3 gives 0,1,2,3.
        /// Gaps in saved orders, such as 1,5,9, also collapse to consecutive indices.
        /// </summary>
        private static void ApplySavedColumnOrder(
            IReadOnlyCollection<GridViewColumn> columns,
            IReadOnlyDictionary<string, ClientGridColumnPreferenceEntry> savedPreferences)
        {
            // ToDictionary throws if two managed columns share a UniqueName ignoring case, so
            // unique names are a precondition here.
            var defaultOrder = columns.ToDictionary(c => c.UniqueName, c => c.DisplayIndex, StringComparer.OrdinalIgnoreCase);

            var orderedColumns = columns
                .OrderBy(c => string.Equals(c.UniqueName, StatusColumnKey, StringComparison.OrdinalIgnoreCase)
                    ? int.MinValue
                    : (savedPreferences.TryGetValue(c.UniqueName, out var preference)
                        ? preference.DisplayOrder
                        : defaultOrder[c.UniqueName]))
                .ThenBy(c => defaultOrder[c.UniqueName])
                .ToList();

            // Only indices that differ are written. The caller holds the guard flag, so any
            // reorder notification raised here returns early.
            for (var i = 0; i < orderedColumns.Count; i++)
            {
                if (orderedColumns[i].DisplayIndex != i)
                {
                    orderedColumns[i].DisplayIndex = i;
                }
            }
        }

        /// <summary>
        /// Pushes the logo option's current visibility to the view model under the guard. It does
        /// nothing until ColumnOptions has been built and a logo column exists.
        /// </summary>
        private void ApplyLogoColumnPreference()
        {
            var option = ColumnOptions.FirstOrDefault(o => string.Equals(o.Key, LogoColumnKey, StringComparison.OrdinalIgnoreCase));
            var column = GetColumn(LogoColumnKey);

            if (option == null || column == null)
            {
                return;
            }

            _applyingColumnPreferences = true;

            try
            {
                SetColumnVisibility(column, option.IsVisible);
                UpdateHierarchyColumnIndex();
            }
            finally
            {
                _applyingColumnPreferences = false;
            }
        }

        /// <summary>
        /// Callback from a ClientGridColumnOption when the user toggles it. A request to hide a
        /// non-hideable column, which is only name, is undone by setting the option back to visible
        /// under the guard. In that case no column changes and nothing is saved.
        /// </summary>
        private void ApplySavedColumnVisibility(ClientGridColumnOption option)
        {
            if (_applyingColumnPreferences)
            {
                return;
            }

            var column = GetColumn(option.Key);
            if (column == null)
            {
                return;
            }

            if (!option.CanHide && !option.IsVisible)
            {
                _applyingColumnPreferences = true;

                try
                {
                    option.IsVisible = true;
                }
                finally
                {
                    _applyingColumnPreferences = false;
                }

                return;
            }

            // A real change is applied to the column, the hierarchy column is recomputed because
            // visible positions shifted, and a debounced save is queued.
            SetColumnVisibility(column, option.IsVisible);
            UpdateHierarchyColumnIndex();
            ScheduleSaveColumnPreferences();
        }

        /// <summary>
        /// The logo column's visibility goes to the view model's ShowLogos rather than the column.
        /// Without a ClientMainViewModel it falls back to setting the column directly like any
        /// other column.
        /// </summary>
        private void SetColumnVisibility(GridViewColumn column, bool isVisible)
        {
            if (string.Equals(column.UniqueName, LogoColumnKey, StringComparison.OrdinalIgnoreCase) &&
                DataContext is ClientMainViewModel vm)
            {
                vm.ShowLogos = isVisible;
            }
            else
            {
                column.IsVisible = isVisible;
            }
        }

        /// <summary>
        /// After a user drag, status is put back at index 0, the hierarchy index is recalculated
        /// and the options list is rebuilt, all under the guard. The save is scheduled only after
        /// the flag is cleared, because ScheduleSaveColumnPreferences refuses to run while it is
        /// set.
        /// </summary>
        private void OnClientGridColumnReordered(object? sender, GridViewColumnEventArgs e)
        {
            if (_applyingColumnPreferences)
            {
                return;
            }

            _applyingColumnPreferences = true;

            try
            {
                EnsureStatusColumnPosition();
                UpdateHierarchyColumnIndex();
                RefreshColumnOptions();
            }
            finally
            {
                _applyingColumnPreferences = false;
            }

            ScheduleSaveColumnPreferences();
        }

        /// <summary>
        /// Resizes need no other adjustment, only a debounced save; resizes made while preferences
        /// are being applied are skipped.
        /// </summary>
        private void OnClientGridColumnWidthChanged(object? sender, ColumnWidthChangedEventArgs e)
        {
            if (_applyingColumnPreferences)
            {
                return;
            }

            ScheduleSaveColumnPreferences();
        }

        /// <summary>
        /// Only IsVisible changes on a managed column are handled. The matching option is synced
        /// and the hierarchy index is updated under the guard, so the option's callback does not
        /// apply the same change back to the column.
        /// </summary>
        private void OnClientGridColumnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (_applyingColumnPreferences || !string.Equals(e.PropertyName, nameof(GridViewColumn.IsVisible), StringComparison.Ordinal))
            {
                return;
            }

            if (sender is not GridViewColumn column)
            {
                return;
            }

            var option = ColumnOptions.FirstOrDefault(o => string.Equals(o.Key, column.UniqueName, StringComparison.OrdinalIgnoreCase));

            _applyingColumnPreferences = true;
            try
            {
                if (option != null)
                {
                    option.IsVisible = column.IsVisible;
                }

                UpdateHierarchyColumnIndex();
            }
            finally
            {
                _applyingColumnPreferences = false;
            }

            // Called after the guard is cleared so the save is actually queued.
            ScheduleSaveColumnPreferences();
        }

        private void EnsureStatusColumnPosition()
        {
            var statusColumn = GetColumn(StatusColumnKey);
            if (statusColumn != null && statusColumn.DisplayIndex != 0)
            {
                statusColumn.DisplayIndex = 0;
            }
        }

        /// <summary>
        /// HierarchyColumnIndex counts only visible columns, so name's position is its place among
        /// visible managed columns sorted by DisplayIndex. Example: status 0, logo 1, name 2 with
        /// logo hidden gives index 1. If name is hidden, IndexOf returns -1 and Math.Max turns it
        /// into 0.
        /// </summary>
        private void UpdateHierarchyColumnIndex()
        {
            var nameColumn = GetColumn(NameColumnKey);
            if (nameColumn == null)
            {
                return;
            }

            var orderedVisibleColumns = GetManagedColumns()
                .Where(c => c.IsVisible)
                .OrderBy(c => c.DisplayIndex)
                .ToList();

            var nameIndex = orderedVisibleColumns.IndexOf(nameColumn);
            clientGridView.HierarchyColumnIndex = Math.Max(0, nameIndex);
        }

        /// <summary>
        /// Builds a fresh option for each managed column except status, in current display order.
        /// Only name gets CanHide false, along with a reason text for the UI.
        /// </summary>
        private void RefreshColumnOptions()
        {
            ColumnOptions.Clear();

            foreach (var column in GetManagedColumns()
                .Where(c => !string.Equals(c.UniqueName, StatusColumnKey, StringComparison.OrdinalIgnoreCase))
                .OrderBy(c => c.DisplayIndex))
            {
                // Label lookup: the mapped display name, then the header text, then the UniqueName
                // itself when the header is null.
                var displayName = ColumnDisplayNames.TryGetValue(column.UniqueName, out var mapped)
                    ? mapped
                    : column.Header?.ToString() ?? column.UniqueName;

                var canHide = !string.Equals(column.UniqueName, NameColumnKey, StringComparison.OrdinalIgnoreCase);
                var hiddenReason = canHide ? null : "The client name column is required.";

                ColumnOptions.Add(new ClientGridColumnOption(
                    column.UniqueName,
                    displayName,
                    column.IsVisible,
                    canHide,
                    hiddenReason,
                    ApplySavedColumnVisibility));
            }
        }

        /// <summary>
        /// Only columns with a non-blank UniqueName are managed: loaded, saved, ordered, listed and
        /// counted for the hierarchy index. Other columns are ignored everywhere.
        /// </summary>
        private IEnumerable<GridViewColumn> GetManagedColumns()
        {
            return clientGridView.Columns
                .Cast<GridViewColumn>()
                .Where(c => !string.IsNullOrWhiteSpace(c.UniqueName));
        }

        private GridViewColumn? GetColumn(string key)
        {
            return GetManagedColumns().FirstOrDefault(c => string.Equals(c.UniqueName, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Attached once in OnLoaded and detached in OnUnloaded for the columns present at those
        /// times.
        /// </summary>
        private void SubscribeToColumnChanges()
        {
            foreach (var column in GetManagedColumns())
            {
                column.PropertyChanged += OnClientGridColumnPropertyChanged;
            }
        }

        private void UnsubscribeFromColumnChanges()
        {
            foreach (var column in GetManagedColumns())
            {
                column.PropertyChanged -= OnClientGridColumnPropertyChanged;
            }
        }

        /// <summary>
        /// Does nothing before preferences are loaded or while the code is applying changes. Stop
        /// followed by Start restarts the 350 ms countdown.
        /// </summary>
        private void ScheduleSaveColumnPreferences()
        {
            if (!_columnPreferencesInitialized || _applyingColumnPreferences)
            {
                return;
            }

            _columnPreferencesSaveTimer.Stop();
            _columnPreferencesSaveTimer.Start();
        }

        /// <summary>
        /// Stopping on the first tick makes the timer one-shot, so one scheduled burst leads to
        /// exactly one save.
        /// </summary>
        private void OnColumnPreferencesSaveTimerTick(object? sender, EventArgs e)
        {
            _columnPreferencesSaveTimer.Stop();
            SaveColumnPreferences();
        }

        /// <summary>
        /// Writes every managed column, including hidden ones and status, with the same UTC
        /// timestamp. Header is the mapped name or the header text, and may be null.
        /// </summary>
        private void SaveColumnPreferences()
        {
            var modified = DateTime.UtcNow;
            var entries = GetManagedColumns()
                .Select(column => new ClientGridColumnPreferenceEntry
                {
                    Key = column.UniqueName,
                    Header = ColumnDisplayNames.TryGetValue(column.UniqueName, out var mapped)
                        ? mapped
                        : column.Header?.ToString(),
                    DisplayOrder = column.DisplayIndex,
                    IsVisible = column.IsVisible,
                    WidthValue = column.Width.Value,
                    WidthUnitType = column.Width.UnitType.ToString(),
                    Modified = modified
                })
                .ToList();

            _columnPreferencesManager.Save(entries);
        }

        /// <summary>
        /// The previous descriptor is always removed first. A new one is added only when the search
        /// text is not blank, so clearing the search shows all rows. The descriptor doesn't compare
        /// text itself; it keeps clients whose SearchVisibility is Visible.
        /// </summary>
        private void RefreshClientSearchFilter()
        {
            if (_clientSearchFilterDescriptor != null)
            {
                clientGridView.FilterDescriptors.Remove(_clientSearchFilterDescriptor);
                _clientSearchFilterDescriptor = null;
            }

            if (DataContext is not ClientMainViewModel vm || string.IsNullOrWhiteSpace(vm.ClientSearchText))
            {
                return;
            }

            _clientSearchFilterDescriptor = new FilterDescriptor<ClientViewModel>
            {
                FilteringExpression = client => client.SearchVisibility == System.Windows.Visibility.Visible
            };

            clientGridView.FilterDescriptors.Add(_clientSearchFilterDescriptor);
        }

        /// <summary>
        /// Reads the grid's Items, which reflect its current filtering, and ToList takes a snapshot
        /// so the caller isn't affected by later grid changes.
        /// </summary>
        private IEnumerable<ClientViewModel> GetCurrentViewClients()
        {
            return clientGridView.Items.OfType<ClientViewModel>().ToList();
        }

        /// <summary>
        /// Forwards the new IsVisible value to the view model's command, the same command that
        /// DataContextChanged runs with true.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is ClientMainViewModel vm)
            {
                vm.IsVisibleChanged.Execute(e.NewValue);
            }
        }

        /// <summary>
        /// Sends wheel scrolling to the ScrollViewer of the enclosing RadLayoutControl, unless the
        /// event is already handled or comes from a combo box or multi-line text box that scrolls
        /// itself.
        /// </summary>
        private void RadLayoutControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            // Multi-line text boxes and comboboxes handle their own scrolling
            if (e.Source is TextBox { AcceptsReturn: true } || e.Source is ComboBox || e.Source is RadComboBox)
            {
                return;
            }

            if (e.OriginalSource is FrameworkElement originalSource)
            {
                var comboBox = originalSource.ParentOfType<ComboBox>();
                if (comboBox != null)
                {
                    // Let the ComboBox handle its own scrolling
                    return;
                }

                var radComboBox = originalSource.ParentOfType<RadComboBox>();
                if (radComboBox != null)
                {
                    // Let the ComboBox handle its own scrolling
                    return;
                }

                var textBox = originalSource.ParentOfType<TextBox>();
                if (textBox is { AcceptsReturn: true })
                {
                    return;
                }
            }


            var layoutControl = (RadLayoutControl)sender;

            // With no enclosing RadLayoutControl, or no ScrollViewer inside it, the event is left
            // unhandled so normal scrolling applies.
            var parent = layoutControl.TryFindParent<RadLayoutControl>();
            if (parent == null)
            {
                return;
            }

            var scrollViewer = parent.FindChildByType<ScrollViewer>();

            if (scrollViewer == null)
            {
                return;
            }

            // Invert the delta for intuitive scrolling
            double delta = e.Delta;

            double scrollSpeed = 1;
            // One notch up gives a Delta of +120, so with speed 1 the offset drops by 120 and the
            // view moves up; scrolling down raises it.
            var newOffset = scrollViewer.VerticalOffset - (delta * scrollSpeed);
            scrollViewer.ScrollToVerticalOffset(newOffset);

            // Marking the event handled stops the inner layout control from scrolling as well.
            e.Handled = true;
        }

        private void OnHistoryPane_ContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TriggerReloadOfLists();
        }

        private void OnHistoryTab_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TriggerReloadOfLists();
        }

        private void OnQuotePane_ContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TriggerReloadOfLists();
        }

        private void OnQuotePane_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TriggerReloadOfLists();
        }

        private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TriggerReloadOfLists();
        }

        /// <summary>
        /// Reloads the list of whichever of the quotes, history and memos tabs is selected. Tab
        /// state can only be read on the UI thread, so calls from other threads are re-run there
        /// synchronously through Dispatcher.Invoke.
        /// </summary>
        private void TriggerReloadOfLists()
        {
            if (Thread.CurrentThread != System.Windows.Application.Current.Dispatcher.Thread)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => TriggerReloadOfLists());
                return;
            }

            // Events can fire before the control is loaded; nothing is loaded until then.
            if (!IsLoaded)
            {
                return;
            }

            if (quotesTab.IsSelected)
            {
                if (quotesTab.DataContext is ClientViewModel vm)
                {
                    // Each load runs on the thread pool and the task is discarded, so the UI event
                    // returns at once. Every triggering event starts a new load.
                    _ = System.Threading.Tasks.Task.Run(async () =>
                    {
                        await vm.LoadQuotes();
                    });
                }
            }

            if (clientHistoryTab.IsSelected)
            {
                if (clientHistoryTab.DataContext is ClientViewModel vm)
                {
                    _ = System.Threading.Tasks.Task.Run(async () =>
                    {
                        await vm.LoadHistory();
                    });
                }
            }

            if (clientMemosTab.IsSelected)
            {
                if (clientMemosTab.DataContext is ClientViewModel vm)
                {
                    _ = System.Threading.Tasks.Task.Run(async () =>
                    {
                        await vm.LoadMemos();
                    });
                }
            }

        }

        private void OnMemosTab_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TriggerReloadOfLists();
        }

        private void OnMemosPane_ContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TriggerReloadOfLists();
        }

        private void OnTab_Selected(object sender, RoutedEventArgs e)
        {
            TriggerReloadOfLists();
        }

        /// <summary>
        /// Sends the grid's current multi-selection to the view model. It passes null if the sender
        /// is not a RadTreeListView.
        /// </summary>
        private void OnClientList_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (DataContext is ClientMainViewModel vm)
            {
                vm.SetSelectedClientsList(
                    (sender as RadTreeListView)
                    ?.SelectedItems
                    ?.Cast<ClientViewModel>()
                    );
            }
        }

        /// <summary>
        /// Clicking a tag on a card toggles the view model's tag label visibility between Visible
        /// and Collapsed.
        /// </summary>
        private void OnCardTag_LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is ClientMainViewModel vm)
            {
                vm.TagLabelVisibility = vm.TagLabelVisibility == System.Windows.Visibility.Visible
                    ? System.Windows.Visibility.Collapsed
                    : System.Windows.Visibility.Visible;
            }
        }

        private void OnMemoFilterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is ClientMainViewModel vm)
            {
                var selected = (sender as RadComboBox)?.SelectedItems
                    ?.Cast<string>();
                // A null selection becomes an empty list, so the view model never gets null here.
                vm.SelectedMemoTypesFilter = selected != null ? selected.ToList() : new List<string>();
            }
        }

        /// <summary>
        /// Sets up the menu for the clicked row. A client with idClient 0 gets none of the archive,
        /// restore or delete actions. Archive needs a client that is neither archived nor deleted,
        /// restore needs one that is archived or deleted, and delete needs one that is not deleted.
        /// All of them need CanManageClients. Delete is only disabled, while the others are also
        /// collapsed.
        /// </summary>
        private void OnClientGridContextMenuOpening(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as RadContextMenu;
            var row = contextMenu?.GetClickedElement<TreeListViewRow>();
            if (row?.DataContext is ClientViewModel client)
            {
                var canManageClients = DataContext is ClientMainViewModel vm && vm.CanManageClients;
                var clientExists = client.idClient != 0;
                archiveClientMenuItem.IsEnabled = clientExists
                    && canManageClients
                    && !client.Archived
                    && !client.Deleted;
                archiveClientMenuItem.Visibility = archiveClientMenuItem.IsEnabled
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                restoreClientMenuItem.IsEnabled = clientExists
                    && canManageClients
                    && (client.Archived || client.Deleted);
                restoreClientMenuItem.Visibility = restoreClientMenuItem.IsEnabled
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                deleteClientMenuItem.IsEnabled = clientExists
                    && canManageClients
                    && !client.Deleted;

                removeParentMenuItem.IsEnabled = client.HasParent
                    && canManageClients;
                removeParentMenuItem.Visibility = removeParentMenuItem.IsEnabled
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            else
            {
                // A right-click outside a client row marks the opening as handled, which
                // RadContextMenu treats as cancelling it.
                e.Handled = true;
            }
        }

        /// <summary>
        /// The client is found again from the row the menu was opened on, and the command's
        /// CanExecute is checked before running it.
        /// </summary>
        private void OnArchiveClient_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadMenuItem menuItem)
            {
                var contextMenu = menuItem.ParentOfType<RadContextMenu>();
                var row = contextMenu?.GetClickedElement<TreeListViewRow>();
                if (row?.DataContext is ClientViewModel client && DataContext is ClientMainViewModel vm)
                {
                    if (vm.ArchiveClientCommand.CanExecute(client))
                    {
                        vm.ArchiveClientCommand.Execute(client);
                    }
                }
            }
        }

        private void OnDeleteClient_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadMenuItem menuItem)
            {
                var contextMenu = menuItem.ParentOfType<RadContextMenu>();
                var row = contextMenu?.GetClickedElement<TreeListViewRow>();
                if (row?.DataContext is ClientViewModel client && DataContext is ClientMainViewModel vm)
                {
                    if (vm.DeleteClientCommand.CanExecute(client))
                    {
                        vm.DeleteClientCommand.Execute(client);
                    }
                }
            }
        }

        private void OnRestoreClient_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadMenuItem menuItem)
            {
                var contextMenu = menuItem.ParentOfType<RadContextMenu>();
                var row = contextMenu?.GetClickedElement<TreeListViewRow>();
                if (row?.DataContext is ClientViewModel client && DataContext is ClientMainViewModel vm)
                {
                    if (vm.RestoreClientCommand.CanExecute(client))
                    {
                        vm.RestoreClientCommand.Execute(client);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other menu actions, this one checks CanManageClients directly and calls a
        /// view-model method rather than a command.
        /// </summary>
        private void OnRemoveParent_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadMenuItem menuItem)
            {
                var contextMenu = menuItem.ParentOfType<RadContextMenu>();
                var row = contextMenu?.GetClickedElement<TreeListViewRow>();
                if (row?.DataContext is ClientViewModel client && DataContext is ClientMainViewModel vm && vm.CanManageClients)
                {
                    vm.RemoveParentForClient(client);
                }
            }
        }
    }
}
