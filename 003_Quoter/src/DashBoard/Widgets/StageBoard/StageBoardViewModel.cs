using SytaBex.ClientAPI.Caches;
using SytaBex.ClientAPI.Repositories;
using SytaBex.Models;
using NLog;
using Prism.Commands;
using Prism.Events;
using Quoter.DashBoard.Widgets.StageBoard.Filters;
using Quoter.Events;
using Quoter.Tags;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Quoter.DashBoard.Widgets.StageBoard;

/// <summary>
/// StageBoardViewModel
/// </summary>
public class StageBoardViewModel : ViewModel, IDisposable
  {
  #region ctor

  /// <summary>
  /// Default Constructor
  /// </summary>
  public StageBoardViewModel()
    {
    // Get Global Event Aggregator
    this._EventAggregator = Global.EventAggregator;

    // Setup quotes view and filter
    QuotesView = CollectionViewSource.GetDefaultView(_Quotes);
    Filter.Filter(QuotesView);

    // Premium access?
    if (Global.CurrentSecurity?.PremiumAccess == false)
      return;

    // Register event subscriptions
    this._DashboardRefreshSubscriptionToken = this._EventAggregator.GetEvent<DashboardRefresh>()
      .Subscribe(
        async _ => await Refresh(),
        ThreadOption.BackgroundThread,
        false,
        static ri => ri == DashboardRefresh.RefreshItem.All || ri == DashboardRefresh.RefreshItem.StageBoard
      );

    this._ArchivedQuotesSubscriptionToken = this._EventAggregator.GetEvent<StageBoardFilterRequestArchived>()
      .Subscribe(async () => await FetchArchivedQuotes());

    this._ReadyForColumnsSubscriptionToken = this._EventAggregator.GetEvent<StageBoardReadyForColumns>()
      .Subscribe(() => this._StageBoardReadyForColumns = true);

    this._QuoteDeletedSubscriptionToken = this._EventAggregator.GetEvent<QuoteDeleted>()
      .Subscribe(id => {
        // This runs on the UI thread because it changes the bound collection.
        StageBoardQuoteViewModel? quote = Quotes.SingleOrDefault(q => q.Quote.idQuote == id);
        if (quote != null)
          Quotes.Remove(quote);
      }, ThreadOption.UIThread);

    this._RemoteQuotesSubscriptionToken = this._EventAggregator.GetEvent<QuotesChangedRemotely>()
      .Subscribe(ApplyRemoteChanges, ThreadOption.UIThread);

    this._QuoteAssignedSubscriptionToken = this._EventAggregator.GetEvent<QuoteAssigned>()
      .Subscribe(q => {
        // Get Quote VM
        StageBoardQuoteViewModel? quoteVM = Quotes.SingleOrDefault(qq => qq.Quote.idQuote == q.idQuote);
        if (quoteVM != null)
          {
          // Update quote
          quoteVM.Quote.UserName = q.UserName;
          // fidUser is updated with UserName, but only UserName change is raised.
          quoteVM.Quote.fidUser = q.fidUser;

          // Raise changes
          quoteVM.RaisePropertyChanged("UserName");
          }

        }, ThreadOption.UIThread);

    this._LogoutSubscriptionToken = this._EventAggregator.GetEvent<UserLogoutEvent>()
      .Subscribe(Dispose, ThreadOption.UIThread);

    // Hook the Application.Exit event (WPF) to dispose on app exit - weak subscription avoids holding us alive
    if (Application.Current != null)
      {
      // Weak handlers keep Application from holding this view model alive.
      WeakEventManager<Application, System.Windows.ExitEventArgs>.AddHandler(Application.Current, nameof(Application.Exit), this.OnApplicationExit);
      WeakEventManager<Application, System.Windows.SessionEndingCancelEventArgs>.AddHandler(Application.Current, nameof(Application.SessionEnding), this.OnApplicationSessionEnding);
      }

    // Create and start auto-refresh timer
    StartAutoRefreshTimer();

    // The timer's first tick comes only after one full interval, so the initial load runs here on
    // a worker thread.
    Task.Run(Refresh);
    }

  /// <summary>
  /// Start refreshing every AutoRefreshInterval minutes
  /// </summary>
  void StartAutoRefreshTimer()
    {
    this._AutoRefreshTimer?.Dispose();
    // Due time and period are both 15 minutes, so ticks come at 15, 30, 45 minutes and so on after
    // start.
    this._AutoRefreshTimer = new Timer(state => OnAutoRefreshTick(), null, AutoRefreshInterval, AutoRefreshInterval);
    }

  /// <summary>
  /// Auto refresh timer tick
  /// </summary>
  void OnAutoRefreshTick()
    {
    // Each guard skips a tick instead of queueing it: no refresh during shutdown, in offline mode,
    // or while a refresh or archived fetch is running.
    if (this._IsShuttingDown)
      return;

    if (Global.Session?.OfflineMode ?? false)
      return;

    if (IsBusy)
      return;

    Task.Run(Refresh);
    }

  void ApplyRemoteChanges(QuotesChangedRemotely.Details details)
    {
    if (details == null)
      return;

    try
      {
      bool changed = false;

      // Update existing quotes or add new non-archived ones
      IReadOnlyList<QuoteHeaderWithTags> updatedQuotes = details.UpdatedQuotes ?? Array.Empty<QuoteHeaderWithTags>();
      foreach (QuoteHeaderWithTags header in updatedQuotes)
        {
        // Try by id first, then by QuoteNumber as fallback
        StageBoardQuoteViewModel? existing = Quotes.FirstOrDefault(q => q.Quote.idQuote == header.idQuote)
                                              ?? Quotes.FirstOrDefault(q => q.QuoteNumber == header.QuoteNumber);

        // While archived quotes have not been fetched, an update that archives a quote removes its
        // card instead of updating it.
        if (header.Archived && !this._FetchedArchivedQuotes)
          {
          // Not showing archived quotes — if present, remove
          if (existing != null)
            {
            Quotes.Remove(existing);
            changed = true;
            }
          continue;
          }

        if (existing != null)
          {
          // Replace with updated value
          int index = Quotes.IndexOf(existing);
          // This replaces the view model rather than changing it in place, so the collection
          // raises a Replace notification and the card rebinds to the new header and tags.
          Quotes[index] = new StageBoardQuoteViewModel(header);
          }
        else
          {
          Quotes.Add(new StageBoardQuoteViewModel(header));
          }

        changed = true;
        }

      // Process notifications that indicate removal (e.g., Archived events)
      HashSet<int> updatedQuoteIds = new(updatedQuotes.Select(static h => h.idQuote));
      foreach (QuoteChangeNotification notification in details.Notifications ?? Array.Empty<QuoteChangeNotification>())
        {
        // A quote in the updated list is not a deletion — the handler above owns that quote
        if (updatedQuoteIds.Contains(notification.idQuote))
          continue;

        // Only treat Archived as a "remove from view" signal when archived quotes aren't
        // currently shown
        if (notification.EventType == QuoteChangeEventType.Archived && !this._FetchedArchivedQuotes)
          {
          StageBoardQuoteViewModel? existing = Quotes.FirstOrDefault(q => q.Quote.idQuote == notification.idQuote);
          if (existing != null)
            {
            Quotes.Remove(existing);
            changed = true;
            }
          }
        }

      // Refresh the view only when something changed, so the filter and sort are applied again to
      // replaced or added cards without needless rebuilds.
      if (changed)
        QuotesView.Refresh();
      }
    catch (Exception ex)
      {
      Logger.Error(ex, "Error applying remote quote changes to StageBoard");
      }
    }

  /// <summary>
  /// Application exit handler - dispose when the WPF app exits
  /// </summary>
  void OnApplicationExit(object? sender, System.Windows.ExitEventArgs e)
    {
    // mark shutting down and dispose resources
    this.Dispose();
    }

  void OnApplicationSessionEnding(object? sender, SessionEndingCancelEventArgs e)
    {
    // mark shutting down and dispose resources
    this.Dispose();
    }
  #endregion

  #region IDisposable

  /// <summary>
  /// Dispose pattern
  /// </summary>
  public void Dispose()
    {
    // make Dispose idempotent
    if (Interlocked.Exchange(ref this._DisposeSignaled, 1) != 0)
      return;

    this.ShutdownAutoRefresh();

    // Unsubscribe event subscriptions (do not dispose the shared event aggregator)
    if (this._DashboardRefreshSubscriptionToken != null)
      this._EventAggregator.GetEvent<DashboardRefresh>().Unsubscribe(this._DashboardRefreshSubscriptionToken);

    if (this._ArchivedQuotesSubscriptionToken != null)
      this._EventAggregator.GetEvent<StageBoardFilterRequestArchived>().Unsubscribe(this._ArchivedQuotesSubscriptionToken);

    if (this._ReadyForColumnsSubscriptionToken != null)
      this._EventAggregator.GetEvent<StageBoardReadyForColumns>().Unsubscribe(this._ReadyForColumnsSubscriptionToken);

    if (this._QuoteDeletedSubscriptionToken != null)
      this._EventAggregator.GetEvent<QuoteDeleted>().Unsubscribe(this._QuoteDeletedSubscriptionToken);

    if (this._RemoteQuotesSubscriptionToken != null)
      this._EventAggregator.GetEvent<QuotesChangedRemotely>().Unsubscribe(this._RemoteQuotesSubscriptionToken);

    if (this._QuoteAssignedSubscriptionToken != null)
      this._EventAggregator.GetEvent<QuoteAssigned>().Unsubscribe(this._QuoteAssignedSubscriptionToken);

    if (this._LogoutSubscriptionToken != null)
      this._EventAggregator.GetEvent<UserLogoutEvent>().Unsubscribe(this._LogoutSubscriptionToken);

    // Unsubscribe from weak Application handlers
    if (Application.Current != null)
      {
      WeakEventManager<Application, System.Windows.ExitEventArgs>.RemoveHandler(Application.Current, nameof(Application.Exit), this.OnApplicationExit);
      WeakEventManager<Application, System.Windows.SessionEndingCancelEventArgs>.RemoveHandler(Application.Current, nameof(Application.SessionEnding), this.OnApplicationSessionEnding);
      }
    }

  void ShutdownAutoRefresh()
    {
    // Set before anything else so that Refresh, FetchArchivedQuotes and timer ticks racing with
    // shutdown all see it and stop.
    this._IsShuttingDown = true;

    CancellationTokenSource? ctsSnapshot;
    try
      {
      this._AutoRefreshTimer?.Dispose();
      this._AutoRefreshTimer = null;
      }
    catch (Exception ex)
      {
      Logger.Warn(ex, "Error stopping StageBoard auto-refresh timer");
      }

    // Take and null the CTS under lock
    lock (this._RefreshLock)
      {
      // Snapshot and null the CTS under the same lock Refresh uses, so no refresh can install a
      // new CTS that would escape cancellation.
      ctsSnapshot = this._RefreshCts;
      this._RefreshCts = null;
      }

    // Cancel outside the lock to avoid re-entrancy
    try
      {
      ctsSnapshot?.Cancel();
      }
    catch (ObjectDisposedException)
      {
      // already disposed elsewhere (safe to ignore)
      }
    catch (Exception ex)
      {
      Logger.Warn(ex, "Error cancelling StageBoard refresh");
      }
    }

  #endregion

  #region Methods

  /// <summary>
  /// Load tags
  /// </summary>
  async Task LoadTags()
    {
    if (Global.Session.OfflineMode)
      return;

    try
      {
      // Get tags
      IEnumerable<TagViewModel> tagVms = await Global.Package.Tags.GetTagViewModelsAsync();

      // Create tags collection
      ObservableCollection<TagViewModel> tags = new();

      // Add tags
      foreach (TagViewModel tag in tagVms)
        tags.Add(tag);

      // Assign tags
      Tags = tags;
      }
    catch (Exception ex)
      {
      Logger.Error(ex, "Error loading tags");
      }
    }

  /// <summary>
  /// Load users
  /// </summary>
  async Task LoadUsers()
    {
    // If offline, exit
    if (Global.Session.OfflineMode)
      return;

    try
      {
      // Create users sources collection
      ObservableCollection<UserFilterSourceItem> users = [];
      IEnumerable<UserBasic> usersEnumerable = await Global.APIClient.Users.GetUsers(CacheOption.None);

      foreach (UserBasic user in usersEnumerable.OrderBy(u => u.FirstName).ThenBy(u => u.Surname))
        {
        users.Add(new UserFilterSourceItem(user));
        }

      // Assign
      Users = users;
      }
    catch (Exception ex)
      {
      Logger.Error(ex, "Failed refreshing stage board users");
      }
    }

  /// <summary>
  /// Refresh
  /// </summary>
  async Task Refresh()
    {
    // If we're in offline mode or shutting down, exit
    if (Global.Session.OfflineMode)
      {
      Logger.Debug("Offline mode, not refreshing StageBoard");
      return;
      }

    if (this._IsShuttingDown)
      {
      Logger.Debug("Shutting down, not refreshing StageBoard");
      return;
      }

    Logger.Debug("Refreshing StageBoard");

    // Setup quote loader cancellation - replace existing CTS atomically
    // We create the new CTS first and atomically swap it, then cancel+dispose the old one.
    // This prevents a TOCTOU where multiple callers create CTS concurrently or two callers
    // snapshot the same CTS and both call Cancel.
    CancellationTokenSource cts = new CancellationTokenSource();
    CancellationTokenSource? oldCts = null;
    // Check-and-swap under the lock so a refresh can never install a CTS after ShutdownAutoRefresh
    // has taken its snapshot. Any refresh already holding the old CTS is cancelled below, so the
    // latest refresh always wins.
    lock (this._RefreshLock)
      {
      if (this._IsShuttingDown)
        {
        cts.Dispose();
        return;
        }

      oldCts = this._RefreshCts;
      this._RefreshCts = cts;
      }

    // Cancel and dispose old CTS outside the lock
    try
      {
      oldCts?.Cancel();
      }
    catch (ObjectDisposedException)
      {
      // already disposed elsewhere; ignore
      }
    finally
      {
      oldCts?.Dispose();
      }

    CancellationToken token = cts.Token;

    // Set busy
    this.IsBusy = true;
    // A full refresh reloads only non-archived quotes, so archived ones are no longer shown. The
    // flag must drop with them, or ApplyRemoteChanges would keep archived updates and
    // FetchArchivedQuotes would never ask again.
    this._FetchedArchivedQuotes = false;

    try
      {
      // Stages, users and tags load in parallel. Each loader catches and logs its own errors, so
      // one failure does not stop the quote fetch.
      await Task.WhenAll(this.LoadStages(), this.LoadUsers(), this.LoadTags());

      // Await until the stage board is Ready For Columns, or until this refresh is cancelled
      while (!this._StageBoardReadyForColumns)
        {
        token.ThrowIfCancellationRequested();
        await Task.Delay(100, token);
        }

      token.ThrowIfCancellationRequested();

      // Columns are published in Sort order. The same order is used when the stages are loaded.
      this._EventAggregator.GetEvent<DealStageAdded>().Publish(this.Stages.OrderBy(s => s.Sort).ToArray());

      // Now fetch the quotes with tags
      try
        {
        Global.APIClient.WebService.IgnoreNullsInGet(true);
        IEnumerable<QuoteHeaderWithTags> quoteHeadersEnumerable = await Global.APIClient.Quotes.AllWithTags(QuotesRespository.ArchivalStatus.NotArchived);
        var quoteHeaders = quoteHeadersEnumerable.ToList();

        token.ThrowIfCancellationRequested();

        // Marshal collection modification to UI thread
        await Application.Current.Dispatcher.BeginInvoke(() =>
        {
          // The queued delegate can run after a newer refresh or shutdown has cancelled this one.
          // Checking again here keeps a stale result from clearing and overwriting the newer
          // quotes.
          if (token.IsCancellationRequested)
            return;

          // Ensure we clear the collection of old quotes
          Quotes.Clear();

          // Set Quotes — Tags already baked into each QuoteHeaderWithTags
          foreach (StageBoardQuoteViewModel quote in quoteHeaders.Select(quote => new StageBoardQuoteViewModel(quote)))
            {
            this.Quotes.Add(quote);
            }
        });

        token.ThrowIfCancellationRequested();

        // Seed realtime cursor from the highest modified date
        Global.RealtimeBridge?.SetCursorFromFullRefresh(quoteHeaders.Max(q => q.Modified));
        }
      catch (OperationCanceledException)
        {
        Logger.Debug("StageBoard refresh cancelled");
        }
      catch (Exception ex)
        {
        Logger.Error(ex, "Error refreshing StageBoard");
        }
      finally
        {
        // Remove ArchivedFilters - but only if not cancelled
        if (!token.IsCancellationRequested)
          {
          // Only an uncancelled refresh resets the archived filter. A cancelled one has been
          // superseded, and the newer refresh or shutdown decides the filter state.
          Application.Current?.Dispatcher.Invoke(() => this._Filter.RemoveFiltersOfType<ArchivedFilter>());
          }
        }
      }
    catch (OperationCanceledException)
      {
      Logger.Debug("StageBoard refresh cancelled");
      }
    finally
      {
      this.IsBusy = false;
      lock (this._RefreshLock)
        {
        // Clear the shared CTS only if it is still the one this refresh created. A newer refresh
        // may already have swapped in its own, and nulling that one would leave it out of reach of
        // ShutdownAutoRefresh.
        if (ReferenceEquals(this._RefreshCts, cts))
          this._RefreshCts = null;
        }

      cts.Dispose();
      }
    }

  /// <summary>
  /// Load Stages
  /// </summary>
  async Task LoadStages()
    {
    // If we're in offline mode, exit
    if (Global.Session.OfflineMode)
      return;

    try
      {
      // Clear stages
      IEnumerable<Stage> stages = await Global.APIClient.Stages.Get();
      this.Stages.Clear();

      // Populate stages
      foreach (Stage stage in stages.OrderBy(s => s.Sort))
        {
        this.Stages.Add(stage);
        }

      // Raise changes
      RaisePropertyChanged(nameof(this.Stages));
      }
    catch (Exception ex)
      {
      Logger.Error(ex, "Error loading deal stages");
      }
    }

  async Task<bool> AskUserForConfirmationOfArchivedQuoteFetch()
    {
    return await Application.Current.Dispatcher.InvokeAsync(() =>
    {
      // The dialog is shown on the dispatcher because the request can arrive on a background
      // thread.
      MessageBoxResult result = MessageBox.Show("Would you like to download the stage view of archived quotes?", "Fetch Archived Quotes", MessageBoxButton.YesNo, MessageBoxImage.Question);
      return result == MessageBoxResult.Yes;
    });
    }

  /// <summary>
  /// Fetch archived quotes
  /// </summary>
  async Task FetchArchivedQuotes()
    {
    // If we're in offline mode, exit
    if (Global.Session.OfflineMode)
      return;

    // Check if we're shutting down / don't fetch if we shouldn't
    if (this._IsShuttingDown)
      return;

    // Check if we haven't already fetched archived quotes
    if (!this._FetchedArchivedQuotes)
      {
      // Get confirmation from the user that they wish to fetch archived quotes, exiting if they say no
      if (!await AskUserForConfirmationOfArchivedQuoteFetch())
        return;

      // Setup quote loader cancellation - reuse existing or create new
      // Ensure a CTS exists under lock before using it
      CancellationToken token;
      lock (this._RefreshLock)
        {
        // If shutting down, skip starting a new refresh
        if (this._IsShuttingDown)
          return;

        // This reuses the current refresh's token, or creates one if none exists, so the next full
        // refresh or shutdown also cancels an archived fetch that is in progress.
        this._RefreshCts ??= new CancellationTokenSource();
        token = this._RefreshCts.Token;
        }

      // Set busy
      this.IsBusy = true;

      Logger.Debug("Fetching archived quotes for StageBoard");

      try
        {
        // Get archived quotes with tags
        IEnumerable<QuoteHeaderWithTags> quoteHeadersArchived = await Global.APIClient.Quotes.AllWithTags(QuotesRespository.ArchivalStatus.Archived);

        token.ThrowIfCancellationRequested();

        // Marshal collection modification to UI thread
        await Application.Current.Dispatcher.BeginInvoke(() =>
        {
          if (token.IsCancellationRequested)
            return;

          // Add each new quote VM to collection
          foreach (StageBoardQuoteViewModel quote in quoteHeadersArchived
            .Where(quote => !Quotes.Any(q => q.QuoteNumber == quote.QuoteNumber))
            .Select(quote => new StageBoardQuoteViewModel(quote)))
            {
            this.Quotes.Add(quote);
            }

          // Raise changes
          QuotesView.Refresh();
        });

        // Mark archived quotes as fetched
        this._FetchedArchivedQuotes = true;
        }
      catch (OperationCanceledException)
        {
        Logger.Debug("StageBoard archived fetch cancelled");
        }
      catch (Exception ex)
        {
        Logger.Error(ex, "Error fetching archived quotes for StageBoard");
        }
      finally
        {
        // Set not busy
        this.IsBusy = false;
        }
      }
    }

  #endregion

  #region Private Methods

  static readonly Logger Logger = LogManager.GetCurrentClassLogger();

  // Auto-refresh timer for periodic refresh (every 15 minutes) while the view/VM is alive
  static readonly TimeSpan AutoRefreshInterval = TimeSpan.FromMinutes(15);
  Timer? _AutoRefreshTimer;

  // Shared event aggregator
  readonly EventAggregator _EventAggregator;

  // State and dispose-pattern helpers
  bool _FetchedArchivedQuotes = false;
  bool _StageBoardReadyForColumns = false;
  CancellationTokenSource? _RefreshCts;
  readonly object _RefreshLock = new();
  volatile bool _IsShuttingDown;
  int _DisposeSignaled;

  // Event subscription tokens for IDisposable pattern (make cleanup explicit)
  SubscriptionToken? _DashboardRefreshSubscriptionToken;
  SubscriptionToken? _ArchivedQuotesSubscriptionToken;
  SubscriptionToken? _ReadyForColumnsSubscriptionToken;
  SubscriptionToken? _QuoteDeletedSubscriptionToken;
  SubscriptionToken? _RemoteQuotesSubscriptionToken;
  SubscriptionToken? _QuoteAssignedSubscriptionToken;
  SubscriptionToken? _LogoutSubscriptionToken;

  #endregion

  #region Properties

  /// <summary>
  /// Quotes Shown
  /// </summary>
  public ObservableCollection<StageBoardQuoteViewModel> Quotes
    {
    get => this._Quotes;
    set => this.SetValue(ref this._Quotes, value);
    }
  ObservableCollection<StageBoardQuoteViewModel> _Quotes = [];

  /// <summary>
  /// Deal Stages
  /// </summary>
  public ObservableCollection<Stage> Stages
    {
    get => this._Stages;
    set => this.SetValue(ref this._Stages, value);
    }
  ObservableCollection<Stage> _Stages = [];

  /// <summary>
  /// Users
  /// </summary>
  public ObservableCollection<UserFilterSourceItem> Users
    {
    get => this._Users;
    set => this.SetValue(ref this._Users, value);
    }
  ObservableCollection<UserFilterSourceItem> _Users = [];

  /// <summary>
  /// Quotes View
  /// </summary>
  public ICollectionView QuotesView
    {
    get => this._QuotesView;

    set => this.SetValue(ref this._QuotesView, value);
    }
  ICollectionView _QuotesView = null!;

  /// <summary>
  /// Tag Label Visibility
  /// </summary>
  public Visibility TagLabelVisibility
    {
    get => this._TagLabelVisibility;
    set => this.SetValueIfChanged(ref this._TagLabelVisibility, value);
    }
  Visibility _TagLabelVisibility = Visibility.Visible;

  /// <summary>
  /// Filter
  /// </summary>
  public StageBoardFilter Filter => this._Filter;
  StageBoardFilter _Filter = new();

  /// <summary>
  /// Stats Expanded
  /// </summary>
  public bool StatsExpanded
    {
    get => this._StatsExpanded;
    set => this.SetValueIfChanged(ref this._StatsExpanded, value, nameof(this.StatsExpanded));
    }
  bool _StatsExpanded = false;

  /// <summary>
  /// All Collapsed
  /// </summary>
  public bool AllCollapsed
    {
    get => this._AllCollapsed;
    set => this.SetValueIfChanged(ref this._AllCollapsed, value, nameof(this.AllCollapsed));
    }
  bool _AllCollapsed = false;

  public Color NewTagColour
    {
    get => this._NewTagColour;
    set => base.SetValue(ref this._NewTagColour, value, "NewTagColour");
    }
  Color _NewTagColour;

  public string? NewTagName
    {
    get => this._NewTagName;
    set => base.SetValue(ref this._NewTagName, value, "NewTagName");
    }
  string? _NewTagName;

  public Boolean IsBusy
    {
    get => this._IsBusy;
    set => this.SetValueIfChanged(ref this._IsBusy, value);
    }
  bool _IsBusy = false;

  public TagPalette TagPalette => this._TagPalette ?? (this._TagPalette = new());
  TagPalette? _TagPalette = null;

  public ObservableCollection<TagViewModel> Tags
    {
    get
      {
      // Get tags collection
      ObservableCollection<TagViewModel>? collection = this._Tags;

      // Return existing
      if (collection != null)
        return collection;

      // Else load tags BUT ALSO return an empty observable so as not to return null
      Task.Run(this.LoadTags);

      // The first read returns an empty collection at once and starts a background load. LoadTags
      // then replaces it through the setter, which raises the change.
      this._Tags = [];
      return this._Tags;
      }
    set => this.SetValue(ref this._Tags, value);
    }
  ObservableCollection<TagViewModel>? _Tags = null;

  public ICommand AddNewTagCommand => this._AddNewTagCommand ??= new DelegateCommand<StageBoardQuoteViewModel>(async q => await this.AddNewTagExecute(q));
  ICommand? _AddNewTagCommand = null;

  #endregion

  #region Command Handlers

  async Task AddNewTagExecute(StageBoardQuoteViewModel quote)
    {
    // Check we have a name
    if (string.IsNullOrWhiteSpace(this.NewTagName))
      {
      MessageBox.Show("Please provide a name for the tag");
      return;
      }

    // Check tag name doesn't already exist - case insensitively
    ObservableCollection<TagViewModel>? tags = this._Tags;
    // Names are compared trimmed and lower-cased, so " Urgent" matches "urgent".
    if (tags?.Any(t => t.Name?.Trim().ToLower() == this.NewTagName.Trim().ToLower()) == true)
      {
      MessageBox.Show(this.NewTagName + " already exists");
      return;
      }

    // Add new tag
    try
      {
      // Create new tag
      Tag newTag = new()
        {
        Colour = this.NewTagColour.ToString(),
        fidUser = Global.APIClient.Session.User.UserID,
        Name = this.NewTagName,
        };
      // The new tag sorts after every existing tag. For example, existing sorts 0, 3 and 5 give 6,
      // and no tags give 0.
      newTag.Sort = this._Tags?.Any() == true ? (this._Tags.Max(t => t.Sort) + 1) : 0;
      Tag newTagModel = await Global.APIClient.Tags.Create(newTag);

      // Create view model
      TagViewModel newTagVM = new(newTagModel);

      // Add to collection
      this.Tags.Add(newTagVM);

      // Add tag to tag filter items
      this.Filter.AddNewTag(newTagVM);

      // Add tag to the quote
      await quote.ToggleTagCommandExecute(newTagVM);
      }
    catch (SytaBex.ClientAPI.Exceptions.APICommunicationException apiEx)
      {
      // Get error message
      string? errorMessage = await apiEx.GetResponseErrorMessageAsync();

      // Log
      Logger.Error(apiEx, "Error adding new tag: " + errorMessage);

      // Display a notification
      Global.Session.AddNotification(new NotificationMessage("Unable to add tag", errorMessage ?? apiEx.Message));
      }
    catch (Exception ex)
      {
      // Log
      Logger.Error(ex, "Error adding new tag");

      // Display a notification
      Global.Session.AddNotification(new NotificationMessage("Unable to add tag", ex.Message));
      }
    }

  #endregion
  }
