/*
 * Backs a dashboard pipeline widget: it loads the user's recent quotes from the API, sums their
 * displayed values into Draft and Active chart totals, and keeps lists of leads and quotes
 * awaiting approval, plus a combined notification badge count, up to date. Data arrives on pool
 * threads from timers, session events and Prism event-aggregator messages, and changes to the
 * bound collections are marshalled to the dispatcher captured in the constructor. ViewMode picks
 * the visible panel, while QuoteViewMode remembers which quote value (sales, GP or monthly) is
 * shown. CalculateGraphValues must run after DisplayValue changes for the totals to follow. A
 * single Dispose, also triggered by logout, stops the timers and drops the subscriptions, and the
 * background entry points check IsDisposed before doing work.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

using System.Windows.Threading;
using Prism.Events;
using Quoter.Events;
using System.Windows;
using Quoter.Leads;
using SytaBex.Models;
using Quoter.Extensions;
using SytaBex.ClientAPI;
using System.Threading;

namespace Quoter.DashBoard.Widgets
{
    public class PipelineViewModel : ViewModel, Quoter.UtilityClasses.INotificationBadgeSource, IDisposable
    {
        /// <summary>
        /// Lead polling period in milliseconds for the System.Threading timer: 300000 ms is five
        /// minutes, used both as the first delay and as the repeat period.
        /// </summary>
        private const int LeadUpdateInterval = 300000;
        /// <summary>
        /// Approval polling period in milliseconds, 120000 ms or two minutes; the approval timer's
        /// first tick comes after only 5000 ms.
        /// </summary>
        private const int ApprovalUpdateInterval = 120000;
        

        #region Viewmodels
        /// <summary>
        /// Quote rows shown in the pipeline list; rebuilt wholesale by RefreshQuotesTask and
        /// removed one at a time by OnQuoteStatusChanged.
        /// </summary>
        ObservableCollection<PipelineQuoteViewModel> m_Quotes;
        public ObservableCollection<PipelineQuoteViewModel> Quotes
        {
            get => m_Quotes;
            set => SetValueIfChanged(ref m_Quotes, value);
        }

        /// <summary>
        /// Chart series filled in the constructor with m_dpActive and m_dpDraft, whose Value the
        /// total setters update in place.
        /// </summary>
        ObservableCollection<PipelineGraphItem> m_DataPoints;
        public ObservableCollection<PipelineGraphItem> DataPoints
        {
            get => m_DataPoints;
            set => SetValueIfChanged(ref m_DataPoints, value);
        }

        /// <summary>
        /// Filled with full lead rows only while ViewMode is Leads; in other modes only LeadCount
        /// is refreshed, so this list may be stale or empty.
        /// </summary>
        ObservableCollection<PipelineLeadViewModel> m_Leads;
        public ObservableCollection<PipelineLeadViewModel> Leads
        {
            get => m_Leads;
            set => SetValueIfChanged(ref m_Leads, value);
        }

        /// <summary>
        /// Quotes waiting for approval; reconciled by QuoteID against the server list rather than
        /// cleared, and pruned by QuoteApprovedOrRejected messages.
        /// </summary>
        ObservableCollection<PipelineQuoteViewModel> m_ApprovalQuotes;
        public ObservableCollection<PipelineQuoteViewModel> ApprovalQuotes
        {
            get => m_ApprovalQuotes;
            set => SetValueIfChanged(ref m_ApprovalQuotes, value);
        }

        #endregion

        #region Graph Values

        double m_TotalDraft;
        public double TotalDraft
        {
            get => m_TotalDraft;
            // The chart item is written synchronously through the dispatcher before the change
            // notification, so the bar and the bound total move together; an unchanged value skips
            // both.
            set
            {
                if (m_TotalDraft != value)
                {
                    m_TotalDraft = value;
                    m_dispatcher.Invoke(() => m_dpDraft.Value = value);
                    RaisePropertyChanged(nameof(TotalDraft));
                }

            }
        }

        double m_TotalActive;
        public double TotalActive
        {
            get => m_TotalActive;
            // Same pattern as TotalDraft, for the Active chart item.
            set
            {
                if (m_TotalActive != value)
                {
                    m_TotalActive = value;
                    m_dispatcher.Invoke(() => m_dpActive.Value = value);
                    RaisePropertyChanged(nameof(TotalActive));
                }

            }
        }

        #endregion

        #region UpdatingLeads Property

        private bool _UpdatingLeads;
        public bool UpdatingLeads
        {
            get => _UpdatingLeads;
            set => SetValue(ref _UpdatingLeads, value);
        }

        #endregion

        #region QuoteViewMode Property

        /// <summary>
        /// Remembers the last quote value mode (Turnover, GP or Monthly), so that returning from
        /// the Leads or Approvals panel restores it and quote rows keep its values.
        /// </summary>
        private PipelineViewMode _QuoteViewMode = PipelineViewMode.GP;
        public PipelineViewMode QuoteViewMode
        {
            get => _QuoteViewMode;
            set => SetValue(ref _QuoteViewMode, value);
        }

        #endregion

        #region ViewMode Property
        /// <summary>
        /// Selects the visible panel; only the three quote modes are saved to and restored from
        /// settings.
        /// </summary>
        private PipelineViewMode _ViewMode = PipelineViewMode.GP;
        public PipelineViewMode ViewMode
        {
            get => _ViewMode;
            set => SetValue(ref _ViewMode, value);
        }

        #endregion

        #region PipelineDays Property

        private int m_PipelineDays;
        public int PipelineDays
        {
            get => m_PipelineDays;
            // Settings are saved and a full refresh is started on every set, even when the value
            // is unchanged; RefreshQuotesTask reads m_PipelineDays for its date range, while
            // DateFrom and DateTo keep their constructor values.
            set
            {
                SetValueIfChanged(ref m_PipelineDays, value);
                Properties.QuoterSettings.Settings.PipelineDays = value;
                Task.Run(RefreshQuotes);
            }
        }

        #endregion

        #region LeadCount Property

        private int? m_LeadCount;
        public int? LeadCount
        {
            get => m_LeadCount;
            set => SetValueIfChanged(ref m_LeadCount, value);
        }

        #endregion

        #region ApprovalCount Property

        private int? m_ApprovalCount;
        public int? ApprovalCount
        {
            get => m_ApprovalCount;
            set => SetValueIfChanged(ref m_ApprovalCount, value);
        }

        #endregion

        #region Commands
        public DelegateCommand SwitchView_GP_Command { get; private set; }
        public DelegateCommand SwitchView_Sales_Command { get; private set; }
        public DelegateCommand SwitchView_Monthly_Command { get; private set; }
        public DelegateCommand SwitchView_Leads_Command { get; private set; }
        public DelegateCommand SwitchView_Approvals_Command { get; private set; }

        private DelegateCommand _ToggleViewModeCommand;

        /// <summary>
        /// Created on first read and cached, so every binding gets the same command instance.
        /// </summary>
        public DelegateCommand ToggleViewModeCommand => _ToggleViewModeCommand ?? (_ToggleViewModeCommand =
                                     new DelegateCommand(o => ToggleViewMode()));
        #endregion

        #region INotificationBadgeSource

        /// <summary>
        /// The getter treats a missing count as zero, e.g. LeadCount null and ApprovalCount 3 give
        /// 3; the setter stores nothing and only forwards the value to BadgeMonitor.
        /// </summary>
        public int NotificationBadgeCount
        {
            get
            {
                return (LeadCount ?? 0) + (ApprovalCount ?? 0);
            }

            set => Quoter.UtilityClasses.BadgeMonitor.RaiseNotificationBadgeEvent(value);
        }
        #endregion

        #region Ctor

        /// <summary>
        /// Set once in the constructor from the saved PipelineDays: with 30 days, DateFrom is the
        /// current time minus 30 days.
        /// </summary>
        internal DateTime DateFrom;
        internal DateTime DateTo;

        /// <summary>
        /// Dispatcher of the thread that constructed this instance; collection and chart updates
        /// from pool threads are posted here, so the view model needs to be created on the thread
        /// that owns its views.
        /// </summary>
        Dispatcher m_dispatcher;

        PipelineGraphItem m_dpDraft;
        PipelineGraphItem m_dpActive;

        public PipelineViewModel()
        {
            m_Quotes = new ObservableCollection<PipelineQuoteViewModel>();
            m_DataPoints = new ObservableCollection<PipelineGraphItem>();
            m_Leads = new ObservableCollection<PipelineLeadViewModel>();
            m_ApprovalQuotes = new ObservableCollection<PipelineQuoteViewModel>();

            m_dispatcher = Dispatcher.CurrentDispatcher;
            m_timer = null;
            m_approvaltimer = null;

            // Kept in a field so Dispose detaches from the same session instance the handlers were
            // added to.
            _subscribedSession = Global.Session;
            _eventAggregator = Global.EventAggregator;
            // Reads into the backing field directly, so the PipelineDays setter, which saves
            // settings and starts a refresh, does not run during construction.
            m_PipelineDays = Properties.QuoterSettings.Settings.PipelineDays;

            DateTo = DateTime.Now;
            DateFrom = DateTo.AddDays(m_PipelineDays * -1);

            // Active is added to DataPoints first, ahead of Draft.
            m_dpActive = new PipelineGraphItem { Category = "Active", Value = 0 };
            m_dpDraft = new PipelineGraphItem { Category = "Draft", Value = 0 };

            DataPoints.Add(m_dpActive);
            DataPoints.Add(m_dpDraft);

            /// Set Up Command
            SwitchView_GP_Command = new DelegateCommand(o => ChangeViewModeTo(PipelineViewMode.GP));
            SwitchView_Sales_Command = new DelegateCommand(o => ChangeViewModeTo(PipelineViewMode.Turnover));
            SwitchView_Monthly_Command = new DelegateCommand(o => ChangeViewModeTo(PipelineViewMode.Monthly));
            SwitchView_Leads_Command = new DelegateCommand(SwitchView_Leads_Execute);
            SwitchView_Approvals_Command = new DelegateCommand(SwitchView_Approvals_Execute);

            // Saving or deleting a quote in the session triggers a full reload of quotes, leads
            // and approvals; Dispose removes both handlers.
            _subscribedSession.SaveQuoteToServerSuccess += Session_PiplelineChanged;
            _subscribedSession.SetQuoteDeletionSuccess += Session_PiplelineChanged;

            // Only Turnover, GP and Monthly are restored; any other stored value, including the
            // Leads or Approvals mode, falls back to Turnover.
            switch (Properties.QuoterSettings.Settings.PipelineMode)
            {
                case (int)PipelineViewMode.Turnover:
                    ViewMode = PipelineViewMode.Turnover;
                    break;
                case (int)PipelineViewMode.GP:
                    ViewMode = PipelineViewMode.GP;
                    break;
                case (int)PipelineViewMode.Monthly:
                    ViewMode = PipelineViewMode.Monthly;
                    break;
                default:
                    ViewMode = PipelineViewMode.Turnover;
                    break;
            }

            // Both modes start equal, so a later toggle out of Leads or Approvals has a quote mode
            // to return to.
            QuoteViewMode = ViewMode;

            // The first lead poll runs after five minutes; SwitchView_Leads_Execute can bring it
            // forward by resetting the due time to zero.
            m_timer = new Timer(UpdateLeads, null, LeadUpdateInterval, LeadUpdateInterval);

            // Approval polling is set up only for users who need approval or may approve at team
            // or company level; others keep m_approvaltimer null, which Dispose allows for.
            bool usesApprovals = Global.CurrentSecurity?.TeamSecuritySettings?.RequiresApproval == true
                || Global.CurrentSecurity?.TeamSecuritySettings?.CanApprove == true || Global.CurrentSecurity?.TeamSecuritySettings?.CanApproveCompany == true;

            if (usesApprovals)
            {
                // The first approval check comes after five seconds, then every two minutes.
                m_approvaltimer = new Timer(UpdateApprovalQuotes, null, 5000, ApprovalUpdateInterval);
            }

            // Subscribe to refresh events
            _pipelineRefreshSubscriptionToken = _eventAggregator.GetEvent<Events.DashboardRefresh>()
                .Subscribe(r => Task.Run(RefreshQuotesTask),
                    ThreadOption.BackgroundThread, false,
                    type => type == DashboardRefresh.RefreshItem.All || type == DashboardRefresh.RefreshItem.Pipeline);

            // Each DashboardRefresh subscription filters on its own item, so an All refresh runs
            // the pipeline, lead and approval updates separately; the pipeline one calls
            // RefreshQuotesTask, which unlike RefreshQuotes does not also start lead and approval
            // updates.
            _leadRefreshSubscriptionToken = _eventAggregator.GetEvent<Events.DashboardRefresh>()
                .Subscribe(r => UpdateLeads(null),
                    ThreadOption.BackgroundThread, false,
                    type => type == DashboardRefresh.RefreshItem.All || type == DashboardRefresh.RefreshItem.Leads);

            _approvalRefreshSubscriptionToken = _eventAggregator.GetEvent<Events.DashboardRefresh>()
                .Subscribe(r => UpdateApprovalQuotes(null),
                    ThreadOption.BackgroundThread, false,
                    type => type == DashboardRefresh.RefreshItem.All || type == DashboardRefresh.RefreshItem.Approvals);

            // Subscribe to events
            // PipelineLeadRemoved is published from a pool thread, and Leads is bound.
            _pipelineLeadRemovedSubscriptionToken = _eventAggregator.GetEvent<PipelineLeadRemoved>()
                .Subscribe(l => RemoveLeadItem(l), ThreadOption.UIThread);

            // LeadDeleted carries an object, so only payloads that are lead view models of this
            // list are removed. It is published from a pool thread too.
            _leadDeletedSubscriptionToken = _eventAggregator.GetEvent<LeadDeleted>()
                .Subscribe(l => { if (l is PipelineLeadViewModel plv) RemoveLeadItem(plv); }, ThreadOption.UIThread);


            // The message carries the quote ID; the matching row is removed on the UI thread at
            // once instead of waiting for the next approval poll.
            _approvalRejectionSubscriptionToken = _eventAggregator.GetEvent<QuoteApprovedOrRejected>()
                .Subscribe(RemoveApprovalItemFromApprovalEvent, ThreadOption.UIThread);

            // The filter admits only Lead actions; ProcessCustomAction checks the type again
            // before storing it.
            _customUrlSubscriptionToken = _eventAggregator.GetEvent<CustomUrlMessageReceivedEvent>()
                .Subscribe(ProcessCustomAction, ThreadOption.UIThread,
                    false, action => action.Action == Quoter.UtilityClasses.CustomURLProtocol.CustomProtocolAction.ActionType.Lead);

            // Logging out disposes this instance, so its timers and subscriptions end with the
            // session.
            _logoutSubscriptionToken = _eventAggregator.GetEvent<UserLogoutEvent>()
                .Subscribe(OnLogout, ThreadOption.UIThread);
        }

        /// <summary>
        /// Missing security counts as no permission; lead polling is skipped for users who cannot
        /// create quotes.
        /// </summary>
        private bool CanCreateQuotes()
        {
            return Global.CurrentSecurity?.CreateQuotes ?? false;
        }

        private void OnLogout()
        {
            Dispose();
        }

        #endregion

        #region IDisposable Support
        /// <summary>
        /// Set once, from 0 to 1, by Dispose; read with Volatile so pool-thread timer callbacks see
        /// the flag promptly.
        /// </summary>
        private bool IsDisposed => Volatile.Read(ref _disposeSignaled) != 0;
        private int _disposeSignaled = 0;

        public void Dispose()
        {
            // Interlocked.Exchange lets only the first caller proceed, so a logout plus an
            // explicit Dispose, or concurrent calls, tear down once.
            if (Interlocked.Exchange(ref _disposeSignaled, 1) != 0) return;

            // Disposing the timers stops future ticks, but a callback already running can still
            // finish; the callbacks check IsDisposed on entry.
            m_timer?.Dispose();
            m_approvaltimer?.Dispose();

            _subscribedSession.SaveQuoteToServerSuccess -= Session_PiplelineChanged;
            _subscribedSession.SetQuoteDeletionSuccess -= Session_PiplelineChanged;

            if (_approvalRejectionSubscriptionToken != null) _eventAggregator.GetEvent<QuoteApprovedOrRejected>().Unsubscribe(_approvalRejectionSubscriptionToken);
            if (_pipelineRefreshSubscriptionToken != null) _eventAggregator.GetEvent<DashboardRefresh>().Unsubscribe(_pipelineRefreshSubscriptionToken);
            if (_leadRefreshSubscriptionToken != null) _eventAggregator.GetEvent<DashboardRefresh>().Unsubscribe(_leadRefreshSubscriptionToken);
            if (_approvalRefreshSubscriptionToken != null) _eventAggregator.GetEvent<DashboardRefresh>().Unsubscribe(_approvalRefreshSubscriptionToken);
            if (_pipelineLeadRemovedSubscriptionToken != null) _eventAggregator.GetEvent<PipelineLeadRemoved>().Unsubscribe(_pipelineLeadRemovedSubscriptionToken);
            if (_leadDeletedSubscriptionToken != null) _eventAggregator.GetEvent<LeadDeleted>().Unsubscribe(_leadDeletedSubscriptionToken);
            if (_customUrlSubscriptionToken != null) _eventAggregator.GetEvent<CustomUrlMessageReceivedEvent>().Unsubscribe(_customUrlSubscriptionToken);
            if (_logoutSubscriptionToken != null) _eventAggregator.GetEvent<UserLogoutEvent>().Unsubscribe(_logoutSubscriptionToken);
            // The auto-open token is set only while a lead open waits for the package load; it is
            // nulled after unsubscribing, as in AttemptAutoOpenOfLead.
            if (_autoOpenSubscriptionToken != null)
            {
                _eventAggregator.GetEvent<PackageLoadEvent>()
                    .Unsubscribe(_autoOpenSubscriptionToken);
                _autoOpenSubscriptionToken = null;
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Held while opening a lead is deferred until the package finishes loading.
        /// </summary>
        SubscriptionToken _autoOpenSubscriptionToken;

        SubscriptionToken _pipelineRefreshSubscriptionToken,
                          _leadRefreshSubscriptionToken,
                          _approvalRefreshSubscriptionToken,
                          _pipelineLeadRemovedSubscriptionToken,
                          _leadDeletedSubscriptionToken,
                          _customUrlSubscriptionToken,
                          _logoutSubscriptionToken,
                          _approvalRejectionSubscriptionToken;

        readonly QuoteSession _subscribedSession;

        readonly Prism.Events.EventAggregator _eventAggregator;

        /// <summary>
        /// The action is stored globally before the attempt, so if the package or lead list is not
        /// ready, a later call from UpdateLeadsTask or the package-load handler can still open it.
        /// </summary>
        void ProcessCustomAction(Quoter.UtilityClasses.CustomURLProtocol.CustomProtocolAction action)
        {
            if (action.Action == Quoter.UtilityClasses.CustomURLProtocol.CustomProtocolAction.ActionType.Lead)
            {
                Global.CustomProtocolAction = action;
                AttemptAutoOpenOfLead();
            }
        }

        /// <summary>
        /// Runs the reload on the pool, so the thread raising the session event is not held up;
        /// ignored after disposal.
        /// </summary>
        void Session_PiplelineChanged(object sender, QuoteSession.SessionEventArgs e)
        {
            if (IsDisposed) return;
            Task.Run(RefreshQuotes);
        }

        /// <summary>
        /// Quote modes cycle from Turnover to GP to Monthly and back to Turnover; from Leads or
        /// Approvals the toggle returns to the remembered QuoteViewMode.
        /// </summary>
        private void ToggleViewMode()
        {
            PipelineViewMode? newmode = null;
            switch (ViewMode)
            {
                case PipelineViewMode.Turnover:
                    newmode = PipelineViewMode.GP;
                    break;

                case PipelineViewMode.GP:
                    newmode = PipelineViewMode.Monthly;
                    break;

                case PipelineViewMode.Leads:
                    newmode = QuoteViewMode;
                    break;

                case PipelineViewMode.Approvals:
                    newmode = QuoteViewMode;
                    break;

                case PipelineViewMode.Monthly:
                    newmode = PipelineViewMode.Turnover;
                    break;

                default:
                    newmode = PipelineViewMode.Turnover;
                    break;
            }

            // newmode is assigned in every branch, so this check always passes.
            if (newmode.HasValue)
                ChangeViewModeTo(newmode.Value);
        }

        /// <summary>
        /// Callers pass only quote modes here, so QuoteViewMode follows ViewMode; the display
        /// values, totals and saved setting are then brought in line.
        /// </summary>
        private void ChangeViewModeTo(PipelineViewMode mode)
        {
            ViewMode = mode;
            QuoteViewMode = ViewMode;

            UpdateDisplayAfterSwitch();
        }

        private void UpdateDisplayAfterSwitch()
        {
            // DisplayValue is the single figure the totals sum, so it is rewritten from
            // SalesValue, GPValue or Monthly before CalculateGraphValues runs; Leads and Approvals
            // leave rows as they are.
            foreach (PipelineQuoteViewModel vm in Quotes)
            {
                switch (QuoteViewMode)
                {
                    case PipelineViewMode.Turnover:
                        vm.DisplayValue = vm.SalesValue;
                        break;
                    case PipelineViewMode.GP:
                        vm.DisplayValue = vm.GPValue;
                        break;
                    case PipelineViewMode.Leads:
                        break;
                    case PipelineViewMode.Approvals:
                        break;
                    case PipelineViewMode.Monthly:
                        vm.DisplayValue = vm.Monthly;
                        break;
                    default:
                        break;
                }
            }

            CalculateGraphValues();
            // The visible mode is saved so the constructor can restore it next time.
            Properties.QuoterSettings.Settings.PipelineMode = (int)ViewMode;
        }

        /// <summary>
        /// Leads and Approvals bypass ChangeViewModeTo, so QuoteViewMode, the quote values and the
        /// saved mode stay unchanged.
        /// </summary>
        private void SwitchView_Leads_Execute(object o)
        {
            ViewMode = PipelineViewMode.Leads;
            // A due time of zero fires UpdateLeads at once; since ViewMode is now Leads, that tick
            // loads the full list instead of just the count, and the five-minute period restarts.
            m_timer?.Change(0, LeadUpdateInterval);
        }

        private void SwitchView_Approvals_Execute(object o)
        {
            // No refresh happens here; the panel shows what the last approval poll loaded.
            ViewMode = PipelineViewMode.Approvals;
        }

        /// <summary>
        /// Removes the row if present, then recomputes the count from the list and republishes the
        /// badge, even when nothing was removed.
        /// </summary>
        private void RemoveLeadItem(PipelineLeadViewModel leadVm)
        {
            Leads.Remove(leadVm);

            LeadCount = Leads.Count;
            Quoter.UtilityClasses.BadgeMonitor.RaiseNotificationBadgeEvent(NotificationBadgeCount);
        }

        private void RemoveApprovalItemFromApprovalEvent(QuoteApprovedOrRejected e)
        {
            // Matches by QuoteID; a quote not in the list changes nothing and raises no badge
            // event.
            var appQt = ApprovalQuotes.FirstOrDefault(aq => aq.QuoteID == e.QuoteId);
            if (appQt != null)
            {
                ApprovalQuotes.Remove(appQt);
                ApprovalCount = ApprovalQuotes.Count;
                Quoter.UtilityClasses.BadgeMonitor.RaiseNotificationBadgeEvent(NotificationBadgeCount);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Yield returns control to the caller before any work runs; the quote reload is awaited
        /// first, then lead and approval updates are started without being awaited.
        /// </summary>
        internal async Task RefreshQuotes()
        {
            await Task.Yield();

            if (IsDisposed) return;

            await RefreshQuotesTask();
            UpdateLeads(null);
            UpdateApprovalQuotes(null);
        }

        private async Task RefreshQuotesTask()
        {
            if (IsDisposed) return;

            try
            {
                // Bounded by BeginningOfDay of the day m_PipelineDays back and EndOfDay of today,
                // computed afresh on each call.
                DateTime dtFrom = DateTime.Now.AddDays(m_PipelineDays * -1).BeginningOfDay();
                DateTime dtTo = DateTime.Now.EndOfDay();

                var quotes = await Global.APIClient.Quotes.Pipeline(dtFrom, dtTo);

                // A null result leaves the current rows and totals untouched.
                if (quotes != null)
                {
                    // Clearing, refilling and recalculating are three awaited dispatcher posts in
                    // order, so totals are computed only after the new rows are in place.
                    await m_dispatcher.BeginInvoke(() => Quotes.Clear());

                    await m_dispatcher.BeginInvoke(() =>
                    {
                        foreach (var q in quotes)
                        {
                            PipelineQuoteViewModel vm = new PipelineQuoteViewModel(q);
                            // Each new row reports its own status change, which removes it and
                            // adjusts the totals.
                            vm.StatusChanged += OnQuoteStatusChanged;
                            // The remembered quote mode picks the value, as in UpdateDisplayAfterSwitch,
                            // so Leads and Approvals keep the values of the mode they were entered from.
                            vm.DisplayValue = QuoteViewMode == PipelineViewMode.GP ? vm.GPValue : QuoteViewMode == PipelineViewMode.Monthly ? vm.Monthly : vm.SalesValue;

                            Quotes.Add(vm);
                        }
                    });

                    // Recalculated on the dispatcher thread because TotalDraft and TotalActive
                    // write to the chart items.
                    await m_dispatcher.BeginInvoke(() => CalculateGraphValues());
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and shown in the exception viewer; the list keeps whatever
                // state it had reached.
                App.EmergencyWriteLog(ex);
                ExceptionViewer.ExceptionViewManager.AddException(ex);
            }
        }

        /// <summary>
        /// Syncs ApprovalQuotes with the server list by QuoteID: with local quotes 1 and 2 and
        /// server quotes 2 and 3, quote 3 is added, quote 1 removed and quote 2 kept as its
        /// existing row.
        /// </summary>
        async private Task RefreshApprovalQuotes()
        {
            try
            {
                if (IsDisposed) return;

                // Without security details nothing is fetched and the counts stay as they are.
                if (Global.CurrentSecurity == null) return;

                bool isCompanyApprover = Global.CurrentSecurity.TeamSecuritySettings?.CanApproveCompany == true;
                // The two flags are exclusive: isTeamApprover is true only when
                // CanApproveCompany is not set.
                bool isTeamApprover = !isCompanyApprover && Global.CurrentSecurity.TeamSecuritySettings?.CanApprove == true;

                // Flag pairs sent are true,false for a company approver, false,true for a team
                // approver and false,false otherwise; the result is materialized once for both
                // comparisons below.
                var quotes = (await Global.Session.ListQuotesForApproval(isCompanyApprover, isTeamApprover)).ToList();

                var quotesToAdd = quotes.Where(q => !ApprovalQuotes.Any(aq => aq.QuoteID == q.QuoteID)).ToList();

                if (quotesToAdd.Any())
                {
                    await m_dispatcher.BeginInvoke(() =>
                    {
                        foreach (var newQuote in quotesToAdd)
                        {
                            ApprovalQuotes.Add(new PipelineQuoteViewModel(newQuote));
                        }
                    });
                }

                // Removal candidates are found after the additions are posted; the added rows are
                // in the server list, so they are not removed.
                var quotesToRemove = ApprovalQuotes.Where(q => !quotes.Any(qt => qt.QuoteID == q.QuoteID)).ToList();

                if (quotesToRemove.Any())
                {
                    await m_dispatcher.BeginInvoke(() =>
                    {
                        foreach (var newQuote in quotesToRemove)
                        {
                            ApprovalQuotes.Remove(newQuote);
                        }
                    });
                }

                // Count and badge are refreshed on every successful poll, even with no change; any
                // exception skips them silently.
                ApprovalCount = ApprovalQuotes.Count;
                Quoter.UtilityClasses.BadgeMonitor.RaiseNotificationBadgeEvent(NotificationBadgeCount);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any status other than Draft counts as active, and a null DisplayValue adds 0: Draft 100,
        /// Active 250 and Sent 50 give TotalDraft 100 and TotalActive 300.
        /// </summary>
        private void CalculateGraphValues()
        {
            double draft = 0;
            double active = 0;

            foreach (PipelineQuoteViewModel vm in Quotes)
            {
                switch (vm.Status)
                {
                    case "Draft":
                        draft += vm.DisplayValue ?? 0;
                        break;
                    default:
                        active += vm.DisplayValue ?? 0;
                        break;
                }
            }

            // Assigned through the setters, which skip unchanged values and push new ones to the
            // chart items.
            TotalDraft = draft;
            TotalActive = active;
        }

        /// <summary>
        /// A quote whose status changes leaves the pipeline list, and its value is taken off the
        /// matching total. The event is raised on the pool thread of the status move, and Quotes
        /// is bound, so the work runs on the dispatcher thread.
        /// </summary>
        void OnQuoteStatusChanged(object sender, EventArgs e)
        {
            if (sender is PipelineQuoteViewModel)
            {
                PipelineQuoteViewModel qvm = sender as PipelineQuoteViewModel;

                // Invoke is synchronous, so the thread raising StatusChanged waits until the row
                // is gone.
                m_dispatcher.Invoke(() =>
                {
                    // Only Active and Draft adjust a total; any other status removes the row
                    // without changing either total.
                    if (qvm.Status == "Active") TotalActive -= qvm.DisplayValue ?? 0;
                    else if (qvm.Status == "Draft") TotalDraft -= qvm.DisplayValue ?? 0;

                    Quotes.Remove(qvm);
                });
            }
        }

        #endregion

        #region Leads Update Timer

        /// <summary>
        /// Both timers are created in the constructor, the approval one only for approval users,
        /// and disposed in Dispose.
        /// </summary>
        private readonly Timer m_timer;
        private readonly Timer m_approvaltimer;

        /// <summary>
        /// Entry point for the lead timer, the Leads refresh message and RefreshQuotes; it starts
        /// UpdateLeadsTask without waiting, so the calling thread is freed at once.
        /// </summary>
        void UpdateLeads(object state)
        {
            if (IsDisposed || !CanCreateQuotes()) return;
            Task.Factory.StartNew(UpdateLeadsTask);
        }

        /// <summary>
        /// Entry point for the approval timer, the Approvals refresh message and RefreshQuotes;
        /// RefreshApprovalQuotes runs without being awaited.
        /// </summary>
        void UpdateApprovalQuotes(object state)
        {
            if (IsDisposed) return;

            Task.Factory.StartNew(RefreshApprovalQuotes);
        }

        async Task UpdateLeadsTask()
        {
            // Checked again because the task may start after disposal or after permissions change.
            if (IsDisposed || !CanCreateQuotes()) return;

            try
            {
                // The full list is fetched only while the Leads panel is visible; other modes ask
                // the server for the count alone.
                if (ViewMode == PipelineViewMode.Leads)
                {
                    // The busy flag is raised only for the full load; the finally block clears it
                    // for both branches and on failure.
                    UpdatingLeads = true;

                    var leads = await Global.APIClient.Leads.Get();

                    var list = leads.ToList();

                    await m_dispatcher.BeginInvoke(() =>
                    {
                        Leads.Clear();
                        foreach (Lead lead in list)
                        {
                            PipelineLeadViewModel vm = new PipelineLeadViewModel(lead);
                            Leads.Add(vm);
                        }
                    });

                    // Read after the awaited dispatcher post, so it counts the rebuilt list.
                    LeadCount = Leads.Count;
                }
                else
                {
                    int count = await Global.APIClient.Leads.GetCount();
                    LeadCount = count;
                }

                Quoter.UtilityClasses.BadgeMonitor.RaiseNotificationBadgeEvent(NotificationBadgeCount);

                // Check if we need to auto-open the lead
                AttemptAutoOpenOfLead();
            }
            catch (Exception)
            {
            }
            finally
            {
                UpdatingLeads = false;
            }
        }

        void OnLeadDeleted(object sender, EventArgs e)
        {
            var vm = sender as PipelineLeadViewModel;
            if (vm != null)
            {
                Leads.Remove(vm);
                LeadCount = Leads.Count;
            }
        }

        private void AttemptAutoOpenOfLead()
        {
            if (IsDisposed) return;

            try
            {
                if (Global.CustomProtocolAction != null && Global.CustomProtocolAction.Action == Quoter.UtilityClasses.CustomURLProtocol.CustomProtocolAction.ActionType.Lead)
                {
                    // Until the package is loaded the lead cannot be opened, so a notification is
                    // shown and the attempt is repeated when a PackageLoadEvent reports Completed.
                    if (!Global.Package.IsLoaded)
                    {
                        Global.Session.AddNotification(new NotificationMessage("Lead opening", "Waiting for package to load before opening your lead...")).RemoveAfter(6);
                        _autoOpenSubscriptionToken = _eventAggregator.GetEvent<PackageLoadEvent>()
                            .Subscribe(pls => AttemptAutoOpenOfLead(), ThreadOption.UIThread, false, pls => pls.State == PackageLoadEvent.PackageLoadState.Completed);
                    }
                    else
                    {
                        int leadId = 0;
                        // A non-numeric or missing parameter leaves leadId 0, which is skipped and
                        // leaves the pending action in place; a parameter of "42" gives lead 42.
                        int.TryParse(Global.CustomProtocolAction.Parameters, out leadId);

                        if (leadId > 0)
                        {
                            // Searches only the loaded Leads list, which is filled only in the
                            // Leads view.
                            var leadVm = this.Leads.FirstOrDefault(l => l.Lead.idLead == leadId);
                            if (leadVm != null)
                            {
                                leadVm.OpenLeadCommand.Execute(null);
                                // Clearing the action and the package-load subscription makes the
                                // lead open only once.
                                Global.CustomProtocolAction = null;

                                if (_autoOpenSubscriptionToken != null)
                                {
                                    _eventAggregator.GetEvent<PackageLoadEvent>()
                                        .Unsubscribe(_autoOpenSubscriptionToken);
                                    _autoOpenSubscriptionToken = null;
                                }
                            }
                            else
                            {
                                // The lead is not in the list, so the server is asked whether it
                                // exists; if it does, UpdateLeadsTask reloads and calls back here,
                                // which can open it only while ViewMode is Leads, since other
                                // modes fetch just the count.
                                Task.Factory.StartNew(
                                    async () =>
                                    {
                                        try
                                        {
                                            var leadExists = await Global.APIClient.Leads.Get(leadId);

                                            if (leadExists != null)
                                            {
                                                // Lead exists, but not in our list. Refresh list then try again.
                                                await UpdateLeadsTask();
                                            }

                                            // Cleared whether or not the lead existed, so a
                                            // missing lead is not retried; an exception from the
                                            // lookup skips this and keeps the action pending.
                                            Global.CustomProtocolAction = null;
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    });
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

    }
}
