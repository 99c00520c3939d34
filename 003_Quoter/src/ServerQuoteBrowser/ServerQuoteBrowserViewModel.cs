/*
 * Lists quotes stored on the server, or quotes saved on this machine when the session is offline.
 * The list is filtered by status (live, archived or deleted), user scope and a modified-date
 * range, and quotes can be deleted, restored, archived, unarchived or reassigned one at a time or
 * in bulk. StartRefresh cancels any earlier fetch and runs RefreshQuotes on a worker task, which
 * builds and changes the bound collection and its sorted QueryableCollectionView through the UI
 * dispatcher. An appending refresh asks CalculateRequiredDateRange for only the days not yet
 * covered and skips quote numbers already listed. Every command is disabled while busy or offline,
 * and OnBusyChanged re-evaluates them each time IsBusy is assigned. Each row's PropertyChanged is
 * subscribed so CountSelected stays current, and those handlers are detached before the list is
 * replaced and on Dispose.
 */
using SytaBex.ClientAPI.Repositories;
using SytaBex.Models;
using NLog;
using Prism.Commands;
using Quoter.Extensions;
using Quoter.Leads;
using Quoter.UtilityClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Quoter.ServerQuoteBrowser
{
    /// <summary>
    /// Dispose only detaches the row handlers and empties the list; it does not cancel a fetch that
    /// is still running.
    /// </summary>
    public class ServerQuoteBrowserViewModel : ViewModel, IDisposable
    {
        /// <summary>
        /// Users offered as assignment targets; it is created only outside the designer, so
        /// UserList is null in design mode.
        /// </summary>
        LeadsToAssignUserList m_userList;

        /// <summary>
        /// Belongs to the latest StartRefresh; the previous source is cancelled when a new refresh
        /// begins, so a superseded fetch can drop its results once it checks the token.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// The DateFrom and DateTo filter values of the last completed fetch, not the narrowed
        /// range actually requested; a full reload clears them to null, and
        /// CalculateRequiredDateRange compares against them to tell whether the user widened the
        /// range.
        /// </summary>
        private DateTime? _lastFetchFromDate;
        private DateTime? _lastFetchToDate;
        private bool _isBusy;
        private bool _showDeleted = false;
        private bool _showArchived = false;
        private bool _showLive = true;
        private bool _AllSelected;
        /// <summary>
        /// True while AllSelected walks the rows, so Quote_PropertyChanged skips the per-row
        /// CountSelected notice and a single one is raised at the end instead.
        /// </summary>
        bool settingAllSelected = false;
        private bool _allUsers;
        private bool _teamUsers;
        /// <summary>
        /// Default range runs from BeginningOfDay one month before now to EndOfDay of today, both
        /// taken from local time.
        /// </summary>
        private DateTime? _dateFrom = DateTime.Now.AddMonths(-1).BeginningOfDay();
        private DateTime? _dateTo = DateTime.Now.EndOfDay();
        private ServerQuoteViewModel _selectedQuote;
        /// <summary>
        /// Replaced by a new collection on every full reload; appends add to the existing one.
        /// </summary>
        private BulkObservableCollection<ServerQuoteViewModel> _quotes = new BulkObservableCollection<ServerQuoteViewModel>();
        /// <summary>
        /// The sorted view the grid binds to; it is rebuilt whenever Quotes is replaced.
        /// </summary>
        private QueryableCollectionView _quotesView;
        private ICommand _refreshCommand;
        private ICommand _deleteQuoteCommand, _archiveQuoteCommand, _unarchiveQuoteCommand, _assignQuoteCommand, _restoreFromDeletionCommand;
        private ICommand _bulkDeleteQuotesCommand, _bulkRestoreFromDeletionCommand, _bulkArchiveQuotesCommand, _bulkUnarchiveQuotesCommand, _bulkAssignQuotesCommand;

        public ServerQuoteBrowserViewModel()
        {
            if (!this.InDesignMode())
            {
                // The loaded callback raises UserList so that bindings which read the list before
                // it finished loading pick it up.
                this.m_userList = new LeadsToAssignUserList(false, true, false)
                {
                    OnLoadedCallback = () =>
                    {
                        RaisePropertyChanged("UserList");
                    },
                };
            }
        }

        /// <summary>
        /// Every assignment re-evaluates every command's CanExecute, even when the value does not
        /// change. It is set from the worker task in RefreshQuotes as well as from StartRefresh.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                SetValue(ref _isBusy, value);
                OnBusyChanged();
            }
        }

        public bool IsOfflineMode
        {
            // False when there is no session.
            get { return Global.Session?.OfflineMode ?? false; }
        }

        public bool ShowDeleted
        {
            get { return _showDeleted; }
            // Live, archived and deleted are one choice (radio buttons), so only the one switched
            // on reloads.
            set => SetValueIfChanged(_showDeleted, value, v =>
            {
                _showDeleted = v;
                if (v)
                    StartRefresh(false);
            });
        }

        public bool ShowArchived
        {
            get { return _showArchived; }
            set => SetValueIfChanged(_showArchived, value, v =>
            {
                _showArchived = v;
                if (v)
                    StartRefresh(false);
            });
        }

        public bool ShowLive
        {
            get { return _showLive; }
            set => SetValueIfChanged(_showLive, value, v =>
            {
                _showLive = v;
                if (v)
                    StartRefresh(false);
            });
        }

        /// <summary>
        /// Applies the value to each row the view enumerates, so a view must already exist from a
        /// first refresh; CountSelected then counts over Quotes.
        /// </summary>
        public bool AllSelected
        {
            get { return _AllSelected; }

            set
            {
                // The flag is raised before the loop so that each row's Selected change does not
                // raise its own CountSelected notification.
                settingAllSelected = true;
                SetValue(ref _AllSelected, value);
                foreach (var q in QuotesView.Cast<ServerQuoteViewModel>())
                    q.Selected = value;
                settingAllSelected = false;
                RaisePropertyChanged("CountSelected");
            }
        }

        public int CountSelected
        {
            get
            {
                // Zero when Quotes is null; it counts the whole list, not just the view.
                return Quotes?.Cast<ServerQuoteViewModel>()?.Count(q => q.Selected) ?? 0;
            }
        }

        /// <summary>
        /// With neither AllUsers nor TeamUsers set, RefreshQuotes limits the fetch to the current
        /// user, and TeamUsers limits it to the user's team. Neither setter reloads, so a change
        /// takes effect at the next refresh.
        /// </summary>
        public bool AllUsers
        {
            get { return _allUsers; }
            set { SetValue(ref _allUsers, value); }
        }

        public bool TeamUsers
        {
            get { return _teamUsers; }
            set { SetValue(ref _teamUsers, value); }
        }

        /// <summary>
        /// Changing either date does not fetch by itself. A later refresh reads the fields, and an
        /// appending refresh fetches only the days outside what is already loaded.
        /// </summary>
        public DateTime? DateFrom
        {
            get
            {
                return _dateFrom;
            }
            set
            {
                SetValue(ref _dateFrom, value);
            }
        }

        public DateTime? DateTo
        {
            get { return _dateTo; }
            set
            {
                SetValue(ref _dateTo, value);
            }
        }

        public ServerQuoteViewModel SelectedQuote
        {
            get { return _selectedQuote; }
            set { SetValue(ref _selectedQuote, value); }
        }

        public BulkObservableCollection<ServerQuoteViewModel> Quotes
        {
            get { return _quotes; }
            set { SetValue(ref _quotes, value); }
        }

        public QueryableCollectionView QuotesView
        {
            get { return _quotesView; }
            set { SetValue(ref _quotesView, value); }
        }

        public LeadsToAssignUserList UserList
        {
            get { return this.m_userList; }
        }

        /// <summary>
        /// Refresh appends: it keeps the loaded rows and fetches only the uncovered part of the
        /// date range, whereas switching between live, archived and deleted reloads from scratch.
        /// Each command is created on first read and is enabled only when the view model is neither
        /// busy nor offline.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    _refreshCommand = new DelegateCommand(
                        () => StartRefresh(true),
                        () => !IsBusy && !IsOfflineMode);
                }

                return _refreshCommand;
            }
        }

        /// <summary>
        /// Takes the row as its parameter. The handler's success result is discarded, and a failure
        /// shows its own message box.
        /// </summary>
        public ICommand DeleteQuoteCommand
        {
            get
            {
                if (_deleteQuoteCommand == null)
                {
                    _deleteQuoteCommand = new DelegateCommand<ServerQuoteViewModel>(
                        async (q) => await OnDeleteQuote(q),
                        q => !IsBusy && !IsOfflineMode);
                }

                return _deleteQuoteCommand;
            }
        }

        public ICommand ArchiveQuoteCommand
        {
            get
            {
                if (_archiveQuoteCommand == null)
                {
                    _archiveQuoteCommand = new DelegateCommand<ServerQuoteViewModel>(
                        async (q) => await OnArchiveQuote(q),
                        q => !IsBusy && !IsOfflineMode);
                }

                return _archiveQuoteCommand;
            }
        }
        public ICommand UnarchiveQuoteCommand
        {
            get
            {
                if (_unarchiveQuoteCommand == null)
                {
                    _unarchiveQuoteCommand = new DelegateCommand<ServerQuoteViewModel>(
                        async (q) => await OnUnarchiveQuote(q),
                        q => !IsBusy && !IsOfflineMode);
                }

                return _unarchiveQuoteCommand;
            }
        }

        public ICommand AssignQuoteCommand
        {
            get
            {
                if (_assignQuoteCommand == null)
                {
                    _assignQuoteCommand = new DelegateCommand<ServerQuoteViewModel>(
                        async (q) => await OnAssignQuote(q),
                        q => !IsBusy && !IsOfflineMode);
                }

                return _assignQuoteCommand;
            }
        }

        public ICommand RestoreFromDeletionCommand
        {
            get
            {
                if (_restoreFromDeletionCommand == null)
                {
                    _restoreFromDeletionCommand = new DelegateCommand<ServerQuoteViewModel>(
                        async (q) => await OnRestoreFromDeletion(q),
                        q => !IsBusy && !IsOfflineMode);
                }

                return _restoreFromDeletionCommand;
            }
        }

        /// <summary>
        /// Acts on every row with Selected set, after a confirmation dialog.
        /// </summary>
        public ICommand BulkDeleteQuotesCommand
        {
            get
            {
                if (_bulkDeleteQuotesCommand == null)
                {
                    _bulkDeleteQuotesCommand = new DelegateCommand(
                        async () => await BulkDeleteQuotes(),
                        () => !IsBusy && !IsOfflineMode);
                }

                return _bulkDeleteQuotesCommand;
            }
        }

        public ICommand BulkRestoreFromDeletionCommand
        {
            get
            {
                if (_bulkRestoreFromDeletionCommand == null)
                {
                    _bulkRestoreFromDeletionCommand = new DelegateCommand(
                        async () => await BulkRestoreFromDeletion(),
                        () => !IsBusy && !IsOfflineMode);
                }

                return _bulkRestoreFromDeletionCommand;
            }
        }

        public ICommand BulkArchiveQuotesCommand
        {
            get
            {
                if (_bulkArchiveQuotesCommand == null)
                {
                    _bulkArchiveQuotesCommand = new DelegateCommand(
                        async () => await BulkArchiveQuotes(),
                        () => !IsBusy && !IsOfflineMode);
                }

                return _bulkArchiveQuotesCommand;
            }
        }

        public ICommand BulkUnarchiveQuotesCommand
        {
            get
            {
                if (_bulkUnarchiveQuotesCommand == null)
                {
                    _bulkUnarchiveQuotesCommand = new DelegateCommand(
                        async () => await BulkUnarchiveQuotes(),
                        () => !IsBusy && !IsOfflineMode);
                }

                return _bulkUnarchiveQuotesCommand;
            }
        }

        /// <summary>
        /// The parameter is the target user chosen from UserList.
        /// </summary>
        public ICommand BulkAssignQuotesCommand
        {
            get
            {
                if (_bulkAssignQuotesCommand == null)
                {
                    _bulkAssignQuotesCommand = new DelegateCommand<LeadsAssignToUserModel>(
                        async (u) => await BulkAssignQuotes(u),
                        u => !IsBusy && !IsOfflineMode);
                }

                return _bulkAssignQuotesCommand;
            }
        }

        /// <summary>
        /// The old token is cancelled before the new source is made, so a fetch still in flight
        /// drops its results when it checks. The fetch runs as a detached task; RefreshQuotes
        /// catches its own errors and clears IsBusy in its finally block.
        /// </summary>
        public void StartRefresh(bool append)
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            IsBusy = true;
            Task.Run(() => RefreshQuotes(append, _cancellationTokenSource.Token));
        }

        /// <summary>
        /// Reading each command property here also creates any command that has not been made yet.
        /// </summary>
        private void OnBusyChanged()
        {
            (RefreshCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            (DeleteQuoteCommand as DelegateCommand<ServerQuoteViewModel>)?.RaiseCanExecuteChanged();
            (ArchiveQuoteCommand as DelegateCommand<ServerQuoteViewModel>)?.RaiseCanExecuteChanged();
            (UnarchiveQuoteCommand as DelegateCommand<ServerQuoteViewModel>)?.RaiseCanExecuteChanged();
            (AssignQuoteCommand as DelegateCommand<ServerQuoteViewModel>)?.RaiseCanExecuteChanged();
            (RestoreFromDeletionCommand as DelegateCommand<ServerQuoteViewModel>)?.RaiseCanExecuteChanged();
            (BulkDeleteQuotesCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            (BulkRestoreFromDeletionCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            (BulkArchiveQuotesCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            (BulkUnarchiveQuotesCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            (BulkAssignQuotesCommand as DelegateCommand<LeadsAssignToUserModel>)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Fetches quotes for the current filters and merges them into Quotes. With append false
        /// the list and view are rebuilt; with append true, only rows with new quote numbers are
        /// added. It runs off the UI thread, so the bound collection and view are created and
        /// changed through the dispatcher.
        /// </summary>
        public async Task RefreshQuotes(bool append, CancellationToken cancellationToken)
        {
            await Task.Delay(10);
            try
            {
                IsBusy = true;
                // A full reload forgets the last fetched range and detaches the old rows'
                // handlers, because Quotes is replaced below.
                if (!append)
                {
                    _lastFetchFromDate = null;
                    _lastFetchToDate = null;
                    RemovePropertyChanged_EventFrom(Quotes);
                }

                DateTime? dateToFetchFrom = null;
                DateTime? dateToFetchTo = null;
                CalculateRequiredDateRange(append, out dateToFetchFrom, out dateToFetchTo);
                // An empty or inverted range means nothing new is needed. For example, an append
                // with unchanged dates over quotes spanning day 11 to day 19 gives from = start of
                // day 19 and to = end of day 11, so it returns without a call. If every loaded
                // quote falls on one day, that day is fetched again and duplicates are skipped. A
                // null bound compares false here, so the fetch goes ahead.
                if (dateToFetchFrom >= dateToFetchTo)
                {
                    IsBusy = false;
                    return;
                }

                var client = Global.APIClient.Quotes;
                // Either bound is null when its date filter is empty. The server call receives it
                // as is, and in the offline filter the negated comparisons are true against null,
                // so that side stays open.
                var fromDate = dateToFetchFrom;
                var toDate = dateToFetchTo;
                // ShowLive is not read here; the live view is the case where ShowArchived and
                // ShowDeleted are both false.
                QuotesRespository.ArchivalStatus? includeLive = ShowArchived
                    ? QuotesRespository.ArchivalStatus.Archived
                    : QuotesRespository.ArchivalStatus.NotArchived;
                bool? includeDeleted = ShowDeleted;
                // With neither flag set, the fetch covers only the current user's quotes. With the
                // team flag set, it covers the session's team, and teamId stays null if the user
                // has no team membership. With only all users set, there is no user or team
                // filter.
                var userId = null as int?;
                if (!_allUsers && !_teamUsers)
                    userId = Global.Session.UserID;
                var teamId = null as int?;
                if (_teamUsers)
                    teamId = Global.APIClient.Session.TeamMember?.fidTeam;
                // Offline, the list holds the quotes saved on this machine (opened by number),
                // within the same dates the server would use.
                IEnumerable<SytaBex.Models.QuoteHeader> fetchedQuotes = IsOfflineMode
                    ? new Quoter.OfflineMode.QuoteRepository().Quotes
                        .Where(q => !(q.Modified < fromDate) && !(q.Modified > toDate))
                        .Select(q => new SytaBex.Models.QuoteHeader { idQuote = q.QuoteID, QuoteNumber = q.QuoteNumber, ClientName = q.ClientName, Status = q.Status, UserName = q.UserName, Created = q.Created, Modified = q.Modified })
                        .ToList()
                    : await client.GetWithFilter(
                    fromDate, toDate, null, null, includeLive, includeDeleted,
                    userId: userId, teamId: teamId,
                    cancellationToken: cancellationToken);
                // A superseded fetch stops here without touching the list; the finally block still
                // clears IsBusy.
                if (cancellationToken.IsCancellationRequested) return;

                // A full reload, or a missing list, starts a fresh collection created on the UI
                // thread.
                if (Quotes == null || !append)
                    Quotes = Application.Current.Dispatcher.Invoke(() => new BulkObservableCollection<ServerQuoteViewModel>());
                // Rows are built on the UI thread because the filter reads Quotes. Quotes whose
                // number is already listed are skipped, so overlapping append ranges add no
                // duplicates. Each new row is subscribed so that its Selected changes update
                // CountSelected.
                var toAdd = Application.Current.Dispatcher.Invoke(() =>
                {
                    var toReturn = fetchedQuotes.Where(q => !Quotes.Any(eq => eq.Quote.QuoteNumber == q.QuoteNumber))
                        .Select(q => new ServerQuoteViewModel(q))
                        .ToList();
                    foreach (var add in toReturn)
                    {
                        add.PropertyChanged += Quote_PropertyChanged;
                    }

                    return toReturn;
                });
                // An append adds to the list the grid is bound to, so it runs on the UI thread.
                Application.Current.Dispatcher.Invoke(() => Quotes.AddRangeBulk(toAdd));
                // Stores the filter dates rather than the narrowed range that was fetched, so the
                // next append compares the user's filter against what it was. An early return or
                // an error leaves these fields as they were.
                _lastFetchFromDate = _dateFrom;
                _lastFetchToDate = _dateTo;

                // A replaced collection needs a new view, because the old view still wraps the
                // previous list; the new view sorts the most recently modified quotes first.
                if (QuotesView == null || QuotesView.SourceCollection != Quotes)
                {
                    QuotesView = Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Create the QueryableCollectionView with data
                        var collectionView = new QueryableCollectionView(Quotes);

                        // Configure sort by Modified descending
                        collectionView.SortDescriptors.Add(new SortDescriptor
                        {
                            Member = "Quote.Modified",
                            SortDirection = System.ComponentModel.ListSortDirection.Descending
                        });

                        return collectionView;
                    });
                }
                else
                {
                    // If QuotesView already exists, refresh it to reflect any changes in Quotes.
                    // The grid is bound to it, so this runs on the UI thread.
                    Application.Current.Dispatcher.Invoke(() => QuotesView.Refresh());
                }

                foreach (var quote in Quotes)
                {
                    quote._loaded = true;
                }

                // Rows were added or replaced, so the selection count is read again.
                RaisePropertyChanged("CountSelected");
            }
            catch (TaskCanceledException)
            {
            }
            catch (SytaBex.ClientAPI.Exceptions.APICommunicationException ex)
            {
                // Server communication errors show the response's error text rather than the
                // exception message.
                string message = await ex.GetResponseErrorMessageAsync();
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error));
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error));
            }
            finally
            {
                // Runs on every path, including cancellation, so the busy state is never left set
                // by this call.
                IsBusy = false;
            }
        }

        /// <summary>
        /// A null list and null rows are skipped.
        /// </summary>
        private void RemovePropertyChanged_EventFrom(IEnumerable<ServerQuoteViewModel> objects)
        {
            if (objects == null)
                return;
            foreach (var item in objects)
                if (item != null)
                    item.PropertyChanged -= Quote_PropertyChanged;
        }

        /// <summary>
        /// Handles each row's PropertyChanged. Only Selected matters, and it is ignored while
        /// AllSelected sets rows in bulk.
        /// </summary>
        private void Quote_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (settingAllSelected)
                return;
            if (e.PropertyName == "Selected")
            {
                RaisePropertyChanged("CountSelected");
            }
        }

        /// <summary>
        /// Returns the modified-date range to fetch. A full reload, or an append with nothing
        /// loaded, uses DateFrom to DateTo. An append compares the filter with the lowest and
        /// highest Modified among the loaded quotes. A bound widened past both the last filter and
        /// the loaded quotes is fetched up to the opposite loaded extreme. Example: filter was day
        /// 10 to day 20, loaded quotes span day 11 to day 19, and DateFrom moves to day 5; this
        /// gives from day 5 start to day 11 end.
        /// </summary>
        private void CalculateRequiredDateRange(bool appending,
            out DateTime? from, out DateTime? to)
        {
            DateTime? resultingFrom = null;
            DateTime? resultingTo = null;
            if (appending && Quotes?.Any()==true)
            {
                var lowestFetched = Quotes?.Min(q => q.Quote.Modified);
                var highestFetched = Quotes?.Max(q => q.Quote.Modified);

                // If DateTo moved past both the last filter end and the newest loaded quote, fetch
                // forward to it. Otherwise end at the oldest loaded quote, so only a widened
                // DateFrom can add rows. When DateTo is not past even the oldest loaded quote,
                // resultingTo stays null and falls back to DateTo below.
                if (_dateTo > _lastFetchToDate && _dateTo > highestFetched)
                    resultingTo = _dateTo;
                else if (_dateTo > lowestFetched)
                    resultingTo = lowestFetched;

                // Mirrors the check above: a DateFrom widened past both the last filter start and
                // the oldest loaded quote is fetched from; otherwise the range starts at the
                // newest loaded quote.
                if (_dateFrom < _lastFetchFromDate && _dateFrom < lowestFetched)
                    resultingFrom = _dateFrom;
                else if (_dateFrom < highestFetched)
                    resultingFrom = highestFetched;
            }
            else
            {
                resultingFrom = _dateFrom;
                resultingTo = _dateTo;
            }
            // Bounds are widened to whole days, with from moved to BeginningOfDay and to moved to
            // EndOfDay. When no bound was chosen, the filter dates are used instead; a bound stays
            // null only when neither a chosen value nor a filter date exists.
            if (resultingFrom.HasValue || _dateFrom.HasValue)
                resultingFrom = resultingFrom.HasValue ? resultingFrom.Value.BeginningOfDay() : _dateFrom.Value.BeginningOfDay();
            if (resultingTo.HasValue || _dateTo.HasValue)
                resultingTo = resultingTo.HasValue ? resultingTo.Value.EndOfDay() : _dateTo.Value.EndOfDay();
            from = resultingFrom;
            to = resultingTo;
        }

        /// <summary>
        /// Runs one server action for a row and reports whether it succeeded. On success the row is
        /// removed from Quotes on the UI thread, unless removeFromList is false. On any exception,
        /// the exception message is formatted into errorMessageFormat at {0} and shown, and false
        /// is returned, which the bulk loops take as the signal to stop.
        /// </summary>
        private async Task<bool> PerformDeleteRestoreFunction(Func<ServerQuoteViewModel, Task> function, ServerQuoteViewModel sqi, string errorMessageFormat, bool removeFromList = true)
        {
            try
            {
                await function.Invoke(sqi);
                if(removeFromList)
                {
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        Quotes?.Remove(sqi);
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(string.Format(errorMessageFormat, ex.Message));
                });
                return false;
            }
        }

        /// <summary>
        /// A null row returns false without a call. QuoteDeleted is published with the quote id
        /// only after the server delete succeeds.
        /// </summary>
        private async Task<bool> OnDeleteQuote(ServerQuoteViewModel sqi)
        {
            if (sqi != null)
            {
                return await PerformDeleteRestoreFunction(async s =>
                {
                    await Global.APIClient.Quotes.Delete(s.Quote.idQuote);
                    Global.EventAggregator.GetEvent<Events.QuoteDeleted>().Publish(s.Quote.idQuote);
                }, sqi, "Unable to delete quote: {0}");
            }
            return false;
        }

        /// <summary>
        /// Like archive and unarchive, this removes the row after success, because the quote's
        /// status no longer matches the single status the list is showing.
        /// </summary>
        private async Task<bool> OnRestoreFromDeletion(ServerQuoteViewModel sqi)
        {
            if (sqi != null)
            {
                return await PerformDeleteRestoreFunction(async s =>
                {
                    await Global.APIClient.Quotes.RestoreFromDeletion(s.Quote.idQuote);
                }, sqi, "Unable to restore quote: {0}");
            }
            return false;
        }

        /// <summary>
        /// Restores the quote from the archive by id; on success the row leaves the list.
        /// </summary>
        private async Task<bool> OnUnarchiveQuote(ServerQuoteViewModel sqi)
        {
            if (sqi != null)
            {
                return await PerformDeleteRestoreFunction(async s =>
                {
                    await Global.APIClient.Quotes.RestoreFromArchive(s.Quote.idQuote);
                }, sqi, "Unable to restore quote from archive: {0}");
            }
            return false;
        }

        /// <summary>
        /// Archives the quote by id; on success the row leaves the list.
        /// </summary>
        private async Task<bool> OnArchiveQuote(ServerQuoteViewModel sqi)
        {
            if (sqi != null)
            {
                return await PerformDeleteRestoreFunction(async s =>
                {
                    await Global.APIClient.Quotes.Archive(s.Quote.idQuote);
                }, sqi, "Unable to archive quote: {0}");
            }
            return false;
        }

        /// <summary>
        /// AssignedTo must be set beforehand, because the server call reads its UserID; the quote
        /// is identified by QuoteNumber, not idQuote. After success, the row's shown user name and
        /// the header's fidUser are updated locally, and QuoteAssigned is published with that
        /// header. The row stays in the list.
        /// </summary>
        private async Task<bool> OnAssignQuote(ServerQuoteViewModel sqi)
        {
            if (sqi != null)
            {
                return await PerformDeleteRestoreFunction(async s =>
                {
                    await Global.APIClient.Quotes.ReassignQuote(s.Quote.QuoteNumber, s.AssignedTo.UserID);
                    // The name is FirstName and Surname joined by a space.
                    s.UserName = s.AssignedTo?.FirstName + " " + s.AssignedTo?.Surname;
                    s.Quote.fidUser = s.AssignedTo.UserID;
                    Global.EventAggregator.GetEvent<Events.QuoteAssigned>().Publish(s.Quote);
                }, sqi, "Unable to assign quote: {0}", false);
            }
            return false;
        }

        /// <summary>
        /// Confirms first, then works through a snapshot of the selected rows. The ToList copy
        /// matters because each successful delete removes its row from Quotes. The loop stops at
        /// the first failure, leaving the later selected rows untouched.
        /// </summary>
        private async Task BulkDeleteQuotes()
        {
            if (MessageBox.Show(
                "Are you sure you want to delete the selected quotes?",
                "Delete Quotes", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            var selectedQuotes = Quotes?.Cast<ServerQuoteViewModel>().Where(q => q.Selected).ToList();
            if (selectedQuotes?.Any() == true)
            {
                foreach (var quote in selectedQuotes)
                {
                    var result = await OnDeleteQuote(quote);
                    if (!result) break;
                    await Task.Delay(50); // Small delay for UI responsiveness
                }
            }
        }

        /// <summary>
        /// Same flow as BulkDeleteQuotes, with each row restored from deletion and removed from the
        /// list on success.
        /// </summary>
        private async Task BulkRestoreFromDeletion()
        {
            if (MessageBox.Show(
                "Are you sure you want to restore the selected quotes from deletion?",
                "Restore Quotes", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            var selectedQuotes = Quotes?.Cast<ServerQuoteViewModel>().Where(q => q.Selected).ToList();
            if (selectedQuotes?.Any() == true)
            {
                foreach (var quote in selectedQuotes)
                {
                    var result = await OnRestoreFromDeletion(quote);
                    if (!result) break;
                    await Task.Delay(50); // Small delay for UI responsiveness
                }
            }
        }

        /// <summary>
        /// Same flow as BulkDeleteQuotes, with each row archived and removed from the list on
        /// success.
        /// </summary>
        private async Task BulkArchiveQuotes()
        {
            if (MessageBox.Show(
                "Are you sure you want to archive the selected quotes?",
                "Archive Quotes", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            var selectedQuotes = Quotes?.Cast<ServerQuoteViewModel>().Where(q => q.Selected).ToList();
            if (selectedQuotes?.Any() == true)
            {
                foreach (var quote in selectedQuotes)
                {
                    var result = await OnArchiveQuote(quote);
                    if (!result) break;
                    await Task.Delay(50); // Small delay for UI responsiveness
                }
            }
        }

        /// <summary>
        /// Same flow as BulkDeleteQuotes, with each row restored from the archive and removed from
        /// the list on success.
        /// </summary>
        private async Task BulkUnarchiveQuotes()
        {
            if (MessageBox.Show(
                "Are you sure you want to restore the selected quotes from the archive?",
                "Restore Quotes", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            var selectedQuotes = Quotes?.Cast<ServerQuoteViewModel>().Where(q => q.Selected).ToList();
            if (selectedQuotes?.Any() == true)
            {
                foreach (var quote in selectedQuotes)
                {
                    var result = await OnUnarchiveQuote(quote);
                    if (!result) break;
                    await Task.Delay(50); // Small delay for UI responsiveness
                }
            }
        }

        /// <summary>
        /// The user must be non-null, because the confirmation reads its names. Each row gets
        /// AssignedTo through SetAssignedToWithoutServerUpdate before OnAssignQuote reads it. Rows
        /// are not removed from the list, and a failure stops the loop.
        /// </summary>
        private async Task BulkAssignQuotes(LeadsAssignToUserModel assignToUser)
        {
            if (MessageBox.Show(
                $"Are you sure you want to assign the selected quotes to {assignToUser.FirstName} {assignToUser.Surname}?",
                "Assign Quotes", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            var selectedQuotes = Quotes?.Cast<ServerQuoteViewModel>().Where(q => q.Selected).ToList();
            if (selectedQuotes?.Any() == true)
            {
                foreach (var quote in selectedQuotes)
                {
                    quote.SetAssignedToWithoutServerUpdate(assignToUser);
                    var result = await OnAssignQuote(quote);
                    if (!result) break;
                    await Task.Delay(50); // Small delay for UI responsiveness
                }
            }
        }

        /// <summary>
        /// Handlers are detached before clearing, so the cleared rows keep no event link back to
        /// this view model.
        /// </summary>
        public void Dispose()
        {
            RemovePropertyChanged_EventFrom(Quotes);
            Quotes?.Clear();
        }
    }
}
