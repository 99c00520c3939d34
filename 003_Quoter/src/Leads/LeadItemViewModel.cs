/*
 * Wraps a Lead record for WPF data binding, with each editable property reading and writing
 * straight through to the wrapped Lead and per-property validation delegated to MandatoryAttribute
 * through the IDataErrorInfo indexer. The Memos list is kept current by event-aggregator
 * subscriptions that only accept memos whose LeadContext is this instance, and Dispose removes
 * those subscriptions. Editing works on a JSON deep copy inside a separate view model shown in a
 * modal window, and the copy's Lead and memos are adopted only when the dialog returns true.
 * Assigning and deleting run the API calls on thread-pool tasks and route every message box back
 * through the application dispatcher. SaveAsync creates or updates the lead depending on whether
 * it has an id yet, then saves any changed memos.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using Newtonsoft.Json;
using NLog;
using Prism.Events;
using Quoter.Extensions;
using Quoter.QuoteView.Memos;

namespace Quoter.Leads
{
    [Mandatory("Lead")]
    public class LeadItemViewModel : ViewModel, IDataErrorInfo, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Both tokens are kept so Dispose can remove exactly the subscriptions this constructor
        /// made.
        /// </summary>
        private readonly SubscriptionToken _newMemoSubscriptionToken;
        private readonly SubscriptionToken _memoDeletedSubscriptionToken;
        /// <summary>
        /// Set once Dispose has run, so a second Dispose call does nothing.
        /// </summary>
        private bool _disposed;

        public LeadItemViewModel(Lead lead)
        {
            Lead = lead;
            Memos = new ObservableCollection<MemoViewModel>();

            // The filter passes only memos whose LeadContext is this instance, so other open lead
            // view models ignore them; the handler runs on a background thread and NewMemoAdded
            // catches and logs its own errors.
            _newMemoSubscriptionToken = Global.EventAggregator
                .GetEvent<Events.NewMemoEvent>()
                .Subscribe(async m => await NewMemoAdded(m),
                    ThreadOption.BackgroundThread, false, f => f.LeadContext == this);

            // Delivered on the UI thread because the handler changes the bound Memos collection
            // directly.
            _memoDeletedSubscriptionToken = Global.EventAggregator.GetEvent<Events.MemoDeleted>().Subscribe(
                m => Memos.Remove(m), ThreadOption.UIThread, false, f => f.LeadContext == this);
        }

        /// <summary>
        /// Replacing the whole Lead raises no notification here, so code that swaps it
        /// (AssignToUserAsync, ApplyEditorResult) raises PropertyChanged(null) itself to refresh
        /// the pass-through properties.
        /// </summary>
        public Lead Lead { get; set; }

        /// <summary>
        /// The Mandatory attributes on these properties feed the per-column check in the indexer
        /// further down, which passes this type and the column name to
        /// MandatoryAttribute.PerformValidation.
        /// </summary>
        [Mandatory]
        public string LeadSource
        {
            get => Lead.LeadSource;
            // Every pass-through property follows this pattern: the wrapped Lead is the only
            // backing store, and the setter hands the old value, the new value and a writer lambda
            // to SetValueIfChanged.
            set => this.SetValueIfChanged(Lead.LeadSource, value, v => Lead.LeadSource = v);
        }

        public string AssignedTo
        {
            get => Lead.AssignedTo;
            set => this.SetValueIfChanged(Lead.AssignedTo, value, v => Lead.AssignedTo = v);
        }

        [Mandatory(MandatoryByDefault = true)]
        public string ClientName
        {
            get => Lead.ClientName;
            set => this.SetValueIfChanged(Lead.ClientName, value, v => Lead.ClientName = v);
        }

        [Mandatory(MandatoryByDefault = true)]
        public string ContactName
        {
            get => Lead.ContactName;
            set => this.SetValueIfChanged(Lead.ContactName, value, v => Lead.ContactName = v);
        }

        [Mandatory]
        public string Salutation
        {
            get => Lead.Salutation;
            set => this.SetValueIfChanged(Lead.Salutation, value, v => Lead.Salutation = v);
        }

        [Mandatory]
        public string Phone
        {
            get => Lead.Phone;
            set => this.SetValueIfChanged(Lead.Phone, value, v => Lead.Phone = v);
        }

        [Mandatory]
        public string Email
        {
            get => Lead.Email;
            set => this.SetValueIfChanged(Lead.Email, value, v => Lead.Email = v);
        }

        [Mandatory(MandatoryByDefault = true)]
        public string Requirements
        {
            get => Lead.Requirements;
            set => this.SetValueIfChanged(Lead.Requirements, value, v => Lead.Requirements = v);
        }

        [Mandatory]
        public string PhysicalAddress
        {
            get => Lead.PhysicalAddress;
            set => this.SetValueIfChanged(Lead.PhysicalAddress, value, v => Lead.PhysicalAddress = v);
        }

        public DateTime Created
        {
            get => Lead.Created;
            set => this.SetValueIfChanged(Lead.Created, value, v => Lead.Created = v);
        }

        public DateTime? Assigned
        {
            get => Lead.Assigned;
            set => this.SetValueIfChanged(Lead.Assigned, value, v => Lead.Assigned = v);
        }

        public bool Converted
        {
            get => Lead.Converted;
            set => this.SetValueIfChanged(Lead.Converted, value, v => Lead.Converted = v);
        }

        public DateTime? Deleted
        {
            get => Lead.Deleted;
            set => this.SetValueIfChanged(Lead.Deleted, value, v => Lead.Deleted = v);
        }

        public string QuoteNumber
        {
            get => Lead.QuoteNumber;
            set => this.SetValueIfChanged(Lead.QuoteNumber, value, v => Lead.QuoteNumber = v);
        }

        [Mandatory]
        public string Website
        {
            get => Lead.Website;
            set => this.SetValueIfChanged(Lead.Website, value, v => Lead.Website = v);
        }

        public string RejectionReason
        {
            get => Lead.RejectionReason;
            set => this.SetValueIfChanged(Lead.RejectionReason, value, v => Lead.RejectionReason = v);
        }

        public string RejectionComments
        {
            get => Lead.RejectionComments;
            set => this.SetValueIfChanged(Lead.RejectionComments, value, v => Lead.RejectionComments = v);
        }

        [Mandatory]
        public string Reference
        {
            get => Lead.Reference;
            set => this.SetValueIfChanged(Lead.Reference, value, v => Lead.Reference = v);
        }

        [Mandatory]
        public string Country
        {
            get => Lead.Country;
            set => this.SetValueIfChanged(Lead.Country, value, v => Lead.Country = v);
        }

        [Mandatory]
        public string Sector
        {
            get => Lead.Sector;
            set => this.SetValueIfChanged(Lead.Sector, value, v => Lead.Sector = v);
        }

        [Mandatory]
        public string Region
        {
            get => Lead.Region;
            set => this.SetValueIfChanged(Lead.Region, value, v => Lead.Region = v);
        }

        [Mandatory]
        public string Area
        {
            get => Lead.Area;
            set => this.SetValueIfChanged(Lead.Area, value, v => Lead.Area = v);
        }

        [Mandatory]
        public string DecisionMakerName
        {
            get => Lead.DecisionMakerName;
            set => this.SetValueIfChanged(Lead.DecisionMakerName, value, v => Lead.DecisionMakerName = v);
        }

        [Mandatory]
        public string DecisionMakerPhone
        {
            get => Lead.DecisionMakerPhone;
            set => this.SetValueIfChanged(Lead.DecisionMakerPhone, value, v => Lead.DecisionMakerPhone = v);
        }

        [Mandatory]
        public string DecisionMakerEmail
        {
            get => Lead.DecisionMakerEmail;
            set => this.SetValueIfChanged(Lead.DecisionMakerEmail, value, v => Lead.DecisionMakerEmail = v);
        }

        [Mandatory]
        public string CurrentSupplier
        {
            get => Lead.CurrentSupplier;
            set => this.SetValueIfChanged(Lead.CurrentSupplier, value, v => Lead.CurrentSupplier = v);
        }

        [Mandatory]
        public string CurrentEquipment
        {
            get => Lead.CurrentEquipment;
            set => this.SetValueIfChanged(Lead.CurrentEquipment, value, v => Lead.CurrentEquipment = v);
        }

        [Mandatory]
        public decimal? CurrentSpend
        {
            get => Lead.CurrentSpend;
            set => this.SetValueIfChanged(Lead.CurrentSpend, value, v => Lead.CurrentSpend = v);
        }

        /// <summary>
        /// Read-only: it has no setter and so cannot be edited through this view model.
        /// </summary>
        public UserBasic CreatedByUser => Lead.CreatedByUser;

        private ObservableCollection<MemoViewModel> _Memos;

        public ObservableCollection<MemoViewModel> Memos
        {
            get => _Memos;
            // Uses SetValue rather than a plain assignment so that replacing the whole collection,
            // as LoadMemos and ApplyEditorResult do, updates bindings to Memos.
            set => this.SetValue(ref _Memos, value);
        }

        /// <summary>
        /// Reloads the memo list from the server before appending the new memo, because LoadMemos
        /// replaces the collection and would otherwise drop a memo added earlier. The memo is saved
        /// right away only when the lead already has a server id; for a lead with id 0 it stays in
        /// memory until SaveAsync creates the lead. Failures are logged and never shown to the
        /// user.
        /// </summary>
        private async Task NewMemoAdded(MemoViewModel m)
        {
            try
            {
                await LoadMemos();

                // Marshalled to the dispatcher because this handler runs on a background thread
                // while Memos is bound to the UI.
                await Application.Current.Dispatcher.BeginInvoke(() => { Memos.Add(m); });

                if (Lead.idLead != 0)
                {
                    await m.Save();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        #region Calculated Members

        /// <summary>
        /// Counts whole days between the assignment time and local DateTime.Now, with the partial
        /// day truncated by TimeSpan.Days; for example, an assignment 2 days and 23 hours ago gives
        /// 2. Returns null when the lead has no assignment time.
        /// </summary>
        public int? DaysSinceAssignment
        {
            get
            {
                if (Lead.Assigned.HasValue)
                {
                    // Find the difference between two date.
                    var currentDay = DateTime.Now;
                    return currentDay.Subtract(Lead.Assigned.Value).Days;
                }

                return null;
            }
        }

        public string FuzzyTimeSinceAssignment
        {
            // Shows "not yet" when there is no assignment time, otherwise the relative-time text
            // for the assignment.
            get => !Lead.Assigned.HasValue ? "not yet" : Lead.Assigned.Value.FuzzyRelativeTime();
        }

        public string AssignedToDisplay
        {
            get => Lead.AssignedToUser != null ? Lead.AssignedToUser.ToString() : "Unassigned";
        }

        /// <summary>
        /// Also locked when the lead is deleted, or when the current user lacks ManageLeads and the
        /// lead is assigned to a different user. An unassigned lead stays editable for everyone.
        /// </summary>
        public bool EditLocked
        {
            get
            {
                // Locked when:
                // Lead is converted to a quote
                return Lead.Converted || Lead.Deleted.HasValue ||
                       (!Global.CurrentSecurity.ManageLeads && Lead.AssignedToUser != null &&
                        Lead.AssignedToUser.UserID != Global.Session.UserID);
            }
        }

        #endregion

        /// <summary>
        /// The commands are created lazily on first read and the same instance is returned
        /// afterwards.
        /// </summary>
        private DelegateCommand m_AssignToUserCommand = null;

        public DelegateCommand AssignToUserCommand
        {
            get
            {
                if (m_AssignToUserCommand == null)
                    m_AssignToUserCommand = new DelegateCommand(
                        new Action<object>(AssignToUserCommand_Execute)
                    );
                return m_AssignToUserCommand;
            }
        }

        /// <summary>
        /// Anything other than a LeadsAssignToUserModel parameter is ignored. A UserID of 0 becomes
        /// null, so choosing an entry with id 0 sends an unassignment instead of a user id. The id
        /// and name are copied to locals before the work moves to the thread pool.
        /// </summary>
        private void AssignToUserCommand_Execute(object commandParameter)
        {
            var p = commandParameter as LeadsAssignToUserModel;
            if (p != null)
            {
                int? assignTo = p.UserID != 0 ? p.UserID : (int?) null;
                var userName = p.Name;

                _ = Task.Run(async () =>
                {
                    // call api - done this way because we are spinning off a thread now, and calling
                    // from the thread

                    await AssignToUserAsync(Lead.idLead, assignTo, userName);

                    // Published once AssignToUserAsync returns, whether the assignment succeeded
                    // or its error was shown, because that method catches every exception.
                    Global.EventAggregator.GetEvent<Events.LeadAssigned>().Publish(this);
                });
            }
        }

        /// <summary>
        /// Replaces Lead with the copy the server returns, then refreshes the bindings on the UI
        /// thread. Any failure becomes a warning box naming the target user, shown through
        /// Dispatcher.Invoke because this is called from a thread-pool task.
        /// </summary>
        public async Task AssignToUserAsync(int leadId, int? assignTo, string userName)
        {
            try
            {
                Lead = await Global.APIClient.Leads.AssignTo(leadId, assignTo);

                // A null property name refreshes every binding that reads through the replaced Lead.
                Application.Current.Dispatcher.Invoke(() => RaisePropertyChanged(null));
            }
            catch (APICommunicationException ex)
            {
                // For API errors the server's own message is read from the response and shown
                // instead of the exception text.
                var msg = await ex.GetResponseErrorMessageAsync();
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show(
                    "An error occurred assigning this lead to " + userName + "\r\n" + msg, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning));
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show(
                    "An error occurred assigning this lead to " + userName + "\r\n" + msg, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning));
            }
        }

        private DelegateCommand m_EditCommand = null;

        public DelegateCommand EditCommand
        {
            get
            {
                if (m_EditCommand == null)
                    m_EditCommand = new DelegateCommand(
                        new Action<object>(EditCommand_Execute)
                    );
                return m_EditCommand;
            }
        }

        /// <summary>
        /// Allows at most one editor window per lead id: if one is already open it is brought
        /// forward and no second copy is made.
        /// </summary>
        private void EditCommand_Execute(object commandParameter)
        {
            // Check if edit window is already opened for this lead
            var existingWindow = LeadCreationWindow.InstanceForLead(Lead.idLead);
            if (existingWindow != null)
            {
                // Activate the existing window instead of opening a new one
                existingWindow.Activate();
                return;
            }
            
            // Edits go to a deep copy, so cancelling the dialog leaves this instance's Lead
            // untouched.
            var editableLead = CreateEditableLead(Lead);
            // The separate view model makes its own event subscriptions, so it is disposed in the
            // finally block whether the dialog is accepted, cancelled or throws.
            var editViewModel = new LeadItemViewModel(editableLead);
            var editorWindow = new LeadCreationWindow
            {
                Owner = Global.TheMainWindow.ParentOfType<Window>()
            };
            editorWindow.WindowMode = LeadCreationWindow.LeadWindowMode.Edit;
            // Users with ManageLeads may assign the lead to anyone; other users get the ForSelf
            // mode.
            if (Global.CurrentSecurity.ManageLeads)
            {
                editorWindow.Assignment = LeadCreationWindow.LeadWindowAssignment.CanAssign;
            }
            else
            {
                editorWindow.Assignment = LeadCreationWindow.LeadWindowAssignment.ForSelf;
            }

            try
            {
                editorWindow.ViewModel = editViewModel;
                
                // Load memos in background immediately, don't wait for window to show
                _ = Task.Run(editViewModel.LoadMemos);

                // ShowDialog blocks until the window closes, and a null result counts as
                // cancelled.
                if (editorWindow.ShowDialog().GetValueOrDefault())
                {
                    ApplyEditorResult(editViewModel);
                }
            }
            finally
            {
                editViewModel.Dispose();
            }
        }

        /// <summary>
        /// Makes an independent copy by a JSON round trip, so nested objects in the copy are new
        /// instances as well. A null lead throws ArgumentNullException.
        /// </summary>
        internal static Lead CreateEditableLead(Lead lead)
        {
            if (lead == null) throw new ArgumentNullException(nameof(lead));
            // Use an interchange format to preserve enum types such as Disposition
            var json = JsonConvert.SerializeObject(lead);
            return JsonConvert.DeserializeObject<Lead>(json);
        }

        /// <summary>
        /// Adopts the edited Lead and memo list, and points each memo's LeadContext back at this
        /// instance so the memo event filters (LeadContext == this) match here and not on the
        /// disposed editor view model.
        /// </summary>
        private void ApplyEditorResult(LeadItemViewModel editorViewModel)
        {
            Lead = editorViewModel.Lead;

            foreach (var memo in editorViewModel.Memos)
            {
                memo.LeadContext = this;
            }

            Memos = editorViewModel.Memos;

            // A null property name refreshes every binding on this view model, including the
            // calculated members.
            RaisePropertyChanged(null);
        }

        #region IDisposable Support

        public void Dispose()
        {
            // Makes Dispose idempotent, so the aggregator is not asked to unsubscribe the same
            // tokens twice.
            if (_disposed) return;

            Global.EventAggregator.GetEvent<Events.NewMemoEvent>().Unsubscribe(_newMemoSubscriptionToken);
            Global.EventAggregator.GetEvent<Events.MemoDeleted>().Unsubscribe(_memoDeletedSubscriptionToken);

            _disposed = true;
        }

        #endregion

        private DelegateCommand m_DeleteCommand = null;

        public DelegateCommand DeleteCommand
        {
            get
            {
                if (m_DeleteCommand == null)
                    m_DeleteCommand = new DelegateCommand(
                        new Action<object>(DeleteCommand_Execute)
                    );
                return m_DeleteCommand;
            }
        }

        /// <summary>
        /// No object-level error is reported; validation is done only per property through the
        /// indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Returns whatever message PerformValidation produces for the requested property name,
        /// which WPF binding validation then shows against that field.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string message;
                MandatoryAttribute.PerformValidation(typeof(LeadItemViewModel), this, out message, columnName);
                return message;
            }
        }

        /// <summary>
        /// Asks for a rejection reason on the UI thread, and nothing happens if the dialog is
        /// cancelled. The delete itself runs on a thread-pool task, so this catch covers only the
        /// dialog and setup; DeleteLeadAsync handles its own failures.
        /// </summary>
        private void DeleteCommand_Execute(object commandParameter)
        {
            try
            {
                if (RequestRejectionReason(out var reason, out var description))
                {
                    var leadRejection = new LeadRejection
                    {
                        RejectionReason = reason,
                        RejectionComments = description
                    };

                    _ = Task.Run(async () =>
                    {
                        await DeleteLeadAsync(leadRejection);
                    });
                }

            }

            catch (Exception e)
            {
                MessageBox.Show(string.Format("An error occurred deleting this lead \r\n{0}", e.Message), "Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// LeadDeleted is published only after the API call succeeds. Access-denied and not-found
        /// errors show the server's message, any other error shows its exception message, and every
        /// box is raised through the dispatcher.
        /// </summary>
        private async Task DeleteLeadAsync(LeadRejection rejectionReaon)
        {
            try
            {
                await Global.APIClient.Leads.Delete(Lead.idLead, rejectionReaon);
                
                // publish the lead deleted event to refresh relevant users screens
                Global.EventAggregator.GetEvent<Events.LeadDeleted>().Publish(this);

            }
            catch (NoAccessException ex)
            {
                var msg = await ex.GetResponseErrorMessageAsync();
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show(msg));
            }
            catch (NotFoundException ex)
            {
                var msg = await ex.GetResponseErrorMessageAsync();
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show(msg));
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show(msg));
            }
        }

        /// <summary>
        /// Both outputs start as empty strings and stay empty when the dialog is cancelled. The
        /// method returns true only when DialogResult is true, and only then copies Reason and
        /// Description out.
        /// </summary>
        public static bool RequestRejectionReason(out string statusMessage, out string rejectionDescription)
        {
            statusMessage = string.Empty;
            rejectionDescription = string.Empty;

            var win = new RejectionReason(Quoter.RejectionReason.RejectionType.Lead)
            {
                Owner = Global.TheMainWindow.ParentOfType<Window>()
            };
            win.ShowDialog();

            if (!win.DialogResult.GetValueOrDefault())
            {
                return false;
            }
            else
            {
                statusMessage = win.Reason;
                rejectionDescription = win.Description;
            }

            return true;
        }

        /// <summary>
        /// Writes the chosen reason and comments straight onto the Lead, bypassing the
        /// RejectionReason and RejectionComments property setters of this view model.
        /// </summary>
        internal bool RequestRejectionReason()
        {
            if (RequestRejectionReason(out var reason, out var description))
            {
                Lead.RejectionReason = reason;
                Lead.RejectionComments = description;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The id is read before Lead is replaced, because after a create the returned lead carries
        /// its new id and the "was new" test would be lost. In both branches only memos reporting
        /// IsChanged are saved; the outer test just skips the loop when there are none, for example
        /// when there are zero memos. A memo save failure shows a warning but still returns true,
        /// while a failure saving the lead returns false.
        /// </summary>
        internal async Task<bool> SaveAsync()
        {
            try
            {
                var leadId = Lead.idLead;
                var savedLead = leadId == 0
                    ? await Global.APIClient.Leads.Create(Lead)
                    : await Global.APIClient.Leads.Update(Lead);

                Lead = savedLead;

                // Don't update in-memory saved memos
                if (Memos.Count > 0 && (leadId == 0 || Memos.Any(m => m.IsChanged())))
                {
                    foreach (var memo in Memos.Where(m => m.IsChanged()))
                    {
                        try
                        {
                            await memo.Save();
                        }
                        catch (APICommunicationException communicationProblem)
                        {
                            var msg = await communicationProblem.GetResponseErrorMessageAsync();
                            Application.Current.Dispatcher.Invoke(() => MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Warning));
                        }
                    }
                }

                return true;
            }
            catch (APICommunicationException communicationProblem)
            {
                var msg = await communicationProblem.GetResponseErrorMessageAsync();
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Warning));
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                Application.Current.Dispatcher.Invoke(() => MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Warning));
            }
            return false;
        }

        /// <summary>
        /// Does nothing for a lead that has no server id yet (id 0). Otherwise it builds a new
        /// collection, newest memo first by Created, with every memo's LeadContext set to this, and
        /// swaps it in as a whole. A null result or any exception leaves the existing Memos in
        /// place, and errors are dropped without logging.
        /// </summary>
        internal async Task LoadMemos()
        {
            try
            {
                if (Lead.idLead != 0)
                {
                    var memos = await Global.APIClient.Memos.GetMemosForLead(Lead.idLead);

                    if (memos != null)
                    {
                        var newCollection = new ObservableCollection<MemoViewModel>();

                        foreach (var item in memos.OrderByDescending(e => e.Created))
                        {
                            var mvm = new MemoViewModel(item) { LeadContext = this };
                            newCollection.Add(mvm);
                        }

                        Memos = newCollection;
                    }
                }
            }
            catch (APICommunicationException) { }
            catch (Exception) { }
        }
    }
}
