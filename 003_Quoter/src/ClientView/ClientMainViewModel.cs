/*
 * Backs a client list screen. It loads clients page by page from the API into a parent/child tree,
 * tracks edits, and writes changed clients back in batches of 50. LoadClientList refills the team
 * and user lists first, because every ClientViewModel built by AddNewClient shares those lists for
 * its assignment choices; BuildHierarchy then nests the flat list on the UI dispatcher and
 * replaces Clients. Each view model's PropertyChanged feeds OnClientViewModel_PropertyChanged,
 * which raises HasChanges, and these handlers are detached before each reload and on Dispose. The
 * view supplies delegates for suspending, resuming and refreshing the tree and for reading the
 * current view; commands drive search, memo sorting and filtering, tags, archive, delete and
 * restore, reparenting, merging and CSV or Excel export.
 */
using ClosedXML.Excel;
using SytaBex.ClientAPI;
using SytaBex.ClientAPI.Caches;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models;
using Microsoft.Win32;
using NLog;
using Prism.Commands;
using Prism.Events;
using Quoter.Events;
using Quoter.Extensions;
using Quoter.ImportExport.Contacts;
using Quoter.QuoteView.Memos;
using Quoter.Tags;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using TB.ComponentModel;
using Color = System.Windows.Media.Color;
using Window = System.Windows.Window;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;

namespace Quoter.ClientView
{
    /// <summary>
    /// Keeps the working tree in Clients and publishes itself through the static Instance once a
    /// load has finished. Also disposable: Dispose detaches this class from every client's change
    /// events and drops the tree, while the event aggregator subscriptions are released separately
    /// on logout.
    /// </summary>
    public class ClientMainViewModel : ViewModel, IDisposable
    {
        private readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Number of clients sent per CreateBulk call in SaveChanges. IsDescendantOf also uses this
        /// value as its step limit, so changing it changes both.
        /// </summary>
        private const int ClientSaveBatchSize = 50;

        /// <summary>
        /// Cleared with its true flag at the start of every LoadClientList, before the old tree is
        /// dropped.
        /// </summary>
        internal ClientLogoResolver LogoResolver = new ClientLogoResolver();

        /// <summary>
        /// These two lists are cleared and refilled in place by LoadClientList, never replaced, and
        /// AddNewClient hands the same references to each ClientViewModel. The assignment choices a
        /// client view model offers therefore come from whatever this class last loaded.
        /// </summary>
        private List<Team> _Teams = new List<Team>();
        private List<UserBasic> _Users = new List<UserBasic>();
        public MergeClientsViewModel Merge { get; } = new MergeClientsViewModel();

        private string _LoadingMessage = "Loading";
        private ObservableCollection<ClientViewModel> _Clients = new ObservableCollection<ClientViewModel>();
        /// <summary>
        /// Set on the UI thread at the end of a successful load. OnUserLogout nulls it only when it
        /// still refers to this object, so a newer instance is left in place.
        /// </summary>
        internal static ClientMainViewModel Instance;
        // Dropped at logout, with Instance, so the next login's ribbon doesn't reach this list.
        private readonly List<SubscriptionToken> _subscriptionTokens = new List<SubscriptionToken>();
        /// <summary>
        /// Set by the view. ApplySearchText calls SuspendTreeUpdates before walking the tree and
        /// ResumeTreeUpdates in a finally, so the view receives one batch of visibility changes.
        /// Each delegate is null-checked, so the model still works when no view has set them.
        /// </summary>
        internal Action SuspendTreeUpdates;
        internal Action ResumeTreeUpdates;
        internal Action RefreshTreeSearchFilter;
        /// <summary>
        /// Read by Export for the current-view option. When the view has not set it, the export
        /// falls back to the whole flattened tree.
        /// </summary>
        internal Func<IEnumerable<ClientViewModel>> GetCurrentViewClients;
        /// <summary>
        /// Replaced as a whole by SetSelectedClientsList, which stores null when the view passes
        /// null. The Can…Selection properties tolerate null through their null-conditional checks.
        /// </summary>
        internal List<ClientViewModel> SelectedClientsList = new List<ClientViewModel>();
        /// <summary>
        /// Built fresh on each read: one unassigned entry, then users ordered by first name, then
        /// teams ordered by team name. For example, users Zoe and Amy plus a team Ops give
        /// Unassigned, Amy, Zoe, Ops. LoadClientList raises the change for this property after it
        /// refills both lists.
        /// </summary>
        public IEnumerable<AssignToItem> AssignToItems => new[] { AssignToItem.Unnasigned() }
            .Concat(_Users.OrderBy(u => u.FirstName).Select(u => new AssignToItem(u)))
            .Concat(_Teams.OrderBy(t => t.TeamName).Select(t => new AssignToItem(t)));

        public ObservableCollection<ClientViewModel> Clients
        {
            get => _Clients;
            // Replacing Clients clears the cached QueryableClientView so the next read builds a
            // view over the new collection. Null is allowed here and is what LoadClientList and
            // Dispose assign.
            private set
            {
                SetValue(ref _Clients, value);
                QueryableClientView = null;
            }
        }

        private QueryableCollectionView _QueryableClientView;
        public QueryableCollectionView QueryableClientView
        {
            // Created on first read over the Clients collection as it is at that moment. Replacing
            // Clients drops it, so the next read wraps the new collection.
            get => _QueryableClientView ?? (_QueryableClientView = new QueryableCollectionView(Clients ?? Enumerable.Empty<ClientViewModel>()));
            set => SetValue(ref _QueryableClientView, value);
        }



        private ClientViewModel _SelectedClient;
        /// <summary>
        /// Incremented on every selection change. A pending contact load compares the value it
        /// captured against the current one, so a late reply for an earlier selection is dropped.
        /// </summary>
        private int _SelectedClientContactLoadSequence;
        public ClientViewModel SelectedClient
        {
            get => _SelectedClient;
            // The field is stored before the memo sort and type filter run, because both read
            // SelectedClient. The contact load is not awaited, so the setter returns before any
            // contacts arrive.
            set => SetValueIfChanged(_SelectedClient, value, (v) =>
            {
                _SelectedClient = v;
                this.ApplyMemoSortToSelectedClient();
                this.ApplyMemoTypeFilterToSelectedClient();
                LoadContactsForSelectedClientAsync(v);
            });
        }

        private bool _IsLoaded;
        /// <summary>
        /// Used with Loading to decide when a reload may start. OnIsVisibleChanged loads only when
        /// this is false and no load is running. The list-mode setter reloads only when this is
        /// true and no load is running.
        /// </summary>
        public bool IsLoaded
        {
            get => _IsLoaded;
            set => SetValue(ref _IsLoaded, value);
        }

        private bool _Loading;
        public bool Loading
        {
            get => _Loading;
            set => SetValue(ref _Loading, value);
        }

        public string LoadingMessage
        {
            get => _LoadingMessage;
            set => SetValue(ref _LoadingMessage, value);
        }

        /// <summary>
        /// Set to true by tracked client edits, new clients and reparenting. LoadClientList and
        /// SaveChanges recompute it from IsChanged over the whole tree.
        /// </summary>
        private bool _HasChanges;
        public bool HasChanges
        {
            get => _HasChanges;
            set => SetValue(ref _HasChanges, value);
        }

        private bool _MultipleSelections;
        public bool MultipleSelections
        {
            get => _MultipleSelections;
            set => SetValue(ref _MultipleSelections, value);
        }

        private TagPalette _TagPalette;
        /// <summary>
        /// Created on the first read and then kept for the lifetime of this view model.
        /// </summary>
        public TagPalette TagPalette => _TagPalette ?? (_TagPalette = new TagPalette());

        private Color _NewTagColour;
        public Color NewTagColour
        {
            get => _NewTagColour;
            set => SetValue(ref _NewTagColour, value);
        }

        private string _NewTagName;
        public string NewTagName
        {
            get => _NewTagName;
            set => SetValue(ref _NewTagName, value);
        }

        private Visibility _TagLabelVisibility = Visibility.Visible;
        public Visibility TagLabelVisibility
        {
            get => _TagLabelVisibility;
            set => SetValueIfChanged(ref _TagLabelVisibility, value);
        }

        private bool _ShowLogos = false;
        public bool ShowLogos
        {
            get => _ShowLogos;
            set => SetValueIfChanged(ref _ShowLogos, value);
        }

        /// <summary>
        /// Each change reruns the filter over the whole tree through ApplySearchText.
        /// </summary>
        private string _ClientSearchText;
        public string ClientSearchText
        {
            get => _ClientSearchText;
            set
            {
                SetValueIfChanged(_ClientSearchText, value, (v) => { _ClientSearchText = v; ApplySearchText(); });
            }
        }

        /// <summary>
        /// Does nothing while no list is loaded. The view refresh runs inside the try and the
        /// resume runs in the finally, so tree updates are resumed even if a node throws.
        /// </summary>
        private void ApplySearchText()
        {
            if (Clients == null) return;
            SuspendTreeUpdates?.Invoke();
            try
            {
                foreach (ClientViewModel r in Clients)
                {
                    ApplySearchToNode(r, _ClientSearchText);
                }
                RefreshTreeSearchFilter?.Invoke();
            }
            finally
            {
                ResumeTreeUpdates?.Invoke();
            }
        }

        /// <summary>
        /// Evaluates children before deciding about the node itself, so a parent stays visible when
        /// only a descendant matches. For example, searching "acme" where a parent "Holding" has a
        /// child "Acme Ltd": the child returns true, so the parent is made Visible and expanded
        /// even though its own name does not match. Visibility is set with notify false, and the
        /// view's RefreshTreeSearchFilter then picks up the changes.
        /// </summary>
        private bool ApplySearchToNode(ClientViewModel node, string searchText)
        {
            bool searchVisibility = node.MatchesSearch(searchText);
            bool anyChildVisible = false;
            if (node.Children != null)
            {
                foreach (ClientViewModel c in node.Children)
                {
                    // The recursive call is made for every child, with no early exit once one
                    // matches, so each descendant gets its own visibility set.
                    if (ApplySearchToNode(c, searchText)) anyChildVisible = true;
                }
            }
            bool a = searchVisibility || anyChildVisible;
            node.SetSearchVisibility(a ? Visibility.Visible : Visibility.Collapsed, notify: false);
            // Expand parents when they have visible matching descendants
            if (anyChildVisible && !string.IsNullOrWhiteSpace(searchText)) node.IsExpanded = true;
            // Expansion is only ever set to true here. Clearing the search restores visibility but
            // leaves nodes that were expanded by an earlier search open.
            return a;
        }

        /// <summary>
        /// Each area list comes from the loaded package and is null while no package is loaded.
        /// </summary>
        public IEnumerable<string> Countries => Global.Package?.GetAreaString(PackageAreaType.Country);
        public IEnumerable<string> Areas => Global.Package?.GetAreaString(PackageAreaType.Area);
        public IEnumerable<string> Regions => Global.Package?.GetAreaString(PackageAreaType.Region);
        public IEnumerable<string> Sectors => Global.Package?.GetAreaString(PackageAreaType.Sector);


        private ObservableCollection<TagViewModel> _AvailableTags;
        /// <summary>
        /// A read while the field is null starts LoadTags on the thread pool and returns null at
        /// once. Bindings receive the list when LoadTags assigns it through the setter, which
        /// raises the change.
        /// </summary>
        public ObservableCollection<TagViewModel> AvailableTags
        {
            get
            {
                if (_AvailableTags != null) return _AvailableTags;
                Task.Run(LoadTags);
                return null;
            }
            set => SetValue(ref _AvailableTags, value);
        }

        /// <summary>
        /// Builds the filter choices: each MemoType except Other, plus "Reminder: X" for each
        /// ReminderType except None, sorted as strings. ApplyMemoTypeFilterToSelectedClient
        /// compares these exact texts, so both places must build them the same way.
        /// </summary>
        public IEnumerable<string> MemoTypesSource
        {
            get
            {
                var memoTypeNames = Enum.GetValues(typeof(MemoType))
                    .Cast<MemoType>()
                    .Where(t => t != MemoType.Other)
                    .Select(mt => mt.ToString())
                    .ToList();

                // Include all reminder types except None
                var reminderTypeNames = Enum.GetValues(typeof(ReminderType))
                    .Cast<ReminderType>()
                    .Where(r => r != ReminderType.None)
                    .Select(rt => $"Reminder: {rt}")
                    .ToList();

                return memoTypeNames.Concat(reminderTypeNames).OrderBy(t => t).Distinct();
            }
        }

        /// <summary>
        /// A null or empty list means no filtering, and every memo of the selected client is shown.
        /// </summary>
        private List<string> _SelectedMemoTypesFilter = new List<string>();
        public List<string> SelectedMemoTypesFilter
        {
            get => _SelectedMemoTypesFilter;
            set
            {
                SetValueIfChanged(_SelectedMemoTypesFilter, value, v =>
                {
                    _SelectedMemoTypesFilter = v;
                    ApplyMemoTypeFilterToSelectedClient();
                });
            }
        }

        // Sort filter applied to memos
        private string _SelectedMemoSortOption = "Date";
        /// <summary>
        /// Only Date, Type and User are recognised. Any other value falls back to newest-first Date
        /// ordering.
        /// </summary>
        public string SelectedMemoSortOption
        {
            get => _SelectedMemoSortOption;
            set
            {
                SetValueIfChanged(_SelectedMemoSortOption, value, v =>
                {
                    _SelectedMemoSortOption = v;
                    ApplyMemoSortToSelectedClient();
                });
            }
        }

        /// <summary>
        /// Reorders only the selected client's memos, and does nothing when nothing is selected.
        /// "Type" sorts on the text "memoType reminderType", so memos of one memo type group
        /// together and are ordered by reminder type within that group.
        /// </summary>
        private void ApplyMemoSortToSelectedClient()
        {
            if (SelectedClient == null) return;
            if (SelectedMemoSortOption == "Date")
                SelectedClient.Memos.Sort(x => x.Memo.Created, MyExtensions.OrderByDirection.Descending);
            else if (SelectedMemoSortOption == "Type")
                SelectedClient.Memos.Sort(x => $"{x.MemoType} {x.ReminderType}", MyExtensions.OrderByDirection.Ascending);
            else if (SelectedMemoSortOption == "User")
                SelectedClient.Memos.Sort(x => x.Memo.UserName, MyExtensions.OrderByDirection.Ascending);
            else
                SelectedClient.Memos.Sort(x => x.Memo.Created, MyExtensions.OrderByDirection.Descending);
        }

        /// <summary>
        /// A memo stays visible when either its memo type name or its "Reminder: " text is in the
        /// filter. Selecting only a reminder type therefore shows every memo that carries that
        /// reminder, whatever its memo type.
        /// </summary>
        private void ApplyMemoTypeFilterToSelectedClient()
        {
            if (SelectedClient == null) return;
            if (SelectedMemoTypesFilter == null || SelectedMemoTypesFilter.Count == 0)
            {
                foreach (var m in SelectedClient.Memos)
                {
                    m.MemoVisibility = Visibility.Visible;
                }
                return;
            }

            foreach (var m in SelectedClient.Memos)
            {
                if (SelectedMemoTypesFilter.Contains(m.MemoType.ToString()) ||
                    SelectedMemoTypesFilter.Contains($"Reminder: {m.ReminderType}"))
                {
                    m.MemoVisibility = Visibility.Visible;
                }
                else
                {
                    m.MemoVisibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Clears the bound collection on the UI thread, loads tag view models into a local list
        /// off that thread, then copies them in on the UI thread. The ObservableCollection itself
        /// is therefore only changed through the dispatcher.
        /// </summary>
        private async Task LoadTags()
        {
            await Task.Delay(1);
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (AvailableTags == null) AvailableTags = new ObservableCollection<TagViewModel>();
                AvailableTags.Clear();
            });

            var tempList = new List<TagViewModel>();
            await Global.Package.Tags.LoadViewModelsIntoCollectionAsync(tempList);

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Cleared a second time before filling, which drops anything added to the
                // collection between the two dispatcher calls.
                AvailableTags.Clear();
                foreach (var t in tempList)
                {
                    AvailableTags.Add(t);
                }
            });
        }

        private ICommand _AddNewTagCommand;
        public ICommand AddNewTagCommand => _AddNewTagCommand ?? (_AddNewTagCommand =
                new DelegateCommand<ClientViewModel>(async (c) => await AddNewTagExecute(c)));

        /// <summary>
        /// Rejects a blank name, and a name that matches an existing tag after trimming and
        /// lower-casing, so " Urgent" and "urgent" count as the same tag. The new tag's Sort is one
        /// more than the current maximum, or 0 when no tags are loaded; for example, sorts 0, 3 and
        /// 5 give 6. After the API creates the tag, it is added to the list and toggled on the
        /// given client.
        /// </summary>
        private async Task AddNewTagExecute(ClientViewModel Client)
        {
            if (string.IsNullOrWhiteSpace(NewTagName))
            {
                MessageBox.Show("Please provide a name for the tag");
                return;
            }
            if (AvailableTags?.Any(t => t.Name.Trim().ToLower() == NewTagName.Trim().ToLower()) == true)
            {
                MessageBox.Show(NewTagName + " already exists");
                return;
            }

            try
            {
                var tagService = Global.APIClient.Tags;
                var t = new Tag
                {
                    Colour = NewTagColour.ToString(),
                    fidUser = Global.APIClient.Session.User.UserID,
                    Name = NewTagName,
                    Sort = AvailableTags?.Any() == true ? AvailableTags.Max(t => t.Sort) + 1 : 0
                };
                var newTag = await tagService.Create(t);
                var newTagModel = new TagViewModel(newTag);
                AvailableTags?.Add(newTagModel);
                await Client.ToggleTagCommandExecute(newTagModel);
            }
            catch (APICommunicationException ex)
            {
                var message = await ex.GetResponseErrorMessageAsync();
                Logger.Error(ex, "Error adding new tag: " + message);
                Global.Session.AddNotification(new NotificationMessage("Unable to add tag", message ?? ex.Message));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error adding new tag");
                Global.Session.AddNotification(new NotificationMessage("Unable to add tag", ex.Message));
            }
        }

        /// <summary>
        /// False when no security object is loaded. The archive, delete, restore and reparent entry
        /// points all check it.
        /// </summary>
        public bool CanManageClients => Global.CurrentSecurity?.ManageClients ?? false;
        public bool CanViewClientStateLists => CanManageClients;

        /// <summary>
        /// Enabled when at least one selected client qualifies. ChangeClientState then drops only
        /// nulls and clients with id 0, so the other selected clients are sent with it.
        /// </summary>
        public bool CanArchiveSelection => CanManageClients &&
            SelectedClientListMode == ClientListMode.Live &&
            SelectedClientsList?.Any(c => c.idClient != 0 && !c.Archived && !c.Deleted) == true;

        public bool CanDeleteSelection => CanManageClients &&
            SelectedClientListMode != ClientListMode.Archived &&
            SelectedClientsList?.Any(c => c.idClient != 0 && !c.Deleted) == true;

        public bool CanRestoreSelection => CanManageClients &&
            SelectedClientListMode != ClientListMode.Live &&
            SelectedClientsList?.Any(c => c.idClient != 0) == true;

        /// <summary>
        /// Without ManageClients only Live is offered, which matches the coercion in
        /// SelectedClientListMode.
        /// </summary>
        public IEnumerable<ClientListMode> AvailableClientListModes =>
            CanManageClients
                ? new[] { ClientListMode.Live, ClientListMode.All, ClientListMode.Archived }
                : new[] { ClientListMode.Live };

        private ClientListMode _SelectedClientListMode = ClientListMode.Live;
        public ClientListMode SelectedClientListMode
        {
            // Users without ManageClients always see Live, whatever the field holds.
            get => CanManageClients ? _SelectedClientListMode : ClientListMode.Live;
            // Without ManageClients any requested mode is coerced to Live. A real change refreshes
            // the Can… properties and starts a reload only when a load has finished and none is
            // running; before the first load, the mode is simply stored for LoadClientList to use.
            set
            {
                if (!CanManageClients && value != ClientListMode.Live)
                    value = ClientListMode.Live;
                SetValueIfChanged(_SelectedClientListMode, value, v => {
                    _SelectedClientListMode = v;
                    RaiseClientStateActionProperties();
                    if (IsLoaded && !Loading) Task.Run(LoadClientList);
                });
            }
        }

        private AssignToItem _AssignToSelectedItem;
        public AssignToItem AssignToSelectedItem
        {
            get => _AssignToSelectedItem;
            set => SetValueIfChanged(ref _AssignToSelectedItem, value);
        }

        /// <summary>
        /// Both subscription tokens are kept so OnUserLogout can release them.
        /// </summary>
        public ClientMainViewModel()
        {
            _subscriptionTokens.Add(Global.EventAggregator.GetEvent<ClientMergeComplete>().Subscribe(RemoveSuccessfullyMergedClients));
            _subscriptionTokens.Add(Global.EventAggregator.GetEvent<UserLogoutEvent>().Subscribe(OnUserLogout));
        }

        /// <summary>
        /// After this runs, merge and logout events no longer reach this instance.
        /// </summary>
        private void OnUserLogout()
        {
            foreach (var token in _subscriptionTokens) token.Dispose();
            _subscriptionTokens.Clear();
            if (Instance == this) Instance = null;
        }

        public ICommand _IsVisibleChanged;

        public ICommand IsVisibleChanged
        {
            get => _IsVisibleChanged ?? (_IsVisibleChanged = new DelegateCommand(OnIsVisibleChanged));
        }

        /// <summary>
        /// Starts the first load when the view becomes visible. Later visibility changes do nothing
        /// once the list is loaded or while a load is running. The task is not awaited, so errors
        /// are handled inside LoadClientList.
        /// </summary>
        public void OnIsVisibleChanged(object o)
        {
            if (o.To<bool>() && !_IsLoaded && !_Loading)
            {
                _ = Task.Run(LoadClientList);
            }
        }

        public ICommand _NewClientCommand;
        public ICommand NewClientCommand
        {
            get => _NewClientCommand ?? (_NewClientCommand =
                new DelegateCommand((o) =>
                {
                    // Adds a new client at the top level, selects it and marks changes as pending.
                    // It reaches the API only when SaveChanges runs.
                    SelectedClient = AddNewClient(Clients, autoAssignToCurrentUser: true);
                    HasChanges = true;
                }));
        }

        public ICommand _RefreshCommand;
        public ICommand RefreshCommand
        {
            get => _RefreshCommand ?? (_RefreshCommand =
                new DelegateCommand(async (o) => await LoadClientList()));
        }

        public ICommand _SaveChangesCommand;
        public ICommand SaveChangesCommand
        {
            get => _SaveChangesCommand ?? (_SaveChangesCommand =
                new DelegateCommand(async (o) => await SaveChanges()));
        }

        private ICommand _AssignSelectionToCommand;
        public ICommand AssignSelectionToCommand
        {
            // Applies the chosen assignment to each selected client in memory; the change is saved
            // with the next SaveChanges.
            get => _AssignSelectionToCommand ?? (_AssignSelectionToCommand = new DelegateCommand(o => SetBulkAssignment(SelectedClientsList, AssignToSelectedItem)));
        }

        private ICommand _ExportToCSVCommand;
        public ICommand ExportToCSVCommand
        {
            // The command parameter "View" exports what the view currently shows. Any other value,
            // including null, exports the whole tree.
            get => _ExportToCSVCommand = _ExportToCSVCommand ?? new DelegateCommand<string>(async (o) => await Export(ExportType.CSV, o == "View" ? ExportViewType.CurrentView : ExportViewType.AllData));
        }
        private ICommand _ExportToExcelCommand;
        public ICommand ExportToExcelCommand
        {
            get => _ExportToExcelCommand = _ExportToExcelCommand ?? new DelegateCommand<string>(async (o) => await Export(ExportType.Excel, o == "View" ? ExportViewType.CurrentView : ExportViewType.AllData));
        }

        public enum ExportType
        {
            CSV,
            Excel
        }

        public enum ExportViewType
        {
            CurrentView,
            AllData
        }

        private ICommand _ExportContactsToCSVCommand;
        public ICommand ExportContactsToCSVCommand
        {
            get => _ExportContactsToCSVCommand ?? (_ExportContactsToCSVCommand =
                new DelegateCommand(async (o) => await ExportContactsToCSV()));
        }

        private ICommand _ExportContactsToExcelCommand;
        public ICommand ExportContactsToExcelCommand
        {
            get => _ExportContactsToExcelCommand ?? (_ExportContactsToExcelCommand =
                new DelegateCommand(async (o) => await ExportContactsToExcel()));
        }

        private ICommand _DeleteClientCommand;
        public ICommand DeleteClientCommand
        {
            get => _DeleteClientCommand ?? (_DeleteClientCommand =
                new DelegateCommand<ClientViewModel>(async (c) => await DeleteClient(c), CanDeleteClient));
        }

        private ICommand _ArchiveClientCommand;
        public ICommand ArchiveClientCommand
        {
            get => _ArchiveClientCommand ?? (_ArchiveClientCommand =
                new DelegateCommand<ClientViewModel>(async (c) => await ArchiveClient(c), CanArchiveClient));
        }

        private ICommand _RestoreClientCommand;
        public ICommand RestoreClientCommand
        {
            get => _RestoreClientCommand ?? (_RestoreClientCommand =
                new DelegateCommand<ClientViewModel>(async (c) => await RestoreClient(c), CanRestoreClient));
        }

        private ICommand _ArchiveSelectedClientsCommand;
        public ICommand ArchiveSelectedClientsCommand
        {
            get => _ArchiveSelectedClientsCommand ?? (_ArchiveSelectedClientsCommand =
                new Prism.Commands.DelegateCommand(async () => await ArchiveSelectedClients()));
        }

        private ICommand _DeleteSelectedClientsCommand;
        public ICommand DeleteSelectedClientsCommand
        {
            get => _DeleteSelectedClientsCommand ?? (_DeleteSelectedClientsCommand =
                new Prism.Commands.DelegateCommand(async () => await DeleteSelectedClients()));
        }

        private ICommand _RestoreSelectedClientsCommand;
        public ICommand RestoreSelectedClientsCommand
        {
            get => _RestoreSelectedClientsCommand ?? (_RestoreSelectedClientsCommand =
                new Prism.Commands.DelegateCommand(async () => await RestoreSelectedClients()));
        }

        /// <summary>
        /// Performs a full reload. It detaches handlers from the old tree, clears logos, drops
        /// Clients, then refills teams and users, each in its own try so a failure there leaves
        /// only that list empty. Clients for the selected list mode, with contacts, are read in
        /// pages of 500 and wrapped one by one into a flat list. BuildHierarchy then nests and
        /// publishes them on the dispatcher. A failure before that point leaves IsLoaded false and
        /// Clients null, and Loading always ends false.
        /// </summary>
        public async Task LoadClientList()
        {
            Loading = true;
            IsLoaded = false;
            LoadingMessage = "Loading clients...";
            // Returns control to the caller once, after the loading state is set and before the
            // API calls begin.
            await Task.Yield();

            try
            {
                //unsubscribe from events
                ClearEventHandlers(GetAllClientsFlat()?.ToList());
                LogoResolver.Clear(true);

                //clear working collection
                Clients = null;

                _Teams.Clear();
                _Users.Clear();

                //Get assignment items for team and users
                try
                {
                    var teams = await Global.APIClient.Teams.Get();
                    _Teams.AddRange(teams);
                }
                catch (Exception e) { Logger.Error(e, "Unable to load teams list"); }

                try
                {
                    var users = await Global.APIClient.Users.GetUsers(CacheOption.Cached);
                    _Users.AddRange(users);
                }
                catch (Exception e) { Logger.Error(e, "Unable to load teams list"); }

                RaisePropertyChanged("AssignToItems");

                Logger.Trace("Start loading clients");
                var clients = Global.APIClient.Clients.GetPaged(false, includeContacts: true, SelectedClientListMode, pageSize: 500);
                Logger.Trace("Done loading clients");
                var newList = new ObservableCollection<ClientViewModel>();
                // Each client is wrapped as it arrives from the paged sequence. AddNewClient also
                // updates LoadingMessage with the running count.
                await foreach (var client in clients)
                {
                    AddNewClient(newList, client);
                }
                Logger.Trace("Done adding clients to new list");

                //Insert back into tree
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // Nesting the clients, publishing Instance and setting IsLoaded happen
                    // together on the UI thread. HasChanges is recomputed after BuildHierarchy has
                    // cleared each client's change tracking.
                    BuildHierarchy(newList);
                    Instance = this;
                    IsLoaded = true;
                    HasChanges = GetAllClientsFlat().Any(c => c.IsChanged());
                });
                Logger.Trace("Done assigning new list to Clients property");

            }
            catch (Exception e)
            {
                IsLoaded = false;
                Logger.Error(e, "Unable to load client list");
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Fetches every client with contacts across all pages and copies the contacts onto
        /// matching view models by id. Clients whose API record has no contacts are left as they
        /// are, so contacts already on a view model survive. It does nothing when no list is
        /// loaded; errors are only logged, and the export that called it continues with whatever
        /// contacts are present.
        /// </summary>
        public async Task EnsureContactsLoaded()
        {
            if (Clients == null || Clients.Count == 0) return;

            Loading = true;
            LoadingMessage = "Loading contact data...";
            try
            {
                var clientsWithContacts = Global.APIClient.Clients.GetPaged(false, includeContacts: true, pageSize: 500);
                var contactLookup = new Dictionary<int, List<ClientContact>>();
                await foreach (var apiClient in clientsWithContacts)
                {
                    if (apiClient.Contacts != null && apiClient.Contacts.Count > 0)
                        contactLookup[apiClient.idClient] = apiClient.Contacts;
                }

                foreach (var vm in GetAllClientsFlat())
                {
                    if (contactLookup.TryGetValue(vm.idClient, out var contacts))
                    {
                        vm.ClientModel.Contacts = contacts;
                        vm.RefreshContactsFromModel();
                    }
                }
                Logger.Trace("Contact data loaded for {0} clients", contactLookup.Count);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to load contact data for clients");
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// The sequence is incremented before the early returns, so selecting null, or a client
        /// that needs no load, still invalidates any reply pending for the previous selection.
        /// Loads are skipped for unsaved clients, clients whose details the user cannot see, and
        /// clients that already have a contact list on the model, even an empty one, or displayed
        /// contacts. A null reply becomes an empty list, so the client is not fetched again.
        /// </summary>
        private async Task LoadContactsForSelectedClientAsync(ClientViewModel selectedClient)
        {
            var sequence = ++_SelectedClientContactLoadSequence;
            if (selectedClient == null || selectedClient.idClient == 0 || !selectedClient.CanSeeClientDetails) return;
            if (selectedClient.ClientModel.Contacts != null || selectedClient.Contacts.Count > 0) return;

            try
            {
                var contacts = await Global.APIClient.Clients.GetContacts(selectedClient.idClient);
                var contactList = contacts?.ToList() ?? new List<ClientContact>();

                await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // Applied only if no newer selection has happened and the same client is still
                    // selected.
                    if (sequence != _SelectedClientContactLoadSequence || !ReferenceEquals(SelectedClient, selectedClient)) return;
                    selectedClient.ClientModel.Contacts = contactList;
                    selectedClient.RefreshContactsFromModel();
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to load contacts for selected client {clientId}", selectedClient.idClient);
            }
        }

        /// <summary>
        /// Handles the merge-complete event. For each successful result it finds the node by id in
        /// a snapshot and removes it from the tree; ids that are not in the tree are skipped.
        /// </summary>
        private void RemoveSuccessfullyMergedClients(MergeClientResultSet resultSet)
        {
            // Snapshot flat list before modifying the tree
            var allFlat = GetAllClientsFlat().ToList();
            foreach (var result in resultSet.Results.Where(m => m.MergeSuccess))
            {
                var removingNode = allFlat.FirstOrDefault(c => c.idClient == result.idClient);
                if (removingNode == null) continue;
                RemoveClientFromTree(removingNode);
            }
        }

        /// <summary>
        /// Clients with id 0 have not been saved and are never eligible. A client that is already
        /// deleted cannot be deleted again.
        /// </summary>
        private bool CanDeleteClient(ClientViewModel client)
        {
            return CanManageClients && client != null && client.idClient != 0 && !client.Deleted;
        }

        private bool CanArchiveClient(ClientViewModel client)
        {
            // Deleted and archived clients cannot be archived.
            return CanManageClients && client != null && client.idClient != 0 && !client.Deleted && !client.Archived;
        }

        private bool CanRestoreClient(ClientViewModel client)
        {
            // Restore requires the client to be deleted or archived.
            return CanManageClients && client != null && client.idClient != 0 && (client.Deleted || client.Archived);
        }

        private async Task ArchiveClient(ClientViewModel client)
        {
            if (!CanArchiveClient(client)) return;
            await ArchiveClients(new[] { client });
        }

        private async Task DeleteClient(ClientViewModel client)
        {
            if (!CanDeleteClient(client)) return;
            await DeleteClients(new[] { client });
        }

        private async Task RestoreClient(ClientViewModel client)
        {
            if (!CanRestoreClient(client)) return;
            await RestoreClients(new[] { client });
        }

        private async Task ArchiveSelectedClients()
        {
            if (!CanArchiveSelection) return;
            await ArchiveClients(SelectedClientsList);
        }

        private async Task DeleteSelectedClients()
        {
            if (!CanDeleteSelection) return;
            await DeleteClients(SelectedClientsList);
        }

        private async Task RestoreSelectedClients()
        {
            if (!CanRestoreSelection) return;
            await RestoreClients(SelectedClientsList);
        }

        /// <summary>
        /// Each state change goes through ChangeClientState with its own dialog title, verb,
        /// progress text and per-client API call.
        /// </summary>
        private Task ArchiveClients(IEnumerable<ClientViewModel> clients)
        {
            return ChangeClientState(clients, "Archive Clients", "archive", "Archiving clients...", async c => await Global.APIClient.Clients.Archive(c.idClient));
        }

        private Task DeleteClients(IEnumerable<ClientViewModel> clients)
        {
            return ChangeClientState(clients, "Delete Clients", "delete", "Deleting clients...", async c => await Global.APIClient.Clients.Delete(c.idClient));
        }

        private Task RestoreClients(IEnumerable<ClientViewModel> clients)
        {
            return ChangeClientState(clients, "Restore Clients", "restore", "Restoring clients...", async c => await Global.APIClient.Clients.Restore(c.idClient));
        }

        /// <summary>
        /// Drops nulls, clients with id 0 and duplicates, then orders the rest deepest first, so
        /// children are sent before their parents; for example, a root at depth 0 and its child at
        /// depth 1 go child first. After Yes on the confirmation dialog, the action runs for each
        /// client in turn; a failure is recorded and the loop carries on. Any success triggers a
        /// notification, a background refresh of the client cache and a full reload; up to five
        /// error lines are shown afterwards.
        /// </summary>
        private async Task ChangeClientState(IEnumerable<ClientViewModel> clients, string title, string verb, string loadingMessage, Func<ClientViewModel, Task> action)
        {
            var clientList = clients?
                .Where(c => c != null && c.idClient != 0)
                .Distinct()
                .OrderByDescending(GetTreeDepth)
                .ToList() ?? new List<ClientViewModel>();
            if (clientList.Count == 0) return;

            var message = clientList.Count == 1
                ? $"Are you sure you want to {verb} '{clientList[0].ClientName}'?"
                : $"Are you sure you want to {verb} {clientList.Count} selected clients?";
            // Shows the dialog on the UI thread and awaits its answer. Anything other than Yes
            // cancels with no API call.
            var result = await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Warning));
            if (result != MessageBoxResult.Yes) return;

            Loading = true;
            LoadingMessage = loadingMessage;
            int successCount = 0;
            var errors = new List<string>();
            try
            {
                foreach (ClientViewModel client in clientList)
                {
                    try
                    {
                        await action(client);
                        successCount++;
                    }
                    catch (APICommunicationException ex)
                    {
                        var errorMessage = await ex.GetResponseErrorMessageAsync();
                        Logger.Error(ex, "Failed to {verb} client {clientId}: {message}", verb, client.idClient, errorMessage);
                        errors.Add($"{client.ClientName}: {errorMessage ?? ex.Message}");
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to {verb} client {clientId}", verb, client.idClient);
                        errors.Add($"{client.ClientName}: {ex.Message}");
                    }
                }

                if (successCount > 0)
                {
                    Global.Session.AddNotification(new NotificationMessage(title, $"{successCount} client(s) updated")).RemoveAfter(6);
                    // The cache refresh is started without waiting, while the reload is awaited,
                    // so the tree reflects the server before any error dialog appears.
                    Task.Run(() => Global.IntegrationManager.SQLiteDBCache.BackgroundRefresh(fromFullResync: false, new[] { "clients" }));
                    await LoadClientList();
                }
                if (errors.Count > 0)
                    await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        MessageBox.Show(string.Join("\r\n", errors.Take(5)), title, MessageBoxButton.OK, MessageBoxImage.Warning));
            }
            finally
            {
                Loading = false;
                RaiseClientStateActionProperties();
            }
        }

        /// <summary>
        /// A client with a parent id is removed from that parent's children, with the parent found
        /// by id in the flattened tree; otherwise it is removed from the top level. If it was
        /// selected, the selection moves to the first remaining node in depth-first order, or to
        /// null when the tree is empty.
        /// </summary>
        private void RemoveClientFromTree(ClientViewModel client)
        {
            if (client == null) return;
            var allFlat = GetAllClientsFlat().ToList();
            if (client.ParentClientId.HasValue)
            {
                var parentNode = allFlat.FirstOrDefault(c => c.idClient == client.ParentClientId.Value);
                parentNode?.RemoveChild(client);
            }
            else
            {
                Clients.Remove(client);
            }
            ClearEventHandler(client);
            if (ReferenceEquals(SelectedClient, client)) SelectedClient = GetAllClientsFlat().FirstOrDefault();
        }

        /// <summary>
        /// Copies the view's selection. MultipleSelections is true only for two or more clients.
        /// The bulk assignment choice is reset so that an earlier pick does not carry over to the
        /// new selection.
        /// </summary>
        internal void SetSelectedClientsList(IEnumerable<ClientViewModel> enumerable)
        {
            SelectedClientsList = enumerable != null ? enumerable.ToList() : null;
            MultipleSelections = (SelectedClientsList?.Count ?? 0) > 1;
            AssignToSelectedItem = null;
            RaiseClientStateActionProperties();
        }

        /// <summary>
        /// These properties are computed and have no setters, so the change notifications are
        /// raised here after selection, list mode and state changes.
        /// </summary>
        private void RaiseClientStateActionProperties()
        {
            RaisePropertyChanged(nameof(CanArchiveSelection));
            RaisePropertyChanged(nameof(CanDeleteSelection));
            RaisePropertyChanged(nameof(CanRestoreSelection));
            RaisePropertyChanged(nameof(CanViewClientStateLists));
            RaisePropertyChanged(nameof(AvailableClientListModes));
        }

        /// <summary>
        /// Counts parent links by id until it reaches an id that is not in the tree, with a cap of
        /// 50 steps; for example, grandchild to child to root gives 2. A fresh id map is built on
        /// each call, and ChangeClientState calls this once per client. Duplicate non-zero ids
        /// would make ToDictionary throw.
        /// </summary>
        private int GetTreeDepth(ClientViewModel client)
        {
            var depth = 0;
            var parentId = client?.ParentClientId;
            var flat = GetAllClientsFlat().Where(c => c.idClient != 0).ToDictionary(c => c.idClient);
            while (parentId.HasValue && flat.TryGetValue(parentId.Value, out var parent) && depth < 50)
            {
                depth++;
                parentId = parent.ParentClientId;
            }
            return depth;
        }

        /// <summary>
        /// Wraps a client model, or null for a brand-new client, in a view model that shares this
        /// class's user and team lists. It hooks the model's change events and clears tracking so
        /// the initial values do not count as edits. When requested and the runtime setting allows
        /// it, the current user is assigned if found in _Users; with an empty user list nothing is
        /// assigned.
        /// </summary>
        internal ClientViewModel AddNewClient(ObservableCollection<ClientViewModel> targetCollection, SytaBex.Models.Client client = null, bool autoAssignToCurrentUser = false)
        {
            var vm = new ClientViewModel(client)
            {
                _Users = this._Users,
                _Teams = this._Teams
            };
            vm.PropertyChanged += OnClientViewModel_PropertyChanged;
            vm.ClearChangedTracking();

            if (autoAssignToCurrentUser && Global.RuntimeSettings?.AutoAssignCreatedClients == true)
            {
                var currentUserId = Global.APIClient?.Session?.User?.UserID;
                if (currentUserId.HasValue)
                {
                    var currentUser = _Users.FirstOrDefault(u => u.UserID == currentUserId.Value);
                    if (currentUser != null) vm.AssignTo = new AssignToItem(currentUser);
                }
            }

            targetCollection.Add(vm);
            // For example, the third client added gives "Loading clients... (3 retrieved)".
            LoadingMessage = $"Loading clients... ({targetCollection.Count} retrieved)";
            return vm;
        }
        /// <summary>
        /// Unsubscribing a handler that is not attached does nothing. That makes this safe to call
        /// on view models that have just been created, as BuildHierarchy does.
        /// </summary>
        private void ClearEventHandlers(List<ClientViewModel> vms)
        {
            vms?.ForEach(vm => ClearEventHandler(vm));
        }

        private void ClearEventHandler(ClientViewModel vm)
        {
            vm.PropertyChanged -= OnClientViewModel_PropertyChanged;
        }

        /// <summary>
        /// A throw partway through leaves the earlier clients assigned and is only logged. A null
        /// selection throws inside the try, so it is logged as well.
        /// </summary>
        private void SetBulkAssignment(IEnumerable<ClientViewModel> clients, AssignToItem assignTo)
        {
            try
            {
                foreach (var client in clients)
                {
                    client.AssignTo = assignTo;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed setting bulk assignment to '{assignTo}'", assignTo?.DisplayName);
            }
        }

        /// <summary>
        /// Selects clients whose own fields changed or that hold a changed memo, then sends them in
        /// slices of 50 through CreateBulk; for example, 120 clients go as 50, 50 and 20, and the
        /// fourth, empty slice ends the loop. After each batch, changed memos of those clients are
        /// saved one by one and their tracking is cleared. A failed batch is logged and skipped, so
        /// its clients keep their changes for the next save, and the final dialog reports, for
        /// example, "100 of 120".
        /// </summary>
        private async Task SaveChanges()
        {
            Loading = true;
            var allClients = GetAllClientsFlat().ToList();
            var clientsToSave = allClients
                .Where(c => c.IsChanged() || (c.Memos?.Any(m => m.IsChanged()) == true))
                .ToList();
            var countToSave = clientsToSave.Count;
            var saveSuccessCount = 0;
            LoadingMessage = $"Saving {countToSave} clients...";
            try
            {
                var batchCount = 0;
                while (true)
                {
                    // Skip and Take are lazy, so batchClients is re-read from clientsToSave each
                    // time it is enumerated. The list does not change inside the loop, so every
                    // enumeration yields the same slice.
                    var batchClients = clientsToSave.Skip(batchCount * ClientSaveBatchSize).Take(ClientSaveBatchSize);
                    batchCount++;

                    try
                    {
                        SytaBex.Models.Client[] createdClientRecords;
                        if (batchClients.Any()) createdClientRecords = await Global.APIClient.Clients.CreateBulk(batchClients.Select(c => c.ClientModel).ToArray());
                        else break;

                        foreach (var client in batchClients)
                        {
                            // save changed memos of the client
                            if (client.Memos != null)
                            {
                                foreach (var memo in client.Memos.Where(m => m.IsChanged()).ToList())
                                {
                                    await memo.Save();
                                }
                            }

                            // Clear change-tracking for this client after successful save
                            client.ClearChangedTracking();
                            client.RaisePropertyChanged(nameof(ClientViewModel.IsDirty));
                        }

                        // update success count
                        saveSuccessCount += batchClients.Count();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed saving {ClientCount} clients to API", batchClients.Count());
                    }
                    LoadingMessage = $"Saving {countToSave - saveSuccessCount} clients...";
                }

                // Recomputed from client tracking after all batches, so clients from failed
                // batches keep HasChanges true.
                HasChanges = GetAllClientsFlat().Any(c => c.IsChanged());
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed saving client changes");
            }
            finally
            {
                // No dialog appears when there was nothing to save. The client cache refresh is
                // started without awaiting, and only when at least one batch succeeded.
                if (countToSave > 0)
                {
                    if (countToSave == saveSuccessCount) System.Windows.Application.Current.Dispatcher.Invoke(() => MessageBox.Show($"{saveSuccessCount} clients created/updated successfully", "Success", MessageBoxButton.OK, MessageBoxImage.Information));
                    else System.Windows.Application.Current.Dispatcher.Invoke(() => MessageBox.Show($"{saveSuccessCount} of {countToSave} clients created/updated successfully.\r\nPlease press Save again to re-attempt the remainder.", "Incomplete Save", MessageBoxButton.OK, MessageBoxImage.Warning));
                }
                Loading = false;

                // Partial refresh of the client cache so saved changes are reflected in it
                if (saveSuccessCount > 0)
                {
                    _ = Task.Run(() => Global.IntegrationManager.SQLiteDBCache.BackgroundRefresh(fromFullResync: false, new[] { "clients" }));
                }
            }
        }

        /// <summary>
        /// Contacts are fetched first so exported rows include them. The view's current rows are
        /// used only for the current-view option, and only when the view has supplied
        /// GetCurrentViewClients.
        /// </summary>
        public async Task Export(ExportType type, ExportViewType viewType)
        {
            await EnsureContactsLoaded();
            var clients = viewType == ExportViewType.CurrentView && GetCurrentViewClients != null
                ? GetCurrentViewClients()
                : GetAllClientsFlat();
            switch (type)
            {
                case ExportType.CSV:
                    await ExportToCSV(clients);
                    break;
                case ExportType.Excel:
                    await ExportToExcel(clients);
                    break;
            }
        }

        /// <summary>
        /// Asks for a path on the calling thread, then writes on a pool thread under the invariant
        /// culture, so numbers and dates have the same format whatever the user's locale; the
        /// thread's culture is restored in the finally. After the header, each client's ToString is
        /// written as one row. The file is then opened in its default application, and an audit
        /// entry records how many clients were exported.
        /// </summary>
        public async Task ExportToCSV(IEnumerable<ClientViewModel> clientsToExport)
        {
            var sfDlg = new SaveFileDialog { DefaultExt = ".csv", Filter = "Comma Separated Values (CSV)|*.csv" };
            if (sfDlg.ShowDialog() != true) return;
            string sCSVFile = sfDlg.FileName;

            await Task.Run(async () =>
            {
                var currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

                    var fs = new System.IO.FileStream(sCSVFile, System.IO.FileMode.Create);
                    var sw = new System.IO.StreamWriter(fs);
                    // Each row comes from ToString, so it must follow the same column order as
                    // CSVHeaders.
                    sw.WriteLine(ClientViewModel.CSVHeaders());

                    foreach (var client in clientsToExport)
                    {
                        await sw.WriteLineAsync(client.ToString());
                    }

                    sw.Flush();
                    fs.Close();
                    sCSVFile.OpenFileInDefaultApp();
                    await Global.Session.WriteAuditAsync(new AuditLog { ActionType = AuditLog.AuditActionType.ExportClients, Description = $"Exported {clientsToExport.Count()} clients to CSV file {System.IO.Path.GetFileName(sCSVFile)}" });
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred exporting to CSV: " + ex.Message);
                    Global.Session.RemoteLogTrace(ex);
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }

            });
        }

        /// <summary>
        /// Header cells come from splitting CSVHeaders on commas, so header names must not contain
        /// commas. Each row writes ExportFields in order into 1-based cells. The used range becomes
        /// an Excel table; for example, 3 clients and 10 headers end with row at 5 and give a table
        /// from A1 to J4.
        /// </summary>
        public async Task ExportToExcel(IEnumerable<ClientViewModel> clientsToExport)
        {
            var sfDlg = new SaveFileDialog { DefaultExt = ".xlsx", Filter = "Microsoft Excel Files (XLSX)|*.xlsx" };
            if (sfDlg.ShowDialog() != true) return;
            string outputFileName = sfDlg.FileName;

            await Task.Run(() =>
            {
                var currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

                    var workbook = new ClosedXML.Excel.XLWorkbook();
                    var workSheet = workbook.Worksheets.Add("Sheet1");

                    string[] fields = ClientViewModel.CSVHeaders().Split(',');
                    for (int i = 1; i < fields.Length + 1; i++)
                    {
                        workSheet.Cell(1, i).SetValue(fields[i - 1]);
                    }
                    int row = 2;
                    foreach (var client in clientsToExport)
                    {
                        var cells = client.ExportFields().ToArray();
                        for (int cell = 1; cell < cells.Length + 1; cell++)
                        {
                            workSheet.Cell(row, cell).SetValue(XLCellValue.FromObject(cells[cell - 1]));
                        }
                        row++;
                    }

                    // With no clients, row is still 2, so the table covers only the header row.
                    var range = workSheet.Range(1, 1, row - 1, fields.Length);
                    range.CreateTable();

                    workbook.SaveAs(outputFileName);
                    outputFileName.OpenFileInDefaultApp();
                    Global.Session.WriteAudit(new AuditLog { ActionType = AuditLog.AuditActionType.ExportClients, Description = $"Exported {clientsToExport.Count()} clients to Excel file {System.IO.Path.GetFileName(outputFileName)}" });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() => MessageBox.Show("An error occurred exporting to Excel: " + ex.Message));
                    Global.Session.RemoteLogTrace(ex);
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
            });
        }

        /// <summary>
        /// Loads contacts before asking for a path, so a cancelled dialog still costs the fetch.
        /// The flattened tree is copied on the calling thread before work moves to the pool thread.
        /// One line is written for each contact of each client, and clients with no contacts add
        /// nothing.
        /// </summary>
        public async Task ExportContactsToCSV()
        {
            await EnsureContactsLoaded();
            var sfDlg = new SaveFileDialog { DefaultExt = ".csv", Filter = "Comma Separated Values (CSV)|*.csv" };
            if (sfDlg.ShowDialog() != true) return;
            string sCSVFile = sfDlg.FileName;
            var allClients = GetAllClientsFlat().ToList();

            await Task.Run(async () =>
            {
                var currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

                    using (var fs = new System.IO.FileStream(sCSVFile, System.IO.FileMode.Create))
                    using (var sw = new System.IO.StreamWriter(fs))
                    {
                        await sw.WriteLineAsync(ContactExportImportHelper.CSVHeaders());

                        int contactCount = 0;
                        foreach (var client in allClients)
                        {
                            foreach (var contact in client.Contacts)
                            {
                                var line = ContactExportImportHelper.ExportLine(client, contact);
                                await sw.WriteLineAsync(line);
                                contactCount++;
                            }
                        }

                        await sw.FlushAsync();
                        sCSVFile.OpenFileInDefaultApp();
                        await Global.Session.WriteAuditAsync(new AuditLog { ActionType = AuditLog.AuditActionType.ExportClients, Description = $"Exported {contactCount} contacts to CSV file {System.IO.Path.GetFileName(sCSVFile)}" });
                    }
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() => MessageBox.Show("An error occurred exporting contacts to CSV: " + ex.Message));
                    Global.Session.RemoteLogTrace(ex);
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
            });
        }

        /// <summary>
        /// Same layout as the contact CSV but on a sheet named Contacts. The table is created only
        /// when at least one contact row was written (row above 2), so an empty export leaves a
        /// plain header row.
        /// </summary>
        public async Task ExportContactsToExcel()
        {
            await EnsureContactsLoaded();
            var sfDlg = new SaveFileDialog { DefaultExt = ".xlsx", Filter = "Microsoft Excel Files (XLSX)|*.xlsx" };
            if (sfDlg.ShowDialog() != true) return;
            string outputFileName = sfDlg.FileName;
            var allClients = GetAllClientsFlat().ToList();

            await Task.Run(() =>
            {
                var currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

                    var workbook = new ClosedXML.Excel.XLWorkbook();
                    var workSheet = workbook.Worksheets.Add("Contacts");

                    string[] fields = ContactExportImportHelper.CSVHeaders().Split(',');
                    for (int i = 1; i <= fields.Length; i++)
                        workSheet.Cell(1, i).SetValue(fields[i - 1]);

                    int row = 2;
                    int contactCount = 0;
                    foreach (var client in allClients)
                    {
                        foreach (var contact in client.Contacts)
                        {
                            var cells = ContactExportImportHelper.ExportFields(client, contact).ToArray();
                            for (int cell = 1; cell <= cells.Length; cell++)
                                workSheet.Cell(row, cell).SetValue(XLCellValue.FromObject(cells[cell - 1]));
                            row++;
                            contactCount++;
                        }
                    }

                    if (row > 2)
                    {
                        var range = workSheet.Range(1, 1, row - 1, fields.Length);
                        range.CreateTable();
                    }

                    workbook.SaveAs(outputFileName);
                    outputFileName.OpenFileInDefaultApp();
                    Global.Session.WriteAudit(new AuditLog { ActionType = AuditLog.AuditActionType.ExportClients, Description = $"Exported {contactCount} contacts to Excel file {System.IO.Path.GetFileName(outputFileName)}" });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() => MessageBox.Show("An error occurred exporting contacts to Excel: " + ex.Message));
                    Global.Session.RemoteLogTrace(ex);
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                }
            });
        }

        /// <summary>
        /// Refills the merge list from the current selection and shows the merge panel. Clients
        /// that merge successfully are later removed from the tree through the ClientMergeComplete
        /// subscription.
        /// </summary>
        public void ShowMergeWindow()
        {
            Merge.ClientsToMerge.Clear();
            foreach (ClientViewModel client in SelectedClientsList)
                Merge.ClientsToMerge.Add(new MergeClientEntryViewModel { ClientVM = client });
            Merge.ControlVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Ignores properties the client excludes from tracking. It only ever sets HasChanges to
        /// true, so undoing an edit does not clear the flag; load and save recompute it.
        /// </summary>
        private void OnClientViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ClientViewModel c)
            {
                if (c.IsChangeTrackingIgnored(e.PropertyName)) return;
                if (c.IsChanged()) HasChanges = true;
            }
        }

        /// <summary>
        /// Lazy, depth-first, each node before its children, and reads the live tree. Callers that
        /// change the tree therefore take a ToList snapshot first.
        /// </summary>
        internal IEnumerable<ClientViewModel> GetAllClientsFlat()
        {
            return Clients == null ? Enumerable.Empty<ClientViewModel>() : FlattenClients(Clients);
        }

        private static IEnumerable<ClientViewModel> FlattenClients(IEnumerable<ClientViewModel> nodes)
        {
            foreach (var node in nodes)
            {
                yield return node;
                if (node.Children != null)
                {
                    foreach (var child in FlattenClients(node.Children))
                        yield return child;
                }
            }
        }

        // Build the client hierarchy using ParentClientId
        private void BuildHierarchy(IList<ClientViewModel> allClients)
        {
            // Handlers are removed here and added once per client in the loop below, so each
            // client ends with exactly one subscription even though AddNewClient had already
            // attached one.
            ClearEventHandlers(allClients.ToList());
            // Clients with id 0 are left out of the map, so none of them can act as a parent.
            // Duplicate non-zero ids make ToDictionary throw, which LoadClientList catches and
            // logs.
            var map = allClients.Where(c => c.idClient != 0).ToDictionary(c => c.idClient);
            var topLevel = new ObservableCollection<ClientViewModel>();

            // Iterate over a snapshot so we can safely modify the collection inside (add/clear is fine but enumeration must be on a copy)
            var list = allClients.OrderBy(c => c.ClientName).ToList();
            foreach (var c in list)
            {
                c.PropertyChanged += OnClientViewModel_PropertyChanged;
                c.ClearChangedTracking();
                // A parent id with no matching client in this list leaves the client at the top
                // level.
                if (c.ParentClientId.HasValue && map.TryGetValue(c.ParentClientId.Value, out var parent)) parent.AddChild(c);
                else
                {
                    // no known parent, keep client in the top-level list
                    topLevel.Add(c);
                }
            }
            // Assigning Clients also clears the cached queryable view.
            Clients = topLevel;
        }

        /// <summary>
        /// Moves each child under parent. It skips the parent itself, clients or a parent with id
        /// 0, and any move that would put parent below its own child; for example, moving A under
        /// its grandchild C is refused because walking up from C reaches A. The old parent is found
        /// by id in a snapshot, and a child without one is taken out of the top level. Only the
        /// local tree changes here.
        /// </summary>
        public void SetParentForClients(IEnumerable<ClientViewModel> children, ClientViewModel parent)
        {
            if (!CanManageClients) return;
            if (parent == null || children == null || !children.Any()) return;

            try
            {
                // Snapshot flat list before tree modifications
                var allFlat = GetAllClientsFlat().ToList();
                foreach (var child in children)
                {
                    if (child.idClient == parent.idClient)
                    {
                        continue;
                    }
                    if (child.idClient == 0 || parent.idClient == 0)
                    {
                        continue;
                    }
                    // The check walks up from the new parent; a hit means the child is already an
                    // ancestor of that parent.
                    if (IsDescendantOf(parent.idClient, child.idClient))
                    {
                        continue;
                    }

                    if (child.ParentClientId.HasValue)
                    {
                        var oldParent = allFlat.FirstOrDefault(c => c.idClient == child.ParentClientId.Value);
                        oldParent?.RemoveChild(child);
                    }
                    else
                    {
                        Clients.Remove(child);
                    }

                    child.ParentClientId = parent.idClient;
                    child.ParentClientName = parent.ClientName;
                    child.RaisePropertyChanged(nameof(ClientViewModel.IsDirty));

                    parent.AddChild(child);
                }
            }
            finally
            {
            }
            // Set even when every child was skipped.
            HasChanges = true;
        }

        /// <summary>
        /// Detaches the child from its parent, found by id, clears the parent fields and appends
        /// the child at the end of the top level, not in name order. Nothing is sent to the API
        /// here.
        /// </summary>
        public void RemoveParentForClient(ClientViewModel child)
        {
            if (!CanManageClients) return;
            if (child == null || !child.HasParent) return;

            try
            {
                // Snapshot flat list before tree modifications
                var allFlat = GetAllClientsFlat().ToList();
                var oldParent = allFlat.FirstOrDefault(c => c.idClient == child.ParentClientId.Value);
                oldParent?.RemoveChild(child);
                child.ParentClientId = null;
                child.ParentClientName = null;
                child.RaisePropertyChanged(nameof(ClientViewModel.IsDirty));

                // These modifications on ObservableCollection won't throw because we don't clear/destroy the ObservableCollection, only modify its contents
                Clients.Add(child);
            }
            finally
            {
            }
            HasChanges = true;
        }

        private bool _GroupByParent;
        public bool GroupByParent
        {
            get => _GroupByParent;
            set
            {
                SetValueIfChanged(ref _GroupByParent, value);
            }
        }

        // Prevent reparenting loops safe
        internal bool IsDescendantOf(int candidateId, int ancestorId)
        {
            var map = GetAllClientsFlat().Where(c => c.idClient != 0).ToDictionary(c => c.idClient);
            int? current = candidateId;
            int guard = 0;
            while (current.HasValue && guard < ClientSaveBatchSize)
            {
                if (!map.TryGetValue(current.Value, out var node)) return false;
                if (node.ParentClientId == ancestorId) return true;
                current = node.ParentClientId;
                guard++;
            }
            return false;
        }

        /// <summary>
        /// Detaches this class from every client's PropertyChanged and drops the tree. The event
        /// aggregator subscriptions are released only by OnUserLogout.
        /// </summary>
        public void Dispose()
        {
            ClearEventHandlers(GetAllClientsFlat().ToList());
            Clients = null;
        }
    }
}
