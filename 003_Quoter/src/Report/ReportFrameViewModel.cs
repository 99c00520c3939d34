/*
 * Runs the reports screen. The constructor builds a fixed list of built-in report layouts. Once
 * the package has loaded, it fetches report definitions from the server, pairs them with those
 * layouts or wraps them as grid or custom reports, and splits the result into visible and hidden
 * lists ordered by saved favourites and sort positions. Picking an item in either list sets
 * CurrentReport, which stamps the date range on the report, rebuilds the breadcrumbs and refreshes
 * it when needed. Event-aggregator subscriptions route package loading, custom report edits,
 * ribbon export/refresh requests and logout into these methods. A lock-guarded nested cache holds
 * the definitions shared by all of this.
 */
#nullable enable

using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;

using CommonExtensions;

using Prism.Commands;
using Prism.Events;

using Quoter.Events;
using Quoter.Report.RadReports.CustomReport;

using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models.Reports;

namespace Quoter.Report;

public class ReportFrameViewModel : ViewModel
{
  /// <summary>
  /// Loaded after each definition fetch; applied to every list item in RebuildReportItems and
  /// written back in SaveAndRefreshReportPreferences.
  /// </summary>
  private readonly ReportPreferencesManager _reportPreferences = new();
  /// <summary>
  /// Master list with one item per ReportBase in Reports. VisibleReports and HiddenReports are
  /// ordered copies of it, refilled by RefreshReportCollections.
  /// </summary>
  private readonly List<ReportListItem> _reportItems = [];
  /// <summary>
  /// Created once by CreateReports and reused on every package load; a layout only reaches Reports
  /// when a built-in definition with its name exists.
  /// </summary>
  private readonly List<ReportBase> _builtInReportLayouts = [];
  private readonly ReportDefinitionCache _reportDefinitions = new();
  /// <summary>
  /// True while the bound lists are cleared and refilled, so selection changes the list controls
  /// raise meanwhile do not change CurrentReport.
  /// </summary>
  private bool _refreshingReportCollections;
  /// <summary>
  /// Re-entrancy guard shared by the two selection setters and SyncSelectedReportItems, so each can
  /// set the others without bouncing back.
  /// </summary>
  private bool _updatingSelection;
  /// <summary>
  /// An int so Interlocked.Exchange can use it: 1 while a Server Event Log export runs, 0
  /// otherwise.
  /// </summary>
  private int _serverEventLogRunning;
  private DateTime _DateFrom;
  private DateTime _DateTo;
  private bool _HiddenReportsExpanded;
  private ReportListItem? _SelectedVisibleReportItem;
  private ReportListItem? _SelectedHiddenReportItem;
  private ReportBase? _CurrentReport;
  private ICommand? _ExportToCSVCommand;
  private ICommand? _ExportToExcelCommand;
  private DelegateCommand? _ServerEventLogCommand;
  private ICommand? _RefreshReportCommand;
  // Dropped at logout: this view model lives as long as its main window, which closes then.
  private readonly List<SubscriptionToken> _subscriptionTokens = [];

  /// <summary>
  /// Typed as object, but only its ReportBase entries become list items.
  /// </summary>
  public ObservableCollection<object> Reports { get; } = [];
  public ObservableCollection<ReportListItem> VisibleReports { get; } = [];
  public ObservableCollection<ReportListItem> HiddenReports { get; } = [];
  public ObservableCollection<ReportLevelCrumb> Crumbs { get; } = [];

  /// <summary>
  /// CreateReports must run before any definitions are applied, because ApplyReportDefinitions
  /// matches definitions against _builtInReportLayouts.
  /// </summary>
  public ReportFrameViewModel()
  {
    CreateReports();
    DateFilterRadioChanged("Past Month");

    // The filter arguments send the Start and Completed states of the same event to different
    // handlers; false asks Prism for a weak subscriber reference.
    _subscriptionTokens.Add(Global.EventAggregator
      .GetEvent<PackageLoadEvent>()
      .Subscribe(_ => OnPackageLoadStarted(),
        ThreadOption.UIThread,
        false, a => a.State == PackageLoadEvent.PackageLoadState.Start));

    _subscriptionTokens.Add(Global.EventAggregator
      .GetEvent<PackageLoadEvent>()
      .Subscribe(_ => OnPackageFullyLoaded(), ThreadOption.UIThread,
        false, a => a.State == PackageLoadEvent.PackageLoadState.Completed));

    _subscriptionTokens.Add(Global.EventAggregator
      .GetEvent<CustomReportAction>()
      .Subscribe(a => RemoveReport(a.Report), ThreadOption.UIThread,
        false, a => a.Type == CustomReportAction.ActionType.Removed));

    _subscriptionTokens.Add(Global.EventAggregator
      .GetEvent<CustomReportAction>()
      .Subscribe(a => UpdateReport(a.Report), ThreadOption.UIThread,
        false, a => a.Type == CustomReportAction.ActionType.Updated));

    // The ribbon's Export and Refresh buttons.
    _subscriptionTokens.Add(Global.EventAggregator
      .GetEvent<ReportExportRequest>()
      .Subscribe(format => (format == ReportExportRequest.ReportExportFormat.Excel ? ExportToExcelCommand : ExportToCSVCommand).Execute(null),
        ThreadOption.UIThread));

    // A ribbon Refresh request re-runs the current report with the current dates.
    _subscriptionTokens.Add(Global.EventAggregator
      .GetEvent<RefreshReport>()
      .Subscribe(RefreshReport, ThreadOption.UIThread));

    // Without a thread option this handler runs on whichever thread publishes the logout.
    _subscriptionTokens.Add(Global.EventAggregator
      .GetEvent<UserLogoutEvent>()
      .Subscribe(OnUserLogout));

    // The package may have finished loading before this view model was created, so its Completed
    // event has already gone by.
    if (Global.Package.IsLoaded)
      OnPackageFullyLoaded();
  }

  /// <summary>
  /// Disposing the tokens unsubscribes every handler, including this one; clearing the list keeps a
  /// later call from disposing them again.
  /// </summary>
  private void OnUserLogout()
  {
    foreach (var token in _subscriptionTokens) token.Dispose();
    _subscriptionTokens.Clear();
  }

  /// <summary>
  /// Clearing the cache forces the next OnPackageFullyLoaded to fetch again. Rebuilding from the
  /// emptied Reports empties both lists, and the command is told to re-query, so Server Event Log
  /// disables until definitions return.
  /// </summary>
  private void OnPackageLoadStarted()
  {
    _reportDefinitions.Clear();
    CurrentReport = null;
    Reports.Clear();
    RebuildReportItems();
    _ServerEventLogCommand?.RaiseCanExecuteChanged();
  }

  /// <summary>
  /// An async void handler cannot be awaited by its publisher, so every exception is caught here. A
  /// NoAccessException is swallowed and leaves the lists empty; other failures become a ten-second
  /// notification.
  /// </summary>
  private async void OnPackageFullyLoaded()
  {
    try
    {
      // Only an explicit false stops loading; a null security object lets it proceed.
      if (Global.CurrentSecurity?.ViewReports == false)
        return;

      // Returns the cached copy if a load already finished, or shares the in-flight request if one
      // is pending.
      IReadOnlyList<ReportDefinition> definitions = await _reportDefinitions.Load(() => Global.APIClient.Reports.Get());
      // Preferences must be loaded before ApplyReportDefinitions, whose RebuildReportItems applies
      // them to each new item.
      _reportPreferences.Load();
      ApplyReportDefinitions(definitions);
    }
    catch (NoAccessException)
    {
    }
    catch (APICommunicationException ex)
    {
      // Uses the server's own error text when the response carries one.
      string? message = await ex.GetResponseErrorMessageAsync();
      Global.Session.AddNotification(new NotificationMessage("Unable to load reports", message ?? ex.Message, 10));
    }
    catch (Exception ex)
    {
      Global.Session.AddNotification(new NotificationMessage("Unable to load reports", ex.Message, 10));
    }
  }

  public DateTime DateFrom
  {
    get { return _DateFrom; }
    set { SetValueIfChanged(ref _DateFrom, value); }
  }


  public DateTime DateTo
  {
    get { return _DateTo; }
    set { SetValueIfChanged(ref _DateTo, value); }
  }

  /// <summary>
  /// For example, 1 gives "Hidden Report (1)" and 0 gives "Hidden Reports (0)".
  /// RefreshReportCollections raises the change by hand because this depends on the collection
  /// count.
  /// </summary>
  public string HiddenReportsHeader => HiddenReports.Count == 1
    ? "Hidden Report (1)"
    : $"Hidden Reports ({HiddenReports.Count})";

  public bool HiddenReportsExpanded
  {
    get { return _HiddenReportsExpanded; }
    set { SetValueIfChanged(ref _HiddenReportsExpanded, value); }
  }

  /// <summary>
  /// The value is always stored, but only a real user pick (non-null, outside a refresh or sync)
  /// clears the other list's selection and shows the report; a null selection leaves CurrentReport
  /// as it is.
  /// </summary>
  public ReportListItem? SelectedVisibleReportItem
  {
    get { return _SelectedVisibleReportItem; }
    set
    {
      SetValueIfChanged(ref _SelectedVisibleReportItem, value);

      if (_updatingSelection || _refreshingReportCollections || value is null)
        return;

      try
      {
        _updatingSelection = true;
        // Under the guard, this assignment only stores null in the other property.
        SelectedHiddenReportItem = null;
        // The CurrentReport setter calls SyncSelectedReportItems, which returns at once because
        // _updatingSelection is still true.
        CurrentReport = value.Report;
      }
      finally
      {
        _updatingSelection = false;
      }
    }
  }

  public ReportListItem? SelectedHiddenReportItem
  {
    get { return _SelectedHiddenReportItem; }
    set
    {
      SetValueIfChanged(ref _SelectedHiddenReportItem, value);

      if (_updatingSelection || _refreshingReportCollections || value is null)
        return;

      try
      {
        _updatingSelection = true;
        SelectedVisibleReportItem = null;
        CurrentReport = value.Report;
      }
      finally
      {
        _updatingSelection = false;
      }
    }
  }

  /// <summary>
  /// Every assignment, null included, rebuilds the crumbs, stamps the dates on the new report and
  /// re-syncs both list selections.
  /// </summary>
  public ReportBase? CurrentReport
  {
    get { return _CurrentReport; }
    set
    {
      SetValue(ref _CurrentReport, value);
      OnCurrentReportChanged();
      SyncSelectedReportItems();
    }
  }

  /// <summary>
  /// A parameter whose text is "View" exports the current view; null or any other value exports
  /// everything.
  /// </summary>
  public ICommand ExportToCSVCommand => _ExportToCSVCommand ??= new DelegateCommand<object>(ExportToCSV);
  private void ExportToCSV(object? parameter)
  {
    bool viewOnly = parameter?.ToString() == "View";
    StartExport(ReportBase.ExportType.CSV,
        viewOnly ? ReportBase.ExportViewType.CurrentView : ReportBase.ExportViewType.All);
  }

  public ICommand ExportToExcelCommand => _ExportToExcelCommand ??= new DelegateCommand<object>(ExportToExcel);
  private void ExportToExcel(object? parameter)
  {
    bool viewOnly = parameter?.ToString() == "View";
    StartExport(ReportBase.ExportType.Excel,
        viewOnly ? ReportBase.ExportViewType.CurrentView : ReportBase.ExportViewType.All);
  }

  /// <summary>
  /// Both export commands end here; with no report selected the user only gets a prompt.
  /// </summary>
  private void StartExport(ReportBase.ExportType exportType, ReportBase.ExportViewType viewType)
  {
    if (CurrentReport != null)
      CurrentReport.Export(exportType, viewType);
    else
      MessageBox.Show("Please select a report to export.", "Select",
        MessageBoxButton.OK, MessageBoxImage.Information);
  }

  /// <summary>
  /// The export runs on a thread-pool task to keep file writing off the UI thread. The command is
  /// created lazily, so the RaiseCanExecuteChanged calls elsewhere are skipped until it exists.
  /// </summary>
  public ICommand ServerEventLogCommand => _ServerEventLogCommand ??= new DelegateCommand(() => Task.Run(ServerEventLog), CanRunServerEventLog);
  private bool CanRunServerEventLog()
  {
    // Enabled only while the cache holds a definition with that name, which is false between a
    // package load starting and definitions arriving.
    return _reportDefinitions.FindByName("Server Event Log") is not null;
  }

  public ICommand RefreshReportCommand => _RefreshReportCommand ??= new DelegateCommand(RefreshReport);

  /// <summary>
  /// Saves a custom report by trimmed, case-insensitive name. If a custom definition with that name
  /// exists and the user agrees, it is updated; otherwise a new one is created. Returns false only
  /// when the user declines to replace; API failures propagate to the caller.
  /// </summary>
  public async Task<bool> AddNewCustomReport(ReportEditDefinition customReport)
  {
    ReportDefinition? existing = _reportDefinitions.Definitions
        .FirstOrDefault(report => !report.IsBuiltIn
            && string.Equals(report.Name?.Trim(), customReport.Name?.Trim(), StringComparison.OrdinalIgnoreCase));
    if (existing is not null
        && MessageBox.Show("A report with this name already exists. Do you want to replace it?", "Replace Report",
          MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
      return false;

    ReportDefinition savedReport = existing is null
        ? await Global.APIClient.Reports.Create(new ReportCreateRequest
        {
          Name = customReport.Name,
          Description = customReport.Description,
          Query = customReport.Query
        })
        : await Global.APIClient.Reports.Update(existing.Id!.Value, new ReportUpdateRequest
        {
          Name = customReport.Name,
          Description = customReport.Description,
          Query = customReport.Query
        });

    // A saved report without an id is refused before any local list or cache is touched.
    if (savedReport.Id is null)
      throw new InvalidOperationException("The server did not return an id for the custom report.");

    // Matching on id or name also catches a loaded view model whose name collides with the saved
    // one, so the list never shows two entries for it.
    CustomReportViewModel? reportModel = Reports
      .OfType<CustomReportViewModel>()
      .FirstOrDefault(report =>
        report.Definition.Id == savedReport.Id || string.Equals(report.Name?.Trim(), savedReport.Name?.Trim(), StringComparison.OrdinalIgnoreCase));

    // RemoveReport also clears CurrentReport if it was showing, and drops the cached definition by
    // id; Upsert puts the saved version back.
    if (reportModel is not null)
      RemoveReport(reportModel);

    _reportDefinitions.Upsert(savedReport);
    // After the rebuild, a custom report with no saved preferences gets SortOrder -1, so it sorts
    // ahead of items with SortOrder 0 or higher in its group.
    Reports.Add(new CustomReportViewModel(savedReport));
    RebuildReportItems();
    return true;
  }

  /// <summary>
  /// Replaces the whole report list. Definitions are first reduced to one per trimmed,
  /// case-insensitive name, preferring a custom one. For example, a built-in "Parts List" plus a
  /// custom " parts list" keeps only the custom one, so the built-in Parts List layout finds no
  /// match and is skipped.
  /// </summary>
  private void ApplyReportDefinitions(IEnumerable<ReportDefinition> reportDefinitions)
  {
    CurrentReport = null;
    Reports.Clear();

    List<ReportDefinition> sortedDefinitions = (reportDefinitions ?? Enumerable.Empty<ReportDefinition>())
        .Where(report => !string.IsNullOrWhiteSpace(report.Name))
        .GroupBy(report => report.Name.Trim(), StringComparer.OrdinalIgnoreCase)
        .Select(group => group.FirstOrDefault(report => !report.IsBuiltIn) ?? group.First())
        .ToList();

    // Matched built-in layouts are added in CreateReports order, and each match is removed so it
    // is not added again below as a grid report.
    foreach (ReportBase layout in _builtInReportLayouts)
    {
      ReportDefinition? definition = sortedDefinitions
          .FirstOrDefault(report => report.IsBuiltIn && string.Equals(report.Name.Trim(), layout.Name, StringComparison.OrdinalIgnoreCase));
      if (definition is null)
        continue;

      layout.Definition = definition;
      // Forces a data fetch the first time the layout is shown after this load.
      layout.NeedsRefresh = true;
      Reports.Add(layout);
      sortedDefinitions.Remove(definition);
    }

    foreach (ReportDefinition definition in sortedDefinitions)
    {
      // Server Event Log never appears in the lists; it is reached only through
      // ServerEventLogCommand.
      if (definition.IsBuiltIn &&
          string.Equals(definition.Name, "Server Event Log", StringComparison.OrdinalIgnoreCase))
        continue;

      // A built-in definition with no dedicated layout becomes a generic grid report; a custom
      // definition without an id is dropped.
      if (definition.IsBuiltIn)
        Reports.Add(new RadReports.GridReport.ViewModel { Definition = definition });
      else if (definition.Id.HasValue)
        Reports.Add(new CustomReportViewModel(definition));
    }

    RebuildReportItems();
    _ServerEventLogCommand?.RaiseCanExecuteChanged();
  }

  internal void RemoveReport(ReportBase report)
  {
    if (CurrentReport == report)
      CurrentReport = null;

    if (report?.Definition?.Id is int reportId)
      _reportDefinitions.Remove(reportId);

    Reports.Remove(report);
    RebuildReportItems();
  }

  /// <summary>
  /// Only the cache and list items are refreshed; the ReportBase already in Reports stays as it is.
  /// </summary>
  private void UpdateReport(ReportBase report)
  {
    if (report?.Definition is null)
      return;

    _reportDefinitions.Upsert(report.Definition);
    RebuildReportItems();
  }

  /// <summary>
  /// targetIndex is the drop position in the target list. Hiding the report on screen clears
  /// CurrentReport first, and the new order is saved.
  /// </summary>
  internal void MoveReport(ReportListItem? item, bool targetHidden, int targetIndex)
  {
    if (item is null)
      return;

    if (targetHidden)
    {
      if (CurrentReport == item.Report)
        CurrentReport = null;
      MoveToHiddenReports(item, targetIndex);
    }
    else
    {
      MoveToVisibleReports(item, targetIndex);
    }

    SaveAndRefreshReportPreferences();
  }

  /// <summary>
  /// In the visible list the item moves to the top of its new group (favourites or others), and
  /// that group is renumbered. For example, making C a favourite alongside A(0) and B(1) gives C=0,
  /// A=1, B=2. A hidden item keeps its SortOrder.
  /// </summary>
  private void ToggleReportFavourite(ReportListItem? item)
  {
    if (item is null)
      return;

    item.IsFavourite = !item.IsFavourite;
    if (!item.IsHidden)
    {
      List<ReportListItem> visibleSiblings = OrderedVisibleReportItems()
          .Where(i => i != item && i.IsFavourite == item.IsFavourite)
          .ToList();
      visibleSiblings.Insert(0, item);
      NormalizeSortOrder(visibleSiblings);
    }

    SaveAndRefreshReportPreferences();
  }

  /// <summary>
  /// Unhiding puts a favourite first and any other report last; hiding goes through MoveReport to
  /// append the item to the hidden list.
  /// </summary>
  private void ToggleReportHidden(ReportListItem? item)
  {
    if (item is null)
      return;

    if (item.IsHidden)
    {
      MoveToVisibleReports(item, item.IsFavourite ? 0 : int.MaxValue);
      SaveAndRefreshReportPreferences();
    }
    else
    {
      MoveReport(item, true, HiddenReports.Count);
    }
  }

  /// <summary>
  /// New items are built every time, so list selections must be re-synced afterwards.
  /// defaultSortOrder is the report's position in Reports and breaks SortOrder ties.
  /// </summary>
  private void RebuildReportItems()
  {
    _reportItems.Clear();
    int defaultSortOrder = 0;
    foreach (ReportBase report in Reports.OfType<ReportBase>())
    {
      var item = new ReportListItem(report, ReportPreferencesManager.GetReportKey(report), defaultSortOrder++, ToggleReportFavourite, ToggleReportHidden);
      if (!_reportPreferences.ApplyTo(item) && item.IsCustomReport)
        item.SortOrder = -1;

      _reportItems.Add(item);
    }

    RefreshReportCollections();
  }

  /// <summary>
  /// Clearing the lists makes the controls drop their selection; the flag keeps that from clearing
  /// CurrentReport, and the sync afterwards re-selects its item in whichever list now holds it.
  /// </summary>
  private void RefreshReportCollections()
  {
    try
    {
      _refreshingReportCollections = true;

      VisibleReports.Clear();
      foreach (ReportListItem item in OrderedVisibleReportItems())
      {
        VisibleReports.Add(item);
      }

      HiddenReports.Clear();
      foreach (ReportListItem item in OrderedHiddenReportItems())
      {
        HiddenReports.Add(item);
      }
    }
    finally
    {
      _refreshingReportCollections = false;
    }

    RaisePropertyChanged(nameof(HiddenReportsHeader));
    SyncSelectedReportItems();
  }

  /// <summary>
  /// Favourites first, then saved SortOrder, then position in Reports.
  /// </summary>
  private IEnumerable<ReportListItem> OrderedVisibleReportItems()
  {
    return _reportItems
        .Where(i => !i.IsHidden)
        .OrderBy(i => i.IsFavourite ? 0 : 1)
        .ThenBy(i => i.SortOrder)
        .ThenBy(i => i.DefaultSortOrder);
  }

  private IEnumerable<ReportListItem> OrderedHiddenReportItems()
  {
    return _reportItems
        .Where(i => i.IsHidden)
        .OrderBy(i => i.SortOrder)
        .ThenBy(i => i.DefaultSortOrder);
  }

  /// <summary>
  /// Converts a drop position in the whole visible list into one within the item's group, then
  /// renumbers only that group. For example, with favourites A and B and others C and D, dropping
  /// non-favourite E at 3 gives offset 2, index 1, and the order C, E, D. int.MaxValue means
  /// append; the clamp turns a drop into the favourite area, such as 0−2, into 0.
  /// </summary>
  private void MoveToVisibleReports(ReportListItem item, int targetIndex)
  {
    item.IsHidden = false;
    List<ReportListItem> others = VisibleReports.Where(i => i != item).ToList();
    int favouriteOffset = item.IsFavourite ? 0 : others.Count(i => i.IsFavourite);
    List<ReportListItem> updatedVisible = OrderedVisibleReportItems()
        .Where(i => i != item && i.IsFavourite == item.IsFavourite)
        .ToList();
    int favouriteInsertIndex = targetIndex == int.MaxValue
        ? updatedVisible.Count
        : targetIndex - favouriteOffset;
    favouriteInsertIndex = Math.Max(0, Math.Min(favouriteInsertIndex, updatedVisible.Count));
    updatedVisible.Insert(favouriteInsertIndex, item);
    NormalizeSortOrder(updatedVisible);
  }

  /// <summary>
  /// Hidden items are not grouped by favourite, so the index only needs clamping to the list
  /// length.
  /// </summary>
  private void MoveToHiddenReports(ReportListItem item, int targetIndex)
  {
    item.IsHidden = true;
    List<ReportListItem> updatedHidden = OrderedHiddenReportItems()
        .Where(i => i != item)
        .ToList();
    targetIndex = Math.Max(0, Math.Min(targetIndex, updatedHidden.Count));
    updatedHidden.Insert(targetIndex, item);
    NormalizeSortOrder(updatedHidden);
  }

  /// <summary>
  /// Numbers the items 0, 1, 2… in sequence order, replacing any gaps or -1 values.
  /// </summary>
  private void NormalizeSortOrder(IEnumerable<ReportListItem> items)
  {
    int sortOrder = 0;
    foreach (ReportListItem item in items)
    {
      item.SortOrder = sortOrder++;
    }
  }

  /// <summary>
  /// Saves every item, hidden ones included, before the lists are rebuilt from the new values.
  /// </summary>
  private void SaveAndRefreshReportPreferences()
  {
    _reportPreferences.Save(_reportItems);
    RefreshReportCollections();
  }

  /// <summary>
  /// Points each list's selection at CurrentReport's item, or null when that list does not hold it.
  /// Skipped during a refresh or while a selection setter is running, so it cannot push a stale
  /// item back into CurrentReport.
  /// </summary>
  private void SyncSelectedReportItems()
  {
    if (_updatingSelection || _refreshingReportCollections)
      return;

    try
    {
      _updatingSelection = true;
      SelectedVisibleReportItem = CurrentReport is null
          ? null
          : VisibleReports.FirstOrDefault(i => i.Report == CurrentReport);
      SelectedHiddenReportItem = CurrentReport is null
          ? null
          : HiddenReports.FirstOrDefault(i => i.Report == CurrentReport);
    }
    finally
    {
      _updatingSelection = false;
    }
  }

  /// <summary>
  /// A drill-down Report gets a Home crumb and one crumb per level, with indexes from 0. Any report
  /// runs from the start of DateFrom's day to the end of DateTo's day, and refreshes only when
  /// flagged, so returning to an already loaded report keeps its data.
  /// </summary>
  private void OnCurrentReportChanged()
  {
    Crumbs.Clear();
    if (CurrentReport is Report report)
    {
      int idx = 0;
      report.DateFrom = DateFrom.BeginningOfDay();
      report.DateTo = DateTo.EndOfDay();
      Crumbs.Add(new ReportLevelCrumb(report, "Home", idx++));
      foreach (ReportLevel level in report.Levels)
      {
        Crumbs.Add(new ReportLevelCrumb(report, level.Filter, idx++));
      }
      if (report.NeedsRefresh)
        report.Refresh();
    }
    else if (CurrentReport != null)
    {
      CurrentReport.DateFrom = DateFrom.BeginningOfDay();
      CurrentReport.DateTo = DateTo.EndOfDay();
      if (CurrentReport.NeedsRefresh)
        CurrentReport.Refresh();
    }
  }

  /// <summary>
  /// Sets NeedsRefresh so the report reloads even when its data is current, picking up changed
  /// dates.
  /// </summary>
  internal void RefreshReport()
  {
    if (CurrentReport != null)
    {
      CurrentReport.DateFrom = DateFrom.BeginningOfDay();
      CurrentReport.DateTo = DateTo.EndOfDay();
      CurrentReport.NeedsRefresh = true;
      CurrentReport.Refresh();
    }
  }

  /// <summary>
  /// An unrecognised value leaves the previous dates in place; the day-bound adjustment at the end
  /// still runs.
  /// </summary>
  internal void DateFilterRadioChanged(string newValue)
  {
    switch (newValue)
    {
      case "Past 7 Days":
        DateFrom = DateTime.Today.AddDays(-7);
        DateTo = DateTime.Today;
        break;

      case "Past 14 Days":
        DateFrom = DateTime.Today.AddDays(-14);
        DateTo = DateTime.Today;
        break;

      case "Past Month":
        DateFrom = DateTime.Today.AddMonths(-1);
        DateTo = DateTime.Today;
        break;

      // For example, from 15 March this gives 1 February to the last day of February (28 or 29,
      // from DaysInMonth).
      case "Previous Month":
        DateFrom = DateTime.Today.AddMonths(-1);
        DateFrom = new DateTime(DateFrom.Year, DateFrom.Month,
                                1);
        DateTo = new DateTime(DateFrom.Year, DateFrom.Month,
                              DateTime.DaysInMonth(DateFrom.Year, DateFrom.Month));
        break;

      case "Past Year":
        // Exactly 365 days back, so when that span includes 29 February it starts one day after
        // the same date last year.
        DateFrom = DateTime.Today.AddDays(-365);
        DateTo = DateTime.Today;
        break;

      case "This Year":
        DateFrom = new DateTime(DateTime.Today.Year, 1, 1);
        DateTo = DateTime.Today;
        break;

      case "Today":
        DateFrom = DateTime.Today;
        DateTo = DateTime.Today;
        break;
    }

    DateFrom = DateFrom.BeginningOfDay();
    DateTo = DateTo.EndOfDay();
  }

  /// <summary>
  /// Layout names must equal a built-in definition's trimmed name, ignoring case, for the layout to
  /// be listed. This order becomes the default list order.
  /// </summary>
  private void CreateReports()
  {
    var salesByValue = new Report() { Name = "Quotes by User (Turnover)", ValueField = "AverageSalesPrice" };
    AddSalesReportLevels(salesByValue);
    _builtInReportLayouts.Add(salesByValue);

    var salesByGP = new Report() { Name = "Quotes by User (GP)", ValueField = "AverageGrossProfit" };
    AddSalesReportLevels(salesByGP);
    _builtInReportLayouts.Add(salesByGP);

    var salesByMonthlyBilling = new Report() { Name = "Quotes by User (Monthly Billing)", ValueField = "AverageMonthly" };
    AddSalesReportLevels(salesByMonthlyBilling);
    _builtInReportLayouts.Add(salesByMonthlyBilling);

    AddGridReport("Quote Tags Report");
    AddGridReport("Parts List");
    AddGridReport("Client List");
    _builtInReportLayouts.Add(new RadReports.MapReport.ViewModel
    {
      Name = "Geographical Report",
      MinRadius = 30,
      MaxRadius = 140,
      PointRadius = 5
    });
    _builtInReportLayouts.Add(new RadReports.CheckInMapReport.ViewModel
    {
      Name = "Check-in Locations Report"
    });
    _builtInReportLayouts.Add(new RadReports.TargetReport.ViewModel
    {
      Name = "Targets Reports"
    });
    AddGridReport("Leads Report");
    AddGridReport("Price Overrides");

    // Drill-down path: status, then country, region and area, down to clients with their quote
    // ids.
    var geoByValue = new Report() { Name = "Quotes by Country/Region", ValueField = "AverageSalesPrice" };
    geoByValue.AddLevel("Status", "Status", null, "Status", string.Empty);
    geoByValue.AddLevel("Country", "Country", null, "Country", string.Empty);
    geoByValue.AddLevel("Region", "Region", null, "Region", string.Empty);
    geoByValue.AddLevel("Area", "Area", null, "Area", string.Empty);
    geoByValue.AddLevel("ClientName", "ClientName", null, "ClientName", "QuoteID");
    _builtInReportLayouts.Add(geoByValue);

    AddGridReport("Attached Users");
    AddGridReport("Memos Report");
    AddGridReport("Deal Stages Report");
    AddGridReport("Activity Report");
    AddGridReport("Payment Option Overrides");
  }

  private void AddGridReport(string name)
  {
    _builtInReportLayouts.Add(new RadReports.GridReport.ViewModel { Name = name });
  }

  /// <summary>
  /// Drill-down path shared by the three sales reports; only their ValueField differs.
  /// </summary>
  private static void AddSalesReportLevels(Report report)
  {
    report.AddLevel("Team", "TeamName", null, "TeamName", string.Empty);
    report.AddLevel("Name", "Name", null, "Name", string.Empty);
    report.AddLevel("Status", "Status", null, "Status", string.Empty);
    report.AddLevel("ClientName", "ClientName", null, "ClientName", "QuoteID");
  }

  /// <summary>
  /// Interlocked.Exchange sets the flag and returns its old value, so a second click during an
  /// export returns at once. The finally block resets the flag even after a failure.
  /// </summary>
  private async Task ServerEventLog()
  {
    if (Interlocked.Exchange(ref _serverEventLogRunning, 1) != 0)
      return;

    try
    {
      ReportDefinition? definition = _reportDefinitions.FindByName("Server Event Log");
      List<string>? rows = await Global.Session.RunReportAsync(definition, ReportBase.CreateDateRangeExecutionParameters(DateFrom, DateTo));

      if (rows is not null)
      {
        // GetTempFileName creates an empty file, which is deleted so the .csv name can be created;
        // the extension decides which application opens it.
        var sFile = Path.GetTempFileName();
        File.Delete(sFile);
        sFile += ".csv";
        using (var fs = new FileStream(sFile, FileMode.Create, System.IO.FileAccess.Write))
        {
          using var sw = new StreamWriter(fs);
          bool bFirstRow = true;
          var header = new StringBuilder();
          var details = new StringBuilder();

          // Each row is a JSON object. Property names from the first row only form the header, and
          // value tokens of every row form its line; each field is followed by a comma.
          foreach (string json in rows)
          {
            using (var stringReader = new StringReader(json))
            using (var reader = new Newtonsoft.Json.JsonTextReader(stringReader))
            {
              details.Clear();
              while (reader.Read())
              {
                if (bFirstRow && reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                  header.Append(reader.Value?.ToString() ?? string.Empty);
                  header.Append(',');
                }
                else if ((reader.TokenType != Newtonsoft.Json.JsonToken.PropertyName) && (reader.TokenType != Newtonsoft.Json.JsonToken.StartObject))
                {
                  string value = reader.Value?.ToString() ?? string.Empty;
                  // Values containing a comma, quote or line break are wrapped in quotes with
                  // inner quotes doubled. For example, say "hi" is written as "say ""hi""".
                  details.Append(value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value);
                  details.Append(',');
                }
              }
            }

            if (bFirstRow)
            {
              sw.WriteLine(header);
              bFirstRow = false;
            }
            sw.WriteLine(details);
          }
        }

        // Opened only after the writers are disposed, so everything written has reached the file.
        sFile.OpenFileInDefaultApp();
      }
    }
    catch (Exception ex)
    {
      Global.Session.AddNotification(new NotificationMessage("Unable to export server event log", ex.Message, 10));
    }
    finally
    {
      Volatile.Write(ref _serverEventLogRunning, 0);
    }
  }

  /// <summary>
  /// Definitions are kept in an array that is replaced wholesale under the lock, and readers get
  /// copies, so callers never see a later change. Concurrent Load calls share one server request.
  /// </summary>
  private sealed class ReportDefinitionCache
  {
    private readonly object _syncRoot = new();
    private ReportDefinition[] _definitions = Array.Empty<ReportDefinition>();
    private Task<ReportDefinition[]>? _definitionsLoadTask;
    private bool _definitionsLoaded;

    public IReadOnlyList<ReportDefinition> Definitions
    {
      get
      {
        lock (_syncRoot)
          return _definitions.ToArray();
      }
    }

    public async Task<IReadOnlyList<ReportDefinition>> Load(Func<Task<IEnumerable<ReportDefinition>>> loader)
    {
      if (loader is null)
        throw new ArgumentNullException(nameof(loader));

      Task<ReportDefinition[]> loadTask;
      lock (_syncRoot)
      {
        if (_definitionsLoaded)
          return _definitions.ToArray();

        loadTask = _definitionsLoadTask ?? (_definitionsLoadTask = LoadFromServer(loader));
      }

      try
      {
        // ConfigureAwait(false) means the rest may run on a thread-pool thread, which is why the
        // shared fields are updated under the lock.
        ReportDefinition[] loadedDefinitions = await loadTask.ConfigureAwait(false);
        lock (_syncRoot)
        {
          // If Clear ran while the request was pending, the task no longer matches, so the result
          // is discarded and the empty array is returned instead.
          if (ReferenceEquals(_definitionsLoadTask, loadTask))
          {
            _definitions = loadedDefinitions;
            _definitionsLoaded = true;
            _definitionsLoadTask = null;
          }
          return _definitions.ToArray();
        }
      }
      catch
      {
        lock (_syncRoot)
        {
          // Dropping the failed task lets the next Load try again instead of rethrowing the same
          // failure.
          if (ReferenceEquals(_definitionsLoadTask, loadTask))
            _definitionsLoadTask = null;
        }
        throw;
      }
    }

    public void Clear()
    {
      lock (_syncRoot)
      {
        _definitions = Array.Empty<ReportDefinition>();
        _definitionsLoadTask = null;
        _definitionsLoaded = false;
      }
    }

    /// <summary>
    /// When a custom and a built-in definition share a name, the custom one wins, matching
    /// ApplyReportDefinitions.
    /// </summary>
    public ReportDefinition? FindByName(string name)
    {
      lock (_syncRoot)
      {
        ReportDefinition[] matches = _definitions
            .Where(report => string.Equals(report.Name?.Trim(), name?.Trim(), StringComparison.OrdinalIgnoreCase))
            .ToArray();

        return matches.FirstOrDefault(report => !report.IsBuiltIn) ?? matches.FirstOrDefault();
      }
    }

    /// <summary>
    /// A definition with an id replaces the entry with that id. One without an id replaces an
    /// id-less entry with the same name, ignoring case. The result is re-sorted by name.
    /// </summary>
    public void Upsert(ReportDefinition? definition)
    {
      if (definition is null)
        return;

      lock (_syncRoot)
      {
        _definitions = _definitions
            .Where(existing => definition.Id.HasValue
                ? existing.Id != definition.Id
                : existing.Id.HasValue || !string.Equals(existing.Name, definition.Name, StringComparison.OrdinalIgnoreCase))
            .Append(definition)
            .OrderBy(report => report.Name)
            .ToArray();
      }
    }

    public void Remove(int reportId)
    {
      lock (_syncRoot)
      {
        _definitions = _definitions
            .Where(report => report.Id != reportId)
            .ToArray();
      }
    }

    /// <summary>
    /// A null result from the loader is treated as an empty list.
    /// </summary>
    private static async Task<ReportDefinition[]> LoadFromServer(Func<Task<IEnumerable<ReportDefinition>>> loader)
    {
      return (await loader().ConfigureAwait(false) ?? Enumerable.Empty<ReportDefinition>()).ToArray();
    }
  }
}
