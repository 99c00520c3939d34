/*
 * Holds the stage board's active filters as an ordered observable list and applies them all as one
 * predicate on a WPF collection view, which is registered through Filter and re-run by Refresh.
 * Commands and bound properties add or replace filters of each kind, and every change to the list
 * is written to a preferences store. At construction, tag, user and team option lists are loaded
 * in the background before saved filters are restored, because restoring looks saved ids up in
 * those lists. Option lists are reloaded on matching dashboard refresh events until logout
 * unsubscribes them.
 */
using System;
using Quoter.Events;
using System.Linq;
using NLog;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using System.ComponentModel;
using Prism.Commands;
using System.Collections.ObjectModel;
using Quoter.Tags;
using SytaBex.Models;
using Quoter.Extensions;
using Quoter.DashBoard.Widgets.StageBoard.Filters;
using System.Collections.Generic;
using System.Text.Json;
using Prism.Events;
using System.Collections.Specialized;
using System.Windows.Threading;
using LazyCache.Providers;

namespace Quoter.DashBoard.Widgets.StageBoard
{
    public class StageBoardFilter : ViewModel
    {
        static readonly Logger _Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set while saved filters are being restored, so each restored filter's collection change
        /// does not write preferences; SaveFilterPreferences returns early while it is true.
        /// </summary>
        private bool _suppressFilterPreferenceSave;
        /// <summary>
        /// Kept from the last call to Filter so Refresh can re-run the predicate; until Filter is
        /// called it is null and Refresh does nothing.
        /// </summary>
        ICollectionView _collectionView;
        /// <summary>
        /// Null means not loaded yet; the Tags getter starts loading in that state.
        /// </summary>
        ObservableCollection<TagFilterSourceItem> _Tags;
        /// <summary>
        /// Starts as an empty list, unlike tags and teams, so reading Users never starts a load;
        /// only RefreshOptions fills it.
        /// </summary>
        ObservableCollection<UserFilterSourceItem> _Users = new ObservableCollection<UserFilterSourceItem>();
        ObservableCollection<TeamFilterSourceItem> _Teams;
        /// <summary>
        /// Default picker range runs from seven days before now to the end of today;
        /// ResetFilterControlValues uses the same defaults.
        /// </summary>
        DateTime _DateFilterFrom = DateTime.Now.Subtract(TimeSpan.FromDays(7));
        DateTime _DateFilterTo = DateTime.Now.EndOfDay();
        string _ContainsFilterString;
        /// <summary>
        /// Bounds default to 0 and 100, the same fallbacks used when a saved closure percent filter
        /// has no min or max.
        /// </summary>
        int _RatingFilterMin = 0;
        int _RatingFilterMax = 100;
        readonly StageBoardFilterPreferencesManager _filterPreferences = new StageBoardFilterPreferencesManager();

        public bool HasFilters => Filters.Any();

        /// <summary>
        /// Each command is created on first read of its property and the same instance is returned
        /// afterwards.
        /// </summary>
        ICommand _RemoveFilterCommand;
        ICommand _ClearFiltersCommand;
        ICommand _AddMyQuotesFilterCommand;
        ICommand _AddMyTeamFilterCommand;
        ICommand _AddTeamFilterCommand;
        ICommand _AddTagFilterCommand;
        ICommand _AddUserFilterCommand;
        ICommand _AddUserAttachedFilterCommand;
        ICommand _AddArchivedQuotesFilterCommand;
        ICommand _AddContainsFilterCommand;
        ICommand _AddLiveQuotesFilterCommand;
        ICommand _AddDateRangeFilterCommand;
        ICommand _AddCustomDateRangeFilterCommand;
        ICommand _AddClosureDateRangeFilterCommand;
        ICommand _AddCustomClosureDateRangeFilterCommand;
        ICommand _AddZeroRatingFilterCommand;

        public ObservableCollection<TagFilterSourceItem> Tags 
        { 
            // A read while _Tags is null starts LoadTags on the thread pool and returns null;
            // bindings see the list once LoadTags assigns Tags through the notifying setter.
            get
            {
                if (_Tags != null)
                    return _Tags;
                Task.Run(LoadTags);
                return null;
            }
            set { SetValue(ref _Tags, value); }
        }

        public ObservableCollection<TeamFilterSourceItem> Teams
        {
            // Same lazy pattern as Tags: null is returned and LoadTeams is started until a team
            // list has been assigned.
            get
            {
                if (_Teams != null)
                    return _Teams;
                Task.Run(LoadTeams);
                return null;
            }
            set { SetValue(ref _Teams, value); }
        }

        public ObservableCollection<UserFilterSourceItem> Users
        {
            get => _Users;
            set { SetValue(ref _Users, value); }
        }

        /// <summary>
        /// Order matters: FilterFunction runs filters in this order, and RefreshFilterControlValues
        /// takes the last filter of each kind.
        /// </summary>
        public ObservableCollection<StageBoardFilterItem> Filters { get; set; } = new ObservableCollection<StageBoardFilterItem>();

        public DateTime DateFilterFrom
        {
            get => _DateFilterFrom;
            set
            {
                // Only stores the picked date; no filter changes until a custom range command
                // reads it.
                SetValueIfChanged(ref _DateFilterFrom, value);
            }
        }
        
        public DateTime DateFilterTo
        {
            get => _DateFilterTo;
            set
            {
                SetValueIfChanged(ref _DateFilterTo, value);
            }
        }

        public int RatingFilterMin
        {
            get => _RatingFilterMin;
            set
            {
                // The field is written before the comparison, so when raising min above max calls
                // the max setter, that setter sees the new min and does not push it back. Example:
                // max 40, min set to 60 gives max 60 and a 60..60 filter.
                SetValueIfChanged(_RatingFilterMin, value, v => {
                    _RatingFilterMin = v;
                    if (v > RatingFilterMax)                   
                        RatingFilterMax = v;
                    AddRatingsFilter();
                });
            }
        }

        public int RatingFilterMax
        {
            get => _RatingFilterMax;
            set
            {
                // Mirror of the min setter: lowering max below min pulls min down to the same
                // value before the filter is rebuilt.
                SetValueIfChanged(_RatingFilterMax, value, v => {
                    _RatingFilterMax = v;
                    if (v < RatingFilterMin)                   
                        RatingFilterMin = v;
                    AddRatingsFilter();
                });
            }
        }

        private void AddRatingsFilter()
        {
            // Built from the current bounds before the old one is removed, so exactly one closure
            // percent filter of this type is left.
            var ratingFilter = new ClosurePercentFilter(RatingFilterMin, RatingFilterMax);
            RemoveFiltersOfType<ClosurePercentFilter>();
            ratingFilter.AddToFilters(Filters);
            Refresh();
        }

        public string ContainsFilterString
        {
            get => _ContainsFilterString;
            set {
                // Each text change replaces the contains filter; blank or whitespace text just
                // removes it.
                SetValueIfChanged(_ContainsFilterString, value, v => {
                    _ContainsFilterString = v;
                    AddContains();
                });
            }
        }

        // Dropped at logout, so a closed stage board reloads no more option lists.
        private readonly List<SubscriptionToken> _subscriptionTokens = new List<SubscriptionToken>();

        public StageBoardFilter()
        {
            // Attached first, so filters added during restore or by commands update HasFilters and
            // trigger saves.
            Filters.CollectionChanged += Filters_CollectionChanged;
            // Handled on a background thread and only for the All or StageBoard refresh items; it
            // reloads the option lists and leaves the active filters as they are.
            _subscriptionTokens.Add(Global.EventAggregator.GetEvent<DashboardRefresh>().Subscribe(async r => await RefreshOptions(), ThreadOption.BackgroundThread, false, ri => ri == DashboardRefresh.RefreshItem.All || ri == DashboardRefresh.RefreshItem.StageBoard));
            _subscriptionTokens.Add(Global.EventAggregator.GetEvent<UserLogoutEvent>().Subscribe(OnUserLogout));
            // Started on the thread pool, so the constructor returns before any options or saved
            // filters exist.
            Task.Run(InitialiseFilterOptions);
        }

        private void OnUserLogout()
        {
            // Disposing each token unsubscribes it; clearing the list means a later logout has
            // nothing left to dispose.
            foreach (var token in _subscriptionTokens) token.Dispose();
            _subscriptionTokens.Clear();
        }

        /// <summary>
        /// Options are loaded first because team, tag and user filters are restored by looking
        /// their ids up in Teams, Tags and Users; an id not found there is skipped.
        /// </summary>
        private async Task InitialiseFilterOptions()
        {
            await RefreshOptions();
            await RestoreSavedFilters();
        }

        private async Task RefreshOptions()
        {
            try
            {
                // The three loads run at once; each catches and logs its own failure, so one
                // failing list leaves the others to be assigned.
                await Task.WhenAll(
                    LoadTags(),
                    LoadUsers(), 
                    LoadTeams());
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "Failed refreshing stage board filter options");
            }
        }

        private async Task RestoreSavedFilters()
        {
            var savedFilters = _filterPreferences.Load();
            // With nothing saved, the dispatcher is never touched.
            if (!savedFilters.Any())
                return;

            try
            {
                // Runs on the UI dispatcher so the bound Filters collection and property
                // notifications change on the thread that owns the view.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // If filters were added while options were still loading, the saved set is not
                    // applied, so what is already there stays.
                    if (Filters.Any())
                        return;

                    _suppressFilterPreferenceSave = true;
                    try
                    {
                        foreach (StageBoardSavedFilter savedFilter in savedFilters)
                        {
                            RestoreSavedFilter(savedFilter);
                        }

                        // Control values are synced and the view refreshed once, after every saved
                        // filter has been added.
                        RefreshFilterControlValues();
                        Refresh();
                    }
                    finally
                    {
                        _suppressFilterPreferenceSave = false;
                    }

                    // One save after the restore writes the final list, which drops saved filters
                    // whose team, tag or user could not be found.
                    SaveFilterPreferences();
                });
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "Failed restoring stage board filters");
                // Clears the flag on this path too so later filter changes are saved again.
                _suppressFilterPreferenceSave = false;
            }
        }

        private void RestoreSavedFilter(StageBoardSavedFilter savedFilter)
        {
            // Types not listed here add nothing, and the date cases add nothing when the saved
            // date is missing.
            switch (savedFilter.Type)
            {
                case StageBoardSavedFilterTypes.MyQuotes:
                    new MyQuotesFilter().AddToFilters(Filters);
                    break;
                case StageBoardSavedFilterTypes.Team:
                    RestoreTeamFilter(savedFilter.TeamId);
                    break;
                case StageBoardSavedFilterTypes.Tag:
                    RestoreTagFilter(savedFilter.TagId);
                    break;
                case StageBoardSavedFilterTypes.User:
                    RestoreUserFilter(savedFilter.UserId);
                    break;
                case StageBoardSavedFilterTypes.AttachedUser:
                    RestoreAttachedUserFilter(savedFilter.UserId);
                    break;
                case StageBoardSavedFilterTypes.CreatedFrom:
                    if (savedFilter.Date.HasValue)
                        new DateFromFilter(savedFilter.Date.Value).AddToFilters(Filters);
                    break;
                case StageBoardSavedFilterTypes.CreatedTo:
                    if (savedFilter.Date.HasValue)
                        new DateToFilter(savedFilter.Date.Value).AddToFilters(Filters);
                    break;
                case StageBoardSavedFilterTypes.ExpectedClosureFrom:
                    if (savedFilter.Date.HasValue)
                        new ExpectedClosureDateFromFilter(savedFilter.Date.Value).AddToFilters(Filters);
                    break;
                case StageBoardSavedFilterTypes.ExpectedClosureTo:
                    if (savedFilter.Date.HasValue)
                        new ExpectedClosureDateToFilter(savedFilter.Date.Value).AddToFilters(Filters);
                    break;
                case StageBoardSavedFilterTypes.ClosurePercent:
                    RestoreClosurePercentFilter(savedFilter.Min, savedFilter.Max);
                    break;
            }
        }

        private void RestoreTeamFilter(int? teamId)
        {
            if (!teamId.HasValue)
                return;

            // While Teams is still null this read starts another load and yields null, so the
            // saved team filter is skipped.
            var team = Teams?.FirstOrDefault(t => t.TeamID == teamId.Value);
            if (team != null)
                new TeamFilter(team.Team).AddToFilters(Filters);
        }

        private void RestoreTagFilter(int? tagId)
        {
            if (!tagId.HasValue)
                return;

            // As with teams, a tag id not present in the loaded Tags, or Tags still null, means no
            // filter is added.
            var tag = Tags?.FirstOrDefault(t => t.Tag.Id == tagId.Value);
            if (tag != null)
                new TaggedWithFilter(tag.Tag).AddToFilters(Filters);
        }

        private void RestoreUserFilter(int? userId)
        {
            var user = GetUser(userId);
            if (user != null)
                new UserFilter(user.User).AddToFilters(Filters);
        }

        private void RestoreAttachedUserFilter(int? userId)
        {
            var user = GetUser(userId);
            if (user != null)
                new AttachedUserFilter(user.User).AddToFilters(Filters);
        }

        private UserFilterSourceItem GetUser(int? userId)
        {
            // A missing id and an id not in Users both give null, so the callers add no filter.
            if (!userId.HasValue)
                return null;

            return Users?.FirstOrDefault(u => u.User.UserID == userId.Value);
        }

        private void RestoreClosurePercentFilter(int? min, int? max)
        {
            // Fields are written directly, bypassing the setters, so their clamping and
            // AddRatingsFilter do not run in the middle of a restore; missing bounds become 0 and
            // 100.
            _RatingFilterMin = min ?? 0;
            _RatingFilterMax = max ?? 100;
            RaisePropertyChanged(nameof(RatingFilterMin));
            RaisePropertyChanged(nameof(RatingFilterMax));
            new ClosurePercentFilter(_RatingFilterMin, _RatingFilterMax).AddToFilters(Filters);
        }

        private void RefreshFilterControlValues()
        {
            var lastCreatedFrom = Filters.OfType<DateFromFilter>().LastOrDefault();
            var lastExpectedClosureFrom = Filters.OfType<ExpectedClosureDateFromFilter>().LastOrDefault();
            // Created-date filters take precedence over expected-closure ones: if both a
            // CreatedFrom and an ExpectedClosureFrom were restored, the from picker shows the
            // created date.
            DateTime? dateFrom = lastCreatedFrom?.Date ?? lastExpectedClosureFrom?.Date;

            var lastCreatedTo = Filters.OfType<DateToFilter>().LastOrDefault();
            var lastExpectedClosureTo = Filters.OfType<ExpectedClosureDateToFilter>().LastOrDefault();
            DateTime? dateTo = lastCreatedTo?.Date ?? lastExpectedClosureTo?.Date;

            // LastOrDefault picks the latest filter of each type when several are present.
            var lastClosurePercent = Filters.OfType<ClosurePercentFilter>().LastOrDefault();

            if (dateFrom.HasValue)
            {
                // Backing fields are set directly so syncing the pickers adds or replaces no
                // filters.
                _DateFilterFrom = dateFrom.Value;
                RaisePropertyChanged(nameof(DateFilterFrom));
            }

            if (dateTo.HasValue)
            {
                _DateFilterTo = dateTo.Value;
                RaisePropertyChanged(nameof(DateFilterTo));
            }

            if (lastClosurePercent != null)
            {
                _RatingFilterMin = lastClosurePercent.MinClosurePercent;
                _RatingFilterMax = lastClosurePercent.MaxClosurePercent;
                RaisePropertyChanged(nameof(RatingFilterMin));
                RaisePropertyChanged(nameof(RatingFilterMax));
            }
        }

        /// <summary>
        /// Runs on every add, remove and clear, including each step of a restore, where the save is
        /// suppressed.
        /// </summary>
        private void Filters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(HasFilters));
            SaveFilterPreferences();
        }

        private void SaveFilterPreferences()
        {
            if (_suppressFilterPreferenceSave)
                return;

            _filterPreferences.Save(Filters);
        }

        private async Task LoadTags()
        {
            try
            {
                var tagVms = await Global.Package.Tags.GetTagViewModelsAsync();
                // A new list is built and assigned whole, so bindings see one replacement; Filter
                // = this gives each option a back-reference to this filter set.
                ObservableCollection<TagFilterSourceItem> col = new ObservableCollection<TagFilterSourceItem>();
                foreach (TagViewModel tag in tagVms)
                    col.Add(new TagFilterSourceItem { Filter = this, Tag = tag });
                Tags = col;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "Failed refreshing stage board filter options (tags)");
            }
        }

        private async Task LoadTeams()
        {
            try
            {
                var teams = await Global.APIClient.Teams.Get();
                Teams = new ObservableCollection<TeamFilterSourceItem>(teams.Select(t => new TeamFilterSourceItem(t) { Filter = this }));
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "Failed refreshing stage board filter options (teams)");
            }
        }

        private async Task LoadUsers()
        {
            try
            {
                ObservableCollection<UserFilterSourceItem> col = new ObservableCollection<UserFilterSourceItem>();
                // Users are sorted by first name, then surname; e.g. Ann Zed comes before Ben Abe,
                // and two Anns are ordered by surname.
                var users = await Global.APIClient.Users.GetUsers(SytaBex.ClientAPI.Caches.CacheOption.Cached);
                foreach(var user in users.OrderBy(u => u.FirstName).ThenBy(u => u.Surname))
                {
                    col.Add(new UserFilterSourceItem(user) { Filter = this });
                }
                Users = col;
            }
            catch(Exception ex)
            {
                _Logger.Error(ex, "Failed refreshing stage board filter options (users)");
            }
        }

        public void AddNewTag(TagViewModel tag)
        {
            // Creating the backing list here lets the Tags getter return it rather than null, so
            // the add below has a list to go into; a later LoadTags replaces the whole list.
            if (_Tags == null)
                _Tags = new ObservableCollection<TagFilterSourceItem>();

            Tags.Add(new TagFilterSourceItem() { Tag = tag, Filter = this});
        }

        public void Filter(ICollectionView collectionView)
        {
            _collectionView = collectionView;
            // The predicate is installed inside DeferRefresh so the view re-filters once when the
            // block ends; a null view is stored as is, and Refresh then does nothing.
            using (collectionView?.DeferRefresh())
            {
                if (collectionView != null)
                    collectionView.Filter = new Predicate<object>(FilterFunction);
            }
        }

        public void Refresh()
        {
            _collectionView?.Refresh();
        }

        public bool FilterFunction(object model)
        {
            var quoteVM = model as StageBoardQuoteViewModel;
            // Every filter must accept the quote; the first rejection ends the check.
            foreach (var filter in Filters)
                if (!filter.ApplyFilter(quoteVM))
                    return false;
            // Archived quotes are hidden unless an ArchivedFilter of either kind is present, in
            // which case that filter's own check decides.
            return (Filters.Any(f => f is ArchivedFilter) || !quoteVM.Archived);
        }

        public void RemoveFiltersOfType<T>()
        {
            // Matches the exact runtime type only, so subclasses of T are left in place, unlike
            // the is checks passed to RemoveFiltersMatching elsewhere.
            RemoveFiltersMatching(filter => filter.GetType() == typeof(T));
            Refresh();
        }

        public void Remove(StageBoardFilterItem filter)
        {
            Filters.Remove(filter);
            Refresh();
        }

        public ICommand RemoveFilterCommand => _RemoveFilterCommand ?? (_RemoveFilterCommand = new DelegateCommand<StageBoardFilterItem>(RemoveFilter));
        private void RemoveFilter(StageBoardFilterItem filter) => Remove(filter);

        public ICommand ClearFiltersCommand => _ClearFiltersCommand ?? (_ClearFiltersCommand = new DelegateCommand(ClearFilters));
        void ClearFilters()
        {
            // Does nothing on an empty list, so the controls are not reset when there are no
            // filters.
            if(Filters.Any())
            {
                Filters.Clear();
                ResetFilterControlValues();
                Refresh();
            }
        }

        private void ResetFilterControlValues()
        {
            // Fields are written directly so the ContainsFilterString and rating setters do not
            // add filters back after the clear.
            _ContainsFilterString = null;

            _DateFilterFrom = DateTime.Now.Subtract(TimeSpan.FromDays(7));
            _DateFilterTo = DateTime.Now.EndOfDay();
            _RatingFilterMin = 0;
            _RatingFilterMax = 100;

            RaisePropertyChanged(nameof(ContainsFilterString));
            RaisePropertyChanged(nameof(DateFilterFrom));
            RaisePropertyChanged(nameof(DateFilterTo));
            RaisePropertyChanged(nameof(RatingFilterMin));
            RaisePropertyChanged(nameof(RatingFilterMax));
        }

        public ICommand AddMyQuotesFilterCommand => _AddMyQuotesFilterCommand ?? (_AddMyQuotesFilterCommand = new DelegateCommand(AddMyQuotesFilter));
        private void AddMyQuotesFilter()
        {
            new MyQuotesFilter().AddToFilters(Filters);
            Refresh();
        }

        public ICommand AddMyTeamFilterCommand => _AddMyTeamFilterCommand ?? (_AddMyTeamFilterCommand = new DelegateCommand(AddMyTeamFilter));
        void AddMyTeamFilter()
        {
            // A session with no team, or team id 0, falls back to the my-quotes filter.
            int myTeamID = Global.APIClient.Session.Team?.idTeam ?? 0;
            if (myTeamID != 0)
                new TeamFilter(myTeamID).AddToFilters(Filters);
            else
                new MyQuotesFilter().AddToFilters(Filters);
            Refresh();
        }

        public ICommand AddTeamFilterCommand => _AddTeamFilterCommand ?? (_AddTeamFilterCommand = new DelegateCommand<TeamFilterSourceItem>(AddTeamFilter));
        private void AddTeamFilter(TeamFilterSourceItem team)
        {
            // A TeamID of 0 is treated the same way, adding the my-quotes filter instead of a team
            // filter.
            if (team.TeamID != 0)
                new TeamFilter(team.TeamID).AddToFilters(Filters);
            else
                new MyQuotesFilter().AddToFilters(Filters);
            Refresh();
        }

        public ICommand AddTagFilterCommand => _AddTagFilterCommand ?? (_AddTagFilterCommand = new DelegateCommand<TagViewModel>(AddTagFilter));
        private void AddTagFilter(TagViewModel tag)
        {
            new TaggedWithFilter(tag).AddToFilters(Filters);
            Refresh();
        }

        public ICommand AddUserFilterCommand => _AddUserFilterCommand ?? (_AddUserFilterCommand = new DelegateCommand<UserFilterSourceItem>(AddUserFilter));
        private void AddUserFilter(UserFilterSourceItem userSourceItem)
        {
            new UserFilter(userSourceItem.User).AddToFilters(Filters);
            Refresh();
        }

        public ICommand AddUserAttachedFilterCommand => _AddUserAttachedFilterCommand ?? (_AddUserAttachedFilterCommand = new DelegateCommand<UserFilterSourceItem>(AddUserAttachedFilter));
        private void AddUserAttachedFilter(UserFilterSourceItem userSourceItem)
        {
            new AttachedUserFilter(userSourceItem.User).AddToFilters(Filters);
            Refresh();
        }

        public ICommand AddArchivedQuotesFilterCommand => _AddArchivedQuotesFilterCommand ?? (_AddArchivedQuotesFilterCommand = new DelegateCommand(AddArchivedQuotes));
        void AddArchivedQuotes()
        {
            // Any archived or live filter is removed first, so at most one ArchivedFilter is kept;
            // the archived choice also publishes a request for archived quotes.
            RemoveFiltersMatching(f => f is ArchivedFilter);
            new ArchivedFilter(true).AddToFilters(Filters);
            Refresh();
            RequestFetchOfArchivedQuotes();
        }

        public ICommand AddContainsFilterCommand => _AddContainsFilterCommand ?? (_AddContainsFilterCommand = new DelegateCommand(AddContains));
        private void AddContains()
        {
            // Shared by the command and the text setter; both replace the single contains filter
            // with one built from the current text.
            RemoveFiltersOfType<ContainsFilter>();
            if (!string.IsNullOrWhiteSpace(ContainsFilterString))
            {
                new ContainsFilter(ContainsFilterString).AddToFilters(Filters);
            }
            Refresh();
        }

        public ICommand AddLiveQuotesFilterCommand => _AddLiveQuotesFilterCommand ?? (_AddLiveQuotesFilterCommand = new DelegateCommand(AddLiveQuotes));
        void AddLiveQuotes()
        {
            RemoveFiltersMatching(f => f is ArchivedFilter);
            new ArchivedFilter(false).AddToFilters(Filters);
            Refresh();
        }

        public ICommand AddDateRangeFilterCommand => _AddDateRangeFilterCommand ?? (_AddDateRangeFilterCommand = new DelegateCommand<object>(AddDateRangeFilter));
        private void AddDateRangeFilter(object lastXDays)
        {
            RemoveDateFilters();
            // The parameter is converted with 0 passed as the default; e.g. 30 gives a range from
            // 30 days ago to now at the current time, not at day boundaries.
            var lastXDaysInt = lastXDays.SafeCultureConvertTo<int>(0);
            new DateFromFilter(DateTime.Now.AddDays(-1 * lastXDaysInt)).AddToFilters(Filters);
            new DateToFilter(DateTime.Now).AddToFilters(Filters);
            Refresh();
        }

        public ICommand AddCustomDateRangeFilterCommand => _AddCustomDateRangeFilterCommand ?? (_AddCustomDateRangeFilterCommand = new DelegateCommand(AddCustomDateRangeFilter));
        private void AddCustomDateRangeFilter()
        {
            RemoveDateFilters();
            // The custom range widens the picked dates to whole days; the same two pickers also
            // feed the custom closure range.
            new DateFromFilter(DateFilterFrom.BeginningOfDay()).AddToFilters(Filters);
            new DateToFilter(DateFilterTo.EndOfDay()).AddToFilters(Filters);
            Refresh();
        }

        public ICommand AddClosureDateRangeFilterCommand => _AddClosureDateRangeFilterCommand ?? (_AddClosureDateRangeFilterCommand = new DelegateCommand<object>(AddClosureDateRangeFilter));
        private void AddClosureDateRangeFilter(object nextXDays)
        {
            RemoveClosureDateFilters();
            // Runs forward from now; e.g. 14 keeps quotes expected to close within the next two
            // weeks.
            var nextDays = nextXDays.SafeCultureConvertTo<int>(0);
            new ExpectedClosureDateFromFilter(DateTime.Now).AddToFilters(Filters);
            new ExpectedClosureDateToFilter(DateTime.Now.AddDays(nextDays)).AddToFilters(Filters);
            Refresh();
        }

        public ICommand AddCustomClosureDateRangeFilterCommand => _AddCustomClosureDateRangeFilterCommand ?? (_AddCustomClosureDateRangeFilterCommand = new DelegateCommand(AddCustomClosureDateRangeFilter));
        private void AddCustomClosureDateRangeFilter()
        {
            RemoveClosureDateFilters();
            new ExpectedClosureDateFromFilter(DateFilterFrom.BeginningOfDay()).AddToFilters(Filters);
            new ExpectedClosureDateToFilter(DateFilterTo.EndOfDay()).AddToFilters(Filters);
            Refresh();
        }

        private void RemoveDateFilters()
        {
            // Both ends are removed together so a new range replaces the old one as a pair.
            RemoveFiltersMatching(f => f is DateFromFilter || f is DateToFilter);
        }

        private void RemoveClosureDateFilters()
        {
            RemoveFiltersMatching(f => f is ExpectedClosureDateFromFilter || f is ExpectedClosureDateToFilter);
        }

        public ICommand AddZeroRatingFilterCommand => _AddZeroRatingFilterCommand ?? (_AddZeroRatingFilterCommand = new DelegateCommand(AddZeroRatingFilter));

        private void AddZeroRatingFilter()
        {
            // Fields are written directly so the setters' clamping and extra rebuilds do not run;
            // AddRatingsFilter then builds a 0..0 filter from them.
            _RatingFilterMin = 0;
            _RatingFilterMax = 0;
            AddRatingsFilter();
        }

        private void RemoveFiltersMatching(Func<StageBoardFilterItem, bool> filtersToRemove)
        {
            // ToArray takes a snapshot first, because removing items while enumerating the lazy
            // Where over the same collection would throw; each removal raises its own change and
            // save.
            foreach (var filter in Filters.Where(filtersToRemove).ToArray())
                Filters.Remove(filter);
        }

        private void RequestFetchOfArchivedQuotes()
        {
            // Published with no payload after the archived filter is added and the view refreshed.
            Global.EventAggregator.GetEvent<StageBoardFilterRequestArchived>().Publish();
        }
    }
}
