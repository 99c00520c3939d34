/*
 * Wraps one Client record for WPF binding: most fields are properties that read and write the
 * model directly, and a handler set up in the constructor raises IsDirty after any change to a
 * tracked property. Beyond the flat fields it keeps a lazily created list of child clients, an
 * assignment to a user or team picked from cached dropdown items, tags, a logo image, and a
 * contacts list whose primary and alternate picks are copied back into the model's single-contact
 * fields. Quotes, history and memos are fetched from the API on demand, each behind a loading flag
 * that also feeds IsBusy. Memo creation and deletion arrive as event-aggregator events filtered to
 * this instance. The record can also be written as a CSV row whose columns come from CSVHeaders,
 * and tested against free search text.
 */
using SytaBex.Models;
using Microsoft.Win32;
using NLog;
using Prism.Commands;
using Prism.Events;
using Quoter.ClientView;
using Quoter.Controls;
using Quoter.Events;
using Quoter.QuoteView.Memos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

namespace Quoter.ClientView
{
    /// <summary>
    /// Derives from the change-tracking base typed on itself; members marked ChangeTrackingIgnore
    /// are the ones the constructor's IsDirty forwarding skips, through IsChangeTrackingIgnored.
    /// </summary>
    public class ClientViewModel : ChangedTrackingViewModel<ClientViewModel>
    {
        /// <summary>
        /// _Teams and _Users are filled from outside this class and feed ResolveAssignedTo and
        /// BuildAssignToList. AssignToItems caches its list on first read, so entries added here
        /// afterwards do not reach the dropdown.
        /// </summary>
        internal List<Team> _Teams = new List<Team>();
        internal List<UserBasic> _Users = new List<UserBasic>();
        /// <summary>
        /// Set once the first memo fetch ends, whether it succeeded, failed or was skipped for an
        /// unsaved client. LoadMemos checks this flag rather than null because Memos starts as an
        /// empty collection.
        /// </summary>
        private bool _FetchedMemosOnline = false;
        /// <summary>
        /// The three loading flags each block a second concurrent fetch of the same data, and
        /// together they make up IsBusy.
        /// </summary>
        private bool _LoadingQuotes;
        private bool _LoadingHistory;
        private bool _LoadingMemos;
        /// <summary>
        /// Null whenever there are no children, so bindings can tell a leaf from a parent; only
        /// AddChild and RemoveChild change it.
        /// </summary>
        private ObservableCollection<ClientViewModel> _children;
        private bool _IsExpanded = true;
        private Visibility _SearchVisibility = Visibility.Visible;
        /// <summary>
        /// The wrapped model. Nearly every property reads or writes it directly, so replacing it
        /// through ClientModel changes all values at once without raising any notification.
        /// </summary>
        private Client _Client;
        /// <summary>
        /// Cached decoded logo; while it is null, the LogoImage getter queues this client for
        /// loading.
        /// </summary>
        private BitmapImage _LogoImage;
        private ICommand _ToggleTagCommand;
        private ObservableCollection<Quoter.Tags.TagViewModel> _Tags;
        private ObservableCollection<QuoteHeader> _Quotes;
        private ObservableCollection<Event> _History;
        private ObservableCollection<MemoViewModel> _Memos;
        /// <summary>
        /// Public backing fields for the three logo commands, created on first use by the matching
        /// properties below.
        /// </summary>
        public ICommand _SelectClientLogoCommand;
        public ICommand _EditClientLogoCommand;
        public ICommand _ClearClientLogoCommand;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Starts with a placeholder client named [new client]; the parameterised constructor
        /// chains here and then replaces the model.
        /// </summary>
        public ClientViewModel()
        {
            _Client = new Client() { ClientName = "[new client]" };
            Memos = new ObservableCollection<MemoViewModel>();

            // Any tracked property change also announces IsDirty. Skipping IsDirty itself stops
            // the handler from reacting to its own notification, which would otherwise recurse
            // without end.
            PropertyChanged += (o, a) =>
            {
                if (a.PropertyName != "IsDirty" && !IsChangeTrackingIgnored(a.PropertyName))
                {
                    RaisePropertyChanged("IsDirty");
                }
            };
            // Prism delivers new memos on a background thread, and the filter passes only memos
            // whose ClientContext is this instance. The false argument keeps only a weak reference
            // to the subscriber, so the subscription alone does not keep this view model alive.
            Global.EventAggregator.GetEvent<NewMemoEvent>().Subscribe(async (MemoViewModel m) => await NewMemoAdded(m), ThreadOption.BackgroundThread, false,
                (MemoViewModel f) => f.ClientContext == this);

            // Deletions are handled on the UI thread because Memos is a bound
            // ObservableCollection.
            Global.EventAggregator.GetEvent<MemoDeleted>().Subscribe((MemoViewModel m) => Memos.Remove(m), ThreadOption.UIThread, false,
                (MemoViewModel f) => f.ClientContext == this);
        }

        /// <summary>
        /// A null client gets a new placeholder marked as assigned to the current user. A call with
        /// no arguments binds to the parameterless constructor, so this default applies only when
        /// null is passed explicitly.
        /// </summary>
        public ClientViewModel(Client? client = null) : this()
        {
            _Client = client ?? new Client() { ClientName = "[new client]", AssignedToUser = true };
            // Each model tag is wrapped in a TagViewModel; the Tags getter creates the collection
            // on first use.
            if (_Client.Tags != null)
            {
                foreach (Tag t in _Client.Tags)
                {
                    Tags.Add(new Quoter.Tags.TagViewModel(t));
                }
            }

            // A stored logo is decoded on a pool thread, so the view model is usable at once and
            // LogoImage raises its notification when the image is ready.
            if (_Client.Logo != null && _Client.Logo.Length > 0)
                Task.Run(TryLoadLogoAsync);

            // Contacts are built last, from the model just assigned.
            RefreshContactsFromModel();
        }

        /// <summary>
        /// Handles a NewMemoEvent for this client. Memos are fetched first because LoadMemos can
        /// replace the Memos collection; adding afterwards puts the new memo into whichever
        /// collection is current. A saved client (idClient not 0) gets the memo saved at once; an
        /// unsaved one is flagged changed so IsDirty reports the pending work. Failures are logged
        /// and not rethrown, since this runs on a background thread.
        /// </summary>
        private async Task NewMemoAdded(MemoViewModel m)
        {
            try
            {
                await LoadMemos();
                //if Memo is about the Client, then add it to the main Memo collection.                    
                await Application.Current.Dispatcher.BeginInvoke(() => Memos.Add(m));
                if (ClientModel.idClient != 0)
                {
                    await m.Save();                    
                }
                else
                {
                    SetChanged();
                    RaisePropertyChanged("IsDirty");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// The three loading setters also raise IsBusy, because IsBusy is computed from these flags
        /// and has no setter of its own.
        /// </summary>
        [ChangeTrackingIgnore]
        public bool LoadingQuotes
        {
            get { return _LoadingQuotes; }
            set { SetValue(ref _LoadingQuotes, value); RaisePropertyChanged("IsBusy"); }
        }
        [ChangeTrackingIgnore]
        public bool LoadingHistory { get { return _LoadingHistory; } set { SetValue(ref _LoadingHistory, value); ; RaisePropertyChanged("IsBusy"); } }
        [ChangeTrackingIgnore]
        public bool LoadingMemos { get { return _LoadingMemos; } set { SetValue(ref _LoadingMemos, value); ; RaisePropertyChanged("IsBusy"); } }


        /// <summary>
        /// The flat fields below share one pattern: the getter reads the model, and the setter
        /// hands the old value, the new value and a write-back lambda to SetValueIfChanged on the
        /// base class.
        /// </summary>
        public int idClient
        {
            get
            {
                return _Client.idClient;
            }
            set { SetValueIfChanged(_Client.idClient, value, v => _Client.idClient = v); }
        }

        public string ClientName
        {
            get
            {
                return _Client.ClientName;
            }
            set { SetValueIfChanged(_Client.ClientName, value, v => _Client.ClientName = v); }
        }

        /// <summary>
        /// Salutation maps to the model's Title field, not to a field of the same name.
        /// </summary>
        public string Salutation
        {
            get
            {
                return _Client.Title;
            }
            set { SetValueIfChanged(_Client.Title, value, v => _Client.Title = v); }
        }

        public string Email
        {
            get
            {
                return _Client.Email;
            }
            set { SetValueIfChanged(_Client.Email, value, v => _Client.Email = v); }
        }

        public string Phone
        {
            get
            {
                return _Client.Phone;
            }
            set { SetValueIfChanged(_Client.Phone, value, v => _Client.Phone = v); }
        }

        public string Fax
        {
            get
            {
                return _Client.Fax;
            }
            set { SetValueIfChanged(_Client.Fax, value, v => _Client.Fax = v); }
        }

        public string AccountNumber
        {
            get
            {
                return _Client.AccountNumber;
            }
            set { SetValueIfChanged(_Client.AccountNumber, value, v => _Client.AccountNumber = v); }
        }

        public string TaxNumber
        {
            get
            {
                return _Client.TaxNumber;
            }
            set { SetValueIfChanged(_Client.TaxNumber, value, v => _Client.TaxNumber = v); }
        }

        /// <summary>
        /// RegistrationNumber maps to the model's CompanyRegNumber; the CSV column uses the view
        /// model's name.
        /// </summary>
        public string RegistrationNumber
        {
            get
            {
                return _Client.CompanyRegNumber;
            }
            set { SetValueIfChanged(_Client.CompanyRegNumber, value, v => _Client.CompanyRegNumber = v); }
        }

        public string RegisteredName
        {
            get
            {
                return _Client.RegisteredName;
            }
            set { SetValueIfChanged(_Client.RegisteredName, value, v => _Client.RegisteredName = v); }
        }

        public string Department
        {
            get
            {
                return _Client.Department;
            }
            set { SetValueIfChanged(_Client.Department, value, v => _Client.Department = v); }
        }

        public string ContactPosition
        {
            get
            {
                return _Client.ContactPosition;
            }
            set { SetValueIfChanged(_Client.ContactPosition, value, v => _Client.ContactPosition = v); }
        }

        public string PostalAddress
        {
            get
            {
                return _Client.PostalAddress;
            }
            set { SetValueIfChanged(_Client.PostalAddress, value, v => _Client.PostalAddress = v); }
        }

        public string DeliveryAddress
        {
            get
            {
                return _Client.DeliveryAddress;
            }
            set { SetValueIfChanged(_Client.DeliveryAddress, value, v => _Client.DeliveryAddress = v); }
        }


        public string ContactName
        {
            get
            {
                return _Client.ContactName;
            }
            set { SetValueIfChanged(_Client.ContactName, value, v => _Client.ContactName = v); }
        }

        public string PhysicalAddress
        {
            get
            {
                return _Client.PhysicalAddress;
            }
            set { SetValueIfChanged(_Client.PhysicalAddress, value, v => _Client.PhysicalAddress = v); }
        }

        public string Website
        {
            get
            {
                return _Client.Website;
            }
            set { SetValueIfChanged(_Client.Website, value, v => _Client.Website = v); }
        }

        public string MobileNumber
        {
            get
            {
                return _Client.MobileNumber;
            }
            set { SetValueIfChanged(_Client.MobileNumber, value, v => _Client.MobileNumber = v); }
        }

        public string AltContactName
        {
            get
            {
                return _Client.AltContactName;
            }
            set { SetValueIfChanged(_Client.AltContactName, value, v => _Client.AltContactName = v); }
        }

        public string AltContactEmail
        {
            get
            {
                return _Client.AltContactEmail;
            }
            set { SetValueIfChanged(_Client.AltContactEmail, value, v => _Client.AltContactEmail = v); }
        }

        public string AltContactMobileNumber
        {
            get
            {
                return _Client.AltContactMobileNumber;
            }
            set { SetValueIfChanged(_Client.AltContactMobileNumber, value, v => _Client.AltContactMobileNumber = v); }
        }

        public string AltContactPhone
        {
            get
            {
                return _Client.AltContactPhone;
            }
            set { SetValueIfChanged(_Client.AltContactPhone, value, v => _Client.AltContactPhone = v); }
        }

        public string AltContactPosition
        {
            get
            {
                return _Client.AltContactPosition;
            }
            set { SetValueIfChanged(_Client.AltContactPosition, value, v => _Client.AltContactPosition = v); }
        }

        public string AltContactSalutation
        {
            get
            {
                return _Client.AltContactSalutation;
            }
            set { SetValueIfChanged(_Client.AltContactSalutation, value, v => _Client.AltContactSalutation = v); }
        }

        public string Country
        {
            get
            {
                return _Client.Country;
            }
            set { SetValueIfChanged(_Client.Country, value, v => _Client.Country = v); }
        }

        public string Region
        {
            get
            {
                return _Client.Region;
            }
            set { SetValueIfChanged(_Client.Region, value, v => _Client.Region = v); }
        }

        public string Sector
        {
            get
            {
                return _Client.Sector;
            }
            set { SetValueIfChanged(_Client.Sector, value, v => _Client.Sector = v); }
        }

        public string Area
        {
            get
            {
                return _Client.Area;
            }
            set { SetValueIfChanged(_Client.Area, value, v => _Client.Area = v); }
        }

        /// <summary>
        /// The activity values are read-only views of the model and have no setter, so they never
        /// take part in edits.
        /// </summary>
        public DateTime? LastActivity
        {
            get { return _Client.LastActivity; }
        }

        /// <summary>
        /// Null is returned as an empty string, so bindings and the CSV export see an empty value
        /// instead of null.
        /// </summary>
        public string LastQuotedByName
        {
            get { return _Client.LastQuotedByName ?? ""; }
        }

        public DateTime? LastQuoteActivity
        {
            get { return _Client.LastQuoteActivity; }
        }

        /// <summary>
        /// Deleted and Archived are read-only and excluded from change tracking.
        /// </summary>
        [ChangeTrackingIgnore]
        public bool Deleted
        {
            get { return _Client.Deleted; }
        }

        [ChangeTrackingIgnore]
        public bool Archived
        {
            get { return _Client.Archived; }
        }

        // --- Client Tree properties ---

        public int? ParentClientId
        {
            // Not marked ChangeTrackingIgnore, so a real change reaches the IsDirty forwarding; an
            // equal value returns early and raises nothing. HasParent and ParentGroupName are
            // announced as well so dependent bindings refresh.
            get { return _Client.ParentClientId; }
            set
            {
                if (_Client.ParentClientId == value) return;
                _Client.ParentClientId = value;
                RaisePropertyChanged();
                RaisePropertyChanged("HasParent");
                RaisePropertyChanged("ParentGroupName");
            }
        }

        /// <summary>
        /// Changing the parent's name only refreshes the display name and does not reach the
        /// IsDirty forwarding, since this property is ignored.
        /// </summary>
        [ChangeTrackingIgnore]
        public string ParentClientName
        {
            get { return _Client.ParentClientName; }
            set
            {
                if (_Client.ParentClientName == value) return;
                _Client.ParentClientName = value;
                RaisePropertyChanged();
                RaisePropertyChanged("ParentGroupName");
            }
        }

        [ChangeTrackingIgnore]
        public int? RootClientId
        {
            get { return _Client.RootClientId; }
        }

        [ChangeTrackingIgnore]
        public string RootClientName
        {
            get { return _Client.RootClientName ?? ""; }
        }

        [ChangeTrackingIgnore]
        public DateTime? CreatedDate
        {
            get { return _Client.CreatedDate; }
        }

        [ChangeTrackingIgnore]
        public int? CreatedByUserId
        {
            get { return _Client.CreatedByUserId; }
        }

        [ChangeTrackingIgnore]
        public string CreatedByUserName
        {
            get { return _Client.CreatedByUserName ?? ""; }
        }

        [ChangeTrackingIgnore]
        public int ChildClientCount
        {
            // Returns 0 while Children is null, so HasChildren is false for a leaf.
            get { return Children?.Count ?? 0; }
        }

        [ChangeTrackingIgnore]
        public bool HasChildren
        {
            get { return ChildClientCount > 0; }
        }

        [ChangeTrackingIgnore]
        public bool HasParent
        {
            // True whenever a parent id is set, even if ParentClientName is still null.
            get { return ParentClientId != null; }
        }

        [ChangeTrackingIgnore]
        public string ParentGroupName
        {
            // ParentClientName null is shown as an empty string.
            get { return ParentClientName ?? ""; }
        }

        /// <summary>
        /// Nested child clients, null while the client has none.
        /// </summary>
        [ChangeTrackingIgnore]
        public ObservableCollection<ClientViewModel> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Creates the collection for the first child and announces Children only then; later
        /// additions are reported by the collection itself. Adding the same child twice stores it
        /// twice.
        /// </summary>
        internal void AddChild(ClientViewModel child)
        {
            if (_children == null)
            {
                _children = new ObservableCollection<ClientViewModel>();
                RaisePropertyChanged("Children");
            }
            _children.Add(child);
            RaisePropertyChanged("HasChildren");
        }

        /// <summary>
        /// Does nothing when there is no collection. Removing the last child sets Children back to
        /// null, restoring the leaf state; removing a child that is not in the list leaves the
        /// collection as it was but still raises HasChildren.
        /// </summary>
        internal void RemoveChild(ClientViewModel child)
        {
            if (_children == null) return;
            _children.Remove(child);
            if (_children.Count == 0)
            {
                _children = null;
                RaisePropertyChanged("Children");
            }
            RaisePropertyChanged("HasChildren");
        }

        [ChangeTrackingIgnore]
        public bool IsExpanded
        {
            get { return _IsExpanded; }
            // Uses the ref overload because this value lives on the view model, not on the model.
            set { this.SetValueIfChanged(ref _IsExpanded, value); }
        }

        /// <summary>
        /// Visibility of this client in the searched client list.
        /// </summary>
        [ChangeTrackingIgnore]
        public Visibility SearchVisibility
        {
            get { return _SearchVisibility; }
            set
            {
                // Setting through the property always notifies; SetSearchVisibility is also
                // callable directly with notify left false.
                SetSearchVisibility(value, true);
            }
        }
        // Set the search visibility. Has no effect if the value has not changed.
        // The second parameter controls whether a change notification is raised.
        internal void SetSearchVisibility(Visibility value, bool notify = false)
        {
            if (_SearchVisibility == value)
                return;
            _SearchVisibility = value;
            if (notify)
                RaisePropertyChanged("SearchVisibility");
        }

        /// <summary>
        /// Returns true if this client is assigned to the current user.
        /// </summary>
        [ChangeTrackingIgnore]
        public bool AssignedToCurrentUser => _Client.AssignedToUser;

        /// <summary>
        /// Returns true if this client is unassigned.
        /// </summary>
        [ChangeTrackingIgnore]
        public bool Unassigned => _Client.Unassigned;

        /// <summary>
        /// Returns true if the current user has permission to see client details.
        /// If not returns false.
        /// </summary>
        public bool CanSeeClientDetails
        {
            // Checked in order: the manage-clients right, assignment to the current user, then
            // unassigned. A null security object counts as no right. Example: a client assigned to
            // someone else, viewed without ManageClients, returns false, and LoadQuotes and
            // LoadMemos then set their collections to null.
            get
            {
                // Full rights = can see the client
                if (Global.CurrentSecurity?.ManageClients ?? false)
                    return true;
                if (AssignedToCurrentUser)
                    return true;
                // Otherwise only unassigned clients, which may be seen even when they may not be quoted
                if (Unassigned)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Returns true if the current user can edit this client.
        /// If not returns false.
        /// </summary>
        public bool CanEditClient
        {
            get
            {
                // Full rights = can edit all customers
                if (Global.CurrentSecurity?.ManageClients == true)
                    return true;
                if (AssignedToCurrentUser)
                    return true;
                // Otherwise only unassigned clients, unless they may only be seen but not quoted
                if (Unassigned)
                    return Global.RuntimeSettings?.SeeButNotQuoteUnassignedClients == false;
                return false;
            }
        }

        /// <summary>
        /// Return a comma separated string containing all the Client's assigned tag names.
        /// </summary>
        [ChangeTrackingIgnore]
        public string TagsString
        {
            get
            {
                // Tags never returns null because its getter creates an empty collection, so an
                // untagged client yields an empty string. Example: tags A and B give "A, B".
                return string.Join(", ", Tags?.Select(t => t.Name));
            }
        }
        /// <summary>
        /// Cache for AssignedToName. _assignedToResolved says whether the cached name is current;
        /// the AssignTo setter clears it so the next read resolves again.
        /// </summary>
        private string? _resolvedAssignedToName;
        private bool _assignedToResolved = false;
        [ChangeTrackingIgnore]
        public string AssignedToName
        {
            get
            {
                // A cached null is valid and means the client is unassigned.
                if (_assignedToResolved)
                    return _resolvedAssignedToName;

                _resolvedAssignedToName = ResolveAssignedTo();
                return _resolvedAssignedToName;
            }
            set
            {
                // The name is matched against the dropdown items' DisplayName; a name with no
                // match falls back to the first item, which BuildAssignToList makes the Unassigned
                // entry. Two items with the same display name make SingleOrDefault throw.
                _assignedToResolved = true; // explicit set counts
                string current = ResolveAssignedTo();
                if (current != value)
                {
                    AssignTo = AssignToItems.SingleOrDefault(i => i.DisplayName == value)
                        ?? AssignToItems.FirstOrDefault();
                    // The AssignTo setter has just cleared the cache flag; resolving again sets it
                    // back and stores the new name.
                    _resolvedAssignedToName = ResolveAssignedTo(); // cache the newly set value
                    RaisePropertyChanged(nameof(AssignedToName));
                }
            }
        }

        /// <summary>
        /// A user assignment wins over a team. Sets the cache flag itself, so every caller marks
        /// the cache current. Returns null when neither id is set, a placeholder when the id has no
        /// match in _Users or _Teams, and "unknown" when a lookup throws, for example when two
        /// users share an id. Example: FirstName A and Surname B give "A B".
        /// </summary>
        private string? ResolveAssignedTo()
        {
            try
            {
                _assignedToResolved = true;
                if (_Client.AssignedToUserID != null)
                {
                    var u = _Users.SingleOrDefault(u => u.UserID == _Client.AssignedToUserID);
                    return u == null ? "Unknown user" : u.FirstName + " " + u.Surname;
                }
                else if (_Client.AssignedToTeamID != null)
                {
                    var t = _Teams.SingleOrDefault(t => t.idTeam == _Client.AssignedToTeamID);
                    return t == null ? "unknown team" : t.TeamName ?? "";
                }
                else return null;
            }
            catch (Exception)
            {
                return "unknown";
            }
        }


        /// <summary>
        /// Returns tru if this client has unsaved work.
        /// </summary>
        [ChangeTrackingIgnore]
        public bool IsDirty
        {
            get { return IsChanged(); }
        }

        /// <summary>
        /// Returns true if we are doing any background work to retreive info associated with this client.
        /// </summary>
        [ChangeTrackingIgnore]
        public bool IsBusy
        {
            get
            {
                return _LoadingHistory || _LoadingMemos || _LoadingQuotes;
            }
        }

        /// <summary>
        /// Setting swaps the model without notification and without rebuilding Tags or Contacts,
        /// which were built from the earlier model.
        /// </summary>
        public Client ClientModel
        {
            get { return _Client; }
            set { _Client = value; }
        }

        public BitmapImage LogoImage
        {
            // Reading this while no image is cached queues the client with the logo resolver of
            // the current ClientMainViewModel, if both exist, and returns null; the binding only
            // gets an image once something sets LogoImage or raises its notification.
            get
            {
                //when the logo image is demanded, add this client to the logo resolver queue.
                if (_LogoImage != null)
                    return _LogoImage;
                ClientMainViewModel.Instance?.LogoResolver?.AddClient(this);
                return null;
            }
            set
            {
                // Also writes the image bytes to the model; ClearLogo is set exactly when the
                // converted bytes are null, which is how ClearClientLogo's null assignment reaches
                // the model.
                SetValue(ref _LogoImage, value);
                _Client.Logo = HelperFunctions.BytesFromImage(value);
                _Client.ClearLogo = (_Client.Logo == null) ? true : false;
            }
        }

        //cached collection of dropdown items
        private List<AssignToItem> _AssignToItems = null;
        /// <summary>
        /// Built once per instance: Unassigned first, then every user, then every team, taken from
        /// _Users and _Teams at the moment of the first read.
        /// </summary>
        public IEnumerable<AssignToItem> AssignToItems
        {
            get
            {
                return _AssignToItems ??= BuildAssignToList().ToList();
            }
        }

        private IEnumerable<AssignToItem> BuildAssignToList()
        {
            //first item must be Unassigned, so we can find what the users selected item is in the list.
            yield return AssignToItem.Unnasigned();
            // Users come before teams, so in the dropdown every user is listed ahead of all teams.
            foreach (var u in _Users)
                yield return new AssignToItem(u);
            foreach (var t in _Teams)
                yield return new AssignToItem(t);
        }

        /// <summary>
        /// Picks the item whose user and team ids both equal the model's; when none matches, the
        /// first item, Unassigned, is returned in its place.
        /// </summary>
        public AssignToItem AssignTo
        {
            get
            {
                return AssignToItems?.FirstOrDefault(a => a.UserID == _Client.AssignedToUserID && a.TeamID == _Client.AssignedToTeamID)
                    ?? AssignToItems.FirstOrDefault();
            }
            set
            {
                // Keeps at most one of the two ids set: a user choice clears the team, a team
                // choice clears the user, and an item with neither clears both. Clearing
                // _assignedToResolved makes AssignedToName resolve the new owner on its next read.
                if (value.UserID != null)
                {
                    _Client.AssignedToUserID = value.UserID;
                    _Client.AssignedToTeamID = null;
                }
                else if (value.TeamID != null)
                {
                    _Client.AssignedToTeamID = value.TeamID;
                    _Client.AssignedToUserID = null;
                }
                else
                {
                    _Client.AssignedToTeamID = null;
                    _Client.AssignedToUserID = null;
                }
                _assignedToResolved = false;
                RaisePropertyChanged(nameof(AssignTo));
                RaisePropertyChanged(nameof(AssignedToName));
            }
        }

        /// <summary>
        /// Return "this" client as the binding source for tag visibility.
        /// </summary>
        [ChangeTrackingIgnore]
        public object TagVisibilityBinding
        {
            // Returns the instance itself; raising this property makes any binding on it
            // re-evaluate after a tag toggle, even though the object it returns stays the same.
            get { return this; }
        }

        /// <summary>
        /// Toggle a tag applied event for this client
        /// </summary>
        [ChangeTrackingIgnore]
        public ICommand ToggleTagCommand {
            // Created on first read; the async lambda awaits the toggle so its errors surface
            // inside ToggleTagCommandExecute's task.
            get { return _ToggleTagCommand ?? (_ToggleTagCommand = new DelegateCommand<Quoter.Tags.TagViewModel>(async (t) => await ToggleTagCommandExecute(t))); }
        }

        /// <summary>
        /// Edit rights are checked here because the command has no CanExecute predicate. Tags is
        /// handed to TagManagement with the id and name; afterwards the bindings that depend on
        /// tags are refreshed.
        /// </summary>
        public async Task ToggleTagCommandExecute(Quoter.Tags.TagViewModel tag)
        {
            //if user does not have edit rights to this client, then return now.
            if (!CanEditClient)
                return;

            var tm = new Quoter.Tags.TagManagement();
            await tm.ToggleTagForClient(idClient, ClientName, tag, Tags);
            RaisePropertyChanged(nameof(TagVisibilityBinding));
            RaisePropertyChanged(nameof(TagsString));
        }


        /// <summary>
        /// Created on demand so callers can add without a null check. Unlike the other collections
        /// it is not ChangeTrackingIgnore, so replacing it reaches the IsDirty forwarding.
        /// </summary>
        public ObservableCollection<Quoter.Tags.TagViewModel> Tags
        {
            get
            {
                return _Tags ??= new ObservableCollection<Quoter.Tags.TagViewModel>();
            }
            set
            {
                SetValue(ref _Tags, value);
            }
        }

        /// <summary>
        /// Null means not yet loaded; LoadQuotes only fetches while it is null.
        /// </summary>
        [ChangeTrackingIgnore]
        public ObservableCollection<QuoteHeader> Quotes
        {
            get { return _Quotes; }
            set { SetValue(ref _Quotes, value); }
        }

        /// <summary>
        /// Null means not yet loaded; LoadHistory only fetches while it is null.
        /// </summary>
        [ChangeTrackingIgnore]
        public ObservableCollection<Event> History
        {
            get { return _History; }
            set { SetValue(ref _History, value); }
        }

        /// <summary>
        /// Starts as the empty collection created in the constructor; it becomes null only when
        /// LoadMemos finds that details may not be seen.
        /// </summary>
        [ChangeTrackingIgnore]
        public ObservableCollection<MemoViewModel> Memos
        {
            get { return _Memos; }
            set { SetValue(ref _Memos, value); }
        }

        public ICommand SelectClientLogoCommand => _SelectClientLogoCommand ??= new Telerik.Windows.Controls.DelegateCommand(BrowseForLogoFile);
        public ICommand EditClientLogoCommand => _EditClientLogoCommand ??= new Telerik.Windows.Controls.DelegateCommand(EditClientLogo);
        public ICommand ClearClientLogoCommand => _ClearClientLogoCommand ??= new Telerik.Windows.Controls.DelegateCommand(ClearClientLogo);

        /// <summary>
        /// Errors from opening the file show the warning. Decode errors are handled inside
        /// SetClientLogo, which returns null and leaves the logo as it was.
        /// </summary>
        private void BrowseForLogoFile(object obj)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            if (openFileDlg.ShowDialog() == true)
            {
                try
                {
                    SetClientLogo(File.OpenRead(openFileDlg.FileName));
                }
                catch (Exception)
                {
                    MessageBox.Show("An error occurred loading the client logo. Please ensure that you have selected an image file.", "Invalid Image", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void EditClientLogo(object obj)
        {
            // Reads LogoImage through its getter, so with no cached image the editor receives null
            // and the client is queued for loading. A null result leaves the logo unchanged.
            System.Windows.Media.Imaging.BitmapImage? newImage = ImageEditorWindow.EditImage(LogoImage);
            if (newImage != null)
                LogoImage = newImage;
        }

        private void ClearClientLogo(object obj)
        {
            // Going through the setter clears the model's bytes and sets ClearLogo as well.
            LogoImage = null;
        }

        /// <summary>
        /// OnLoad makes EndInit read the whole stream into the bitmap, so the image no longer
        /// depends on the stream. A decode error returns null without touching the logo. The result
        /// is passed to ClampBitmapImage with 512 by 512 and frozen when possible, which makes it
        /// read-only and usable from other threads, then stored through LogoImage so the bytes
        /// reach the model.
        /// </summary>
        private BitmapImage SetClientLogo(Stream stream)
        {
            BitmapImage bitmapImage = new BitmapImage();
            try
            {
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
            }
            catch (Exception)
            {
                bitmapImage = null;
                return null;
            }

            bitmapImage = HelperFunctions.ClampBitmapImage(bitmapImage, 512, 512);
            if (bitmapImage.CanFreeze)
                bitmapImage.Freeze();
            LogoImage = bitmapImage;
            return bitmapImage;
        }

        private async Task TryLoadLogoAsync()
        {
            // Writes the backing field instead of LogoImage, so the bytes just read are not
            // converted back into the model. The notification is raised from a pool thread and
            // passes through the IsDirty forwarding before tracking is cleared.
            if (_Client.Logo != null && _Client.Logo.Length > 0)
            {
                await Task.Run(() =>
                {
                    _LogoImage = HelperFunctions.ImageFromBytes(_Client.Logo);
                    RaisePropertyChanged("LogoImage");
                    //remove the image from the change tracking dictionary since we just loaded it.
                    ClearChangedTracking();
                });
            }
        }

        /// <summary>
        /// Copies the named properties from client onto this instance by reflection; a null or
        /// empty list copies nothing. Each value goes through the destination's public setter, so
        /// notifications and tracking apply as for any other set. Example: ClientName and Email
        /// copy just those two values.
        /// </summary>
        internal void CopyValuesFrom(ClientViewModel client, string[] includeProperties = null)
        {
            if (includeProperties == null || includeProperties.Length == 0)
                return;

            foreach (var p in includeProperties)
                CopyValue(client, this, p);
        }

        /// <summary>
        /// The property is looked up on the source's runtime type; names that match no property, or
        /// a read-only one such as LastActivity, are skipped without error.
        /// </summary>
        private void CopyValue(ClientViewModel source, ClientViewModel destination, string property)
        {
            var sp = source.GetType().GetProperty(property);
            if (sp != null && sp.CanWrite)
                sp.SetValue(destination, sp.GetValue(source));
        }

        /// <summary>
        /// Empties the model's tag list first, then replaces it with a new list built from Tags
        /// when there is at least one tag; with no tags the model keeps its now empty list, or null
        /// if it had none.
        /// </summary>
        internal void ApplyTagsToModel()
        {
            _Client.Tags?.Clear();
            if (Tags?.Any() == true)
            {
                _Client.Tags = new List<Tag>(Tags.Select(t => t.Tag).ToList());
            }
        }

        #region Contact properties

        private ObservableCollection<qtClientContact> _Contacts;

        /// <summary>
        /// All contacts for this client. Synced from _Client.Contacts (API source).
        /// </summary>
        [ChangeTrackingIgnore]
        public ObservableCollection<qtClientContact> Contacts
        {
            // Created on demand; it holds entries built from the model's contacts, and the
            // selected primary and alternate are among them.
            get { return _Contacts ??= new ObservableCollection<qtClientContact>(); }
            set { SetValue(ref _Contacts, value); }
        }

        private qtClientContact? _SelectedPrimaryContact;

        /// <summary>
        /// The currently selected primary contact. Setting this marks the client as changed.
        /// </summary>
        [ChangeTrackingIgnore]
        public qtClientContact? SelectedPrimaryContact
        {
            get { return _SelectedPrimaryContact; }
            set
            {
                // ContactSelectionHelper.SetPrimary is given the whole collection and value;
                // ApplyContactSelectionsFromFlags then sets the backing field from the IsPrimary
                // flags, not from value itself. The property is ChangeTrackingIgnore, so the
                // change is recorded explicitly with SetChanged and IsDirty.
                if (_SelectedPrimaryContact == value) return;
                ContactSelectionHelper.SetPrimary(Contacts, value);
                ApplyContactSelectionsFromFlags();
                SetChanged();
                RaisePropertyChanged("IsDirty");
            }
        }

        private qtClientContact? _SelectedAlternateContact;

        /// <summary>
        /// The currently selected alternate contact. Setting this marks the client as changed.
        /// </summary>
        [ChangeTrackingIgnore]
        public qtClientContact? SelectedAlternateContact
        {
            get { return _SelectedAlternateContact; }
            set
            {
                // Same flow as the primary setter, using SetAlternate and the IsAlternate flags.
                if (_SelectedAlternateContact == value) return;
                ContactSelectionHelper.SetAlternate(Contacts, value);
                ApplyContactSelectionsFromFlags();
                SetChanged();
                RaisePropertyChanged("IsDirty");
            }
        }

        /// <summary>
        /// Reads the IsPrimary/IsAlternate flags across the contacts collection and updates the
        /// Selected*Contact properties + syncs Client fields.
        /// </summary>
        private void ApplyContactSelectionsFromFlags()
        {
            // If several contacts carry a flag, only the first one counts. Notifications are
            // raised only for selections that changed, but the model's contact fields are
            // rewritten every time. Example: with no contact flagged primary, ContactName,
            // Salutation, Email and the other primary fields are all set to null.
            var primary = Contacts.FirstOrDefault(c => c.IsPrimary);
            var alt = Contacts.FirstOrDefault(c => c.IsAlternate);

            if (primary != _SelectedPrimaryContact)
            {
                _SelectedPrimaryContact = primary;
                RaisePropertyChanged(nameof(SelectedPrimaryContact));
            }
            if (alt != _SelectedAlternateContact)
            {
                _SelectedAlternateContact = alt;
                RaisePropertyChanged(nameof(SelectedAlternateContact));
            }

            if (primary != null)
                SyncPrimaryContactToClient(primary);
            else
                ClearPrimaryContactOnClient();

            if (alt != null)
                SyncAlternateContactToClient(alt);
            else
                ClearAlternateContactOnClient();
        }

        /// <summary>
        /// Copies the selected primary contact's fields into legacy Client fields
        /// so API round-trips and other consumers see the correct data.
        /// </summary>
        private void SyncPrimaryContactToClient(qtClientContact c)
        {
            // Null name parts act as empty strings in the concatenation and Trim drops the spare
            // space: first name A with no last name gives "A", and both null give an empty string.
            _Client.ContactName = (c.ContactFirstName + " " + c.ContactLastName).Trim();
            _Client.Title = c.Salutation;
            _Client.Email = c.Email;
            _Client.Phone = c.Phone;
            _Client.MobileNumber = c.MobileNumber;
            // Fax is cleared whenever a primary contact is synced; no contact field is copied into
            // it.
            _Client.Fax = null;
            _Client.ContactPosition = c.ContactPosition;
            _Client.Department = c.Department;

            // Notifications use the view model's names, so Title is announced as Salutation.
            RaisePropertyChanged(nameof(ContactName));
            RaisePropertyChanged(nameof(Salutation));
            RaisePropertyChanged(nameof(Email));
            RaisePropertyChanged(nameof(Phone));
            RaisePropertyChanged(nameof(MobileNumber));
            RaisePropertyChanged(nameof(Fax));
            RaisePropertyChanged(nameof(ContactPosition));
            RaisePropertyChanged(nameof(Department));
        }

        private void ClearPrimaryContactOnClient()
        {
            // Used when no contact is flagged primary, so the model holds no stale values from an
            // earlier primary.
            _Client.ContactName = null;
            _Client.Title = null;
            _Client.Email = null;
            _Client.Phone = null;
            _Client.MobileNumber = null;
            _Client.Fax = null;
            _Client.ContactPosition = null;
            _Client.Department = null;

            RaisePropertyChanged(nameof(ContactName));
            RaisePropertyChanged(nameof(Salutation));
            RaisePropertyChanged(nameof(Email));
            RaisePropertyChanged(nameof(Phone));
            RaisePropertyChanged(nameof(MobileNumber));
            RaisePropertyChanged(nameof(Fax));
            RaisePropertyChanged(nameof(ContactPosition));
            RaisePropertyChanged(nameof(Department));
        }

        private void SyncAlternateContactToClient(qtClientContact c)
        {
            // Six fields are copied; department is not part of the alternate set here.
            _Client.AltContactName = (c.ContactFirstName + " " + c.ContactLastName).Trim();
            _Client.AltContactSalutation = c.Salutation;
            _Client.AltContactEmail = c.Email;
            _Client.AltContactPhone = c.Phone;
            _Client.AltContactMobileNumber = c.MobileNumber;
            _Client.AltContactPosition = c.ContactPosition;

            RaisePropertyChanged(nameof(AltContactName));
            RaisePropertyChanged(nameof(AltContactSalutation));
            RaisePropertyChanged(nameof(AltContactEmail));
            RaisePropertyChanged(nameof(AltContactPhone));
            RaisePropertyChanged(nameof(AltContactMobileNumber));
            RaisePropertyChanged(nameof(AltContactPosition));
        }

        private void ClearAlternateContactOnClient()
        {
            // Used when no contact is flagged alternate, so the model holds no stale values from
            // an earlier alternate.
            _Client.AltContactName = null;
            _Client.AltContactSalutation = null;
            _Client.AltContactEmail = null;
            _Client.AltContactPhone = null;
            _Client.AltContactMobileNumber = null;
            _Client.AltContactPosition = null;

            RaisePropertyChanged(nameof(AltContactName));
            RaisePropertyChanged(nameof(AltContactSalutation));
            RaisePropertyChanged(nameof(AltContactEmail));
            RaisePropertyChanged(nameof(AltContactPhone));
            RaisePropertyChanged(nameof(AltContactMobileNumber));
            RaisePropertyChanged(nameof(AltContactPosition));
        }

        /// <summary>
        /// Rebuilds the Contacts collection, SelectedPrimaryContact, and SelectedAlternateContact
        /// from the current _Client.Contacts list.
        /// </summary>
        internal void RefreshContactsFromModel()
        {
            // Rebuilds from the model and sets the selection backing fields directly, so unlike
            // the Selected*Contact setters it neither marks the client changed nor rewrites the
            // model's contact fields. A null or empty model list leaves both selections null.
            Contacts.Clear();
            if (_Client.Contacts != null)
            {
                foreach (var c in _Client.Contacts)
                    Contacts.Add(qtClientContact.FromApiModel(c));
            }

            var primary = Contacts.FirstOrDefault(c => c.IsPrimary);
            var alt = Contacts.FirstOrDefault(c => c.IsAlternate);

            _SelectedPrimaryContact = primary;
            _SelectedAlternateContact = alt;
            RaisePropertyChanged(nameof(SelectedPrimaryContact));
            RaisePropertyChanged(nameof(SelectedAlternateContact));
        }

        private ICommand _ManageContactsCommand;

        [ChangeTrackingIgnore]
        public ICommand ManageContactsCommand
        {
            // CanExecute follows CanEditClient, so bound buttons can be disabled for clients this
            // user may not edit.
            get { return _ManageContactsCommand ??= new Prism.Commands.DelegateCommand(ManageContacts, () => CanEditClient); }
        }

        private void ManageContacts()
        {
            // Edit rights are checked again because Execute can be called without consulting
            // CanExecute. The dialog's view model gets its own entries built by FromApiModel from
            // the model's contacts.
            if (!CanEditClient) return;
            var vm = new ContactManagementViewModel(idClient, ClientName);
            if (_Client.Contacts != null)
            {
                foreach (var c in _Client.Contacts)
                    vm.Contacts.Add(qtClientContact.FromApiModel(c));
            }

            var win = new ContactManagementWindow(vm);
            var mainWin = Global.TheMainWindow.ParentOfType<Window>();
            // The dialog is owned by the main window when one is found, so it stays above it; the
            // comparison stops a window from being made its own owner.
            if (mainWin != null && mainWin != win)
                win.Owner = mainWin;
            win.ShowDialog();

            // Only a confirmed dialog with results is applied. Inactive contacts are dropped
            // before the list is written back; the view collection is then rebuilt and the flags
            // applied again so the model's contact fields match the new primary and alternate, and
            // the client is marked changed.
            if (vm.Confirmed && vm.ResultContacts != null)
            {
                _Client.Contacts = vm.ResultContacts
                    .Where(c => c.IsActive)
                    .Select(c => c.ToApiModel())
                    .ToList();

                RefreshContactsFromModel();
                ApplyContactSelectionsFromFlags();
                SetChanged();
                RaisePropertyChanged("IsDirty");
            }
        }

        #endregion

        internal async Task LoadQuotes()
        {
            // Fetches once: skipped while a load runs or after Quotes is set. An unsaved client
            // (idClient 0), a null API result or a failure leaves Quotes null, so a later call
            // tries again. Without permission to see details, Quotes is set to null instead.
            if (CanSeeClientDetails && !_LoadingQuotes && _Quotes == null)
            {
                LoadingQuotes = true;
                try
                {
                    if (ClientModel.idClient != 0)
                    {
                        var quotes = await Global.APIClient.Quotes.ForClient(ClientModel.idClient);
                        if (quotes != null)
                        {
                            var newCollection = new ObservableCollection<QuoteHeader>();
                            // Newest first by DateFirstVersionCreated; the collection is filled
                            // before it is assigned, so bindings see one replacement rather than
                            // many additions.
                            foreach (var quote in quotes.OrderByDescending(q => q.DateFirstVersionCreated))
                            {
                                newCollection.Add(quote);
                            }
                            Quotes = newCollection;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"Unable to retrieve quotes for {ClientName} (id: {ClientModel.idClient})");
                }
                finally
                {
                    // Reset in finally so IsBusy drops even after an error.
                    LoadingQuotes = false;
                }
            }
            else if (!CanSeeClientDetails)
            {
                Quotes = null;
            }
        }

        internal async Task LoadHistory()
        {
            // Same fetch-once pattern as LoadQuotes but without a permission check; items are
            // ordered newest first by Timestamp.
            if (!_LoadingHistory && _History == null)
            {
                LoadingHistory = true;
                try
                {
                    if (ClientModel.idClient != 0)
                    {
                        var history = await Global.APIClient.Clients.GetHistory(ClientModel.idClient);
                        if (history != null)
                        {
                            var newCollection = new ObservableCollection<Event>();
                            foreach (var item in history.OrderByDescending(e => e.Timestamp))
                            {
                                newCollection.Add(item);                                   
                            }
                            History = newCollection;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"Unable to retrieve client history for {ClientName} (id: {ClientModel.idClient})");
                }
                finally
                {
                    LoadingHistory = false;
                }
            }
        }

        internal async Task LoadMemos()
        {
            // Runs at most once per instance while details may be seen, since _FetchedMemosOnline
            // is set in finally even after a failure or for an unsaved client. Without permission,
            // Memos is set to null instead.
            if (CanSeeClientDetails && !_LoadingMemos && !_FetchedMemosOnline)
            {
                LoadingMemos = true;
                try
                {
                    if (ClientModel.idClient != 0)
                    {
                        var memos = await Global.APIClient.Memos.GetMemosForClient(ClientModel.idClient);

                        if (memos != null)
                        {
                            var newCollection = new ObservableCollection<MemoViewModel>();
                            foreach (var item in memos.OrderByDescending(e => e.Created))
                            {
                                // ClientContext ties each memo to this instance, which is what the
                                // NewMemoEvent and MemoDeleted filters compare against.
                                var mvm = new MemoViewModel(item) { ClientContext = this };                                
                                newCollection.Add(mvm);
                            }
                            Memos = newCollection;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"Unable to retrieve client memos for {ClientName} (id: {ClientModel.idClient})");
                }
                finally
                {
                    LoadingMemos = false;
                    _FetchedMemosOnline = true;
                }
            }
            else if (!CanSeeClientDetails)
            {
                Memos = null;
            }
        }

        public static string CSVHeaders()
        {
            // This list is also the export field list: ExportFields splits it on commas to decide
            // which values to emit and in what order, so a new column here needs a property of
            // that name or one of the contact prefixes.
            return "idClient,ClientName,RegisteredName,PhysicalAddress,PostalAddress,DeliveryAddress,TaxNumber,RegistrationNumber,Website,AccountNumber," +
                "PrimaryContact_FirstName,PrimaryContact_LastName,PrimaryContact_Salutation,PrimaryContact_Email,PrimaryContact_Phone,PrimaryContact_MobileNumber,PrimaryContact_Position,PrimaryContact_Department,AssignedToName," +
                "AlternateContact_FirstName,AlternateContact_LastName,AlternateContact_Salutation,AlternateContact_Email,AlternateContact_Phone,AlternateContact_MobileNumber,AlternateContact_Position," +
                "Country,Region,Area,Sector,Tags,LastActivity,LastQuotedByName,LastQuoteActivity,ParentClientId,ParentClientName,RootClientId,RootClientName,CreatedDate,CreatedByUserName";
        }

        public override string ToString()
        {
            // Produces one CSV row without headers. Example: a ClientName of Acme "North" is
            // written as "Acme ""North""", and a null value produces an empty field before its
            // comma. Other values use default formatting, so dates follow the current culture.
            System.Text.StringBuilder sb = new();
            foreach (object obj in ExportFields())
            {
                // Strings are wrapped in quotes, with embedded quotes doubled, and other values are
                // not. Every field, including the last, is followed by a comma.
                if (obj is string s)
                    sb.AppendFormat("\"{0}\",", s.Replace("\"", "\"\""));
                else
                    sb.AppendFormat("{0},", obj);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Enumerate all fields. Used to help export Client records to CSV.
        /// </summary>
        public IEnumerable<object> ExportFields()
        {
            // Tags are joined with semicolons. The PrimaryContact_ and AlternateContact_ prefixes
            // choose the selected contact, and any other name is read by reflection from a
            // property of that name, giving null when none exists.
            var type = GetType();
            var headerNames = CSVHeaders().Split(',');
            foreach (string fieldName in headerNames)
            {
                if (fieldName == "Tags")
                    yield return String.Join(";", Tags?.Select(t => t.Name));
                else if (fieldName.StartsWith("PrimaryContact_"))
                {
                    var contact = SelectedPrimaryContact;
                    // "PrimaryContact_" is 15 characters, so "PrimaryContact_Email" is cut to
                    // "Email"; for the alternate prefix the cut is 17 characters.
                    yield return GetContactFieldValue(contact, fieldName["PrimaryContact_".Length..]);
                }
                else if (fieldName.StartsWith("AlternateContact_"))
                {
                    var contact = SelectedAlternateContact;
                    yield return GetContactFieldValue(contact, fieldName["AlternateContact_".Length..]);
                }
                else
                    yield return type.GetProperty(fieldName)?.GetValue(this);
            }
        }

        /// <summary>
        /// A missing contact or an unknown suffix yields null, which ToString writes as an empty
        /// field.
        /// </summary>
        private static object GetContactFieldValue(qtClientContact? contact, string shortName)
        {
            if (contact == null) return null;
            return shortName switch
            {
                "FirstName" => contact.ContactFirstName,
                "LastName" => contact.ContactLastName,
                "Salutation" => contact.Salutation,
                "Email" => contact.Email,
                "Phone" => contact.Phone,
                "MobileNumber" => contact.MobileNumber,
                "Position" => contact.ContactPosition,
                "Department" => contact.Department,
                _ => null,
            };
        }

        /// <summary>
        /// Blank or whitespace text matches every client. Otherwise the lowered text is searched
        /// for as a substring in each lowered field, and null fields never match. Example: acme
        /// matches a ClientName of ACME Trading. Tags, ids and dates are not searched.
        /// </summary>
        internal bool MatchesSearch(string v)
        {
            if (string.IsNullOrWhiteSpace(v))
                return true;
            v = v.ToLower();
            return (ClientName?.ToLower().Contains(v) ?? false)
                || (RegisteredName?.ToLower().Contains(v) ?? false)
                || (PhysicalAddress?.ToLower().Contains(v) ?? false)
                || (PostalAddress?.ToLower().Contains(v) ?? false)
                || (DeliveryAddress?.ToLower().Contains(v) ?? false)
                || (TaxNumber?.ToLower().Contains(v) ?? false)
                || (RegistrationNumber?.ToLower().Contains(v) ?? false)
                || (Website?.ToLower().Contains(v) ?? false)
                || (AccountNumber?.ToLower().Contains(v) ?? false)
                || (ContactName?.ToLower().Contains(v) ?? false)
                || (Email?.ToLower().Contains(v) ?? false)
                || (Phone?.ToLower().Contains(v) ?? false)
                || (MobileNumber?.ToLower().Contains(v) ?? false)
                || (ContactPosition?.ToLower().Contains(v) ?? false)
                || (Department?.ToLower().Contains(v) ?? false)
                || (AltContactName?.ToLower().Contains(v) ?? false)
                || (AltContactEmail?.ToLower().Contains(v) ?? false)
                || (AltContactPhone?.ToLower().Contains(v) ?? false)
                || (AltContactMobileNumber?.ToLower().Contains(v) ?? false)
                || (AltContactPosition?.ToLower().Contains(v) ?? false)
                || (AltContactSalutation?.ToLower().Contains(v) ?? false)
                || (Country?.ToLower().Contains(v) ?? false)
                || (Region?.ToLower().Contains(v) ?? false)
                || (Area?.ToLower().Contains(v) ?? false)
                || (Sector?.ToLower().Contains(v) ?? false);
        }
    }
}
