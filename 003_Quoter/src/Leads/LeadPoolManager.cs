/*
 * Keeps a shared list of unassigned leads and its count current by polling the server, and runs
 * one-off fetches into other lists for the pool window. A timer fires 20 seconds after
 * construction and then every 5 minutes, calling StartBackgroundRefresh, which hands RefreshAsync
 * to the thread pool. While the pool window is closed only the unassigned count is fetched. While
 * it is open, timer ticks leave the lists alone and the window's forced fetches load leads for one
 * user, all leads, leads assigned to anyone, or unassigned leads. A refresh pauses the timer while
 * it fetches and restarts the full interval when it ends.
 */
using SytaBex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quoter.Events;

namespace Quoter.Leads
{
    public class LeadPoolManager : ViewModel, IDisposable
    {
        public ObservableCollection<LeadItemViewModel> Leads { get; set; }

        /// <summary>
        /// Milliseconds: the first poll comes 20 s after construction, then one every 300 s (5
        /// minutes).
        /// </summary>
        private const int FirstFetchDelay = 20000;
        private const int FetchInterval = 300000;

        private bool _IsBusy = false;
        public bool IsBusy
        {
            get => _IsBusy;
            set => SetValue(ref _IsBusy, value);
        }

        /// <summary>
        /// Null until the first count or list arrives; the setter raises a change only when the
        /// value differs.
        /// </summary>
        private int? m_Count = null;
        public int? Count
        {
            get
            {
                return m_Count;
            }
            set
            {
                if (m_Count != value)
                {
                    m_Count = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Describes one fetch: the list to fill and which leads to load. RefreshAsync checks
        /// UserID first, then FetchAll, FetchAnyone and Unassigned, so a nonzero UserID wins over
        /// the flags.
        /// </summary>
        internal class LeadFetchSettings
        {
            internal LeadFetchSettings()
            {
                UserID = 0;
                Unassigned = true;
                Converted = false;
                ForceUpdate = false;
            }

            internal int UserID { get; set; }
            internal bool Unassigned { get; set; }

            internal bool Converted { get; set; }

            /// <summary>
            /// Required for any fetch into Leads while the pool window is open; RefreshAsync skips
            /// that fetch otherwise.
            /// </summary>
            internal bool ForceUpdate { get; set; }

            internal bool FetchAll { get; set; }

            internal bool FetchAnyone { get; set; }

            internal ObservableCollection<LeadItemViewModel> TargetList { get; set; }
        }

        internal bool LeadManagerWindowOpen { get; set; }
        private LeadFetchSettings m_defaultFetchSettings = null;

        public LeadPoolManager()
        {
            // A rejection publishes from a pool thread, and Leads feeds the pool window's grid.
            Global.EventAggregator.GetEvent<LeadDeleted>().Subscribe(OnLeadDeleted, Prism.Events.ThreadOption.UIThread);

            Leads = new ObservableCollection<LeadItemViewModel>();
            m_defaultFetchSettings = new LeadFetchSettings() {TargetList = this.Leads};
            this.LeadManagerWindowOpen = false;
            m_cancellationTokenSource = new CancellationTokenSource();
            // The default settings travel as timer state, so each tick targets Leads with
            // ForceUpdate false.
            m_timer = new System.Threading.Timer(StartBackgroundRefresh, m_defaultFetchSettings, FirstFetchDelay, FetchInterval);
        }

        /// <summary>
        /// Runs on the UI thread through the subscription; the count follows the list after the
        /// removal.
        /// </summary>
        private void OnLeadDeleted(LeadItemViewModel leadItem)
        {
            Leads.Remove(leadItem);
            this.Count = this.Leads.Count;
        }

        System.Threading.Timer m_timer = null;
        System.Threading.CancellationTokenSource m_cancellationTokenSource = null;

        /// <summary>
        /// A null argument means the default settings. The work is not awaited, so failures stay
        /// inside RefreshAsync.
        /// </summary>
        internal void StartBackgroundRefresh(object fetchSettings)
        {
            if (fetchSettings == null)
                fetchSettings = m_defaultFetchSettings;
            Task.Run(() => RefreshAsync(fetchSettings as LeadFetchSettings));
        }

        internal async Task RefreshAsync(LeadFetchSettings fetchSettings)
        {
            try
            {
                this.IsBusy = true;

                // Without a company ID nothing is fetched, but finally still restarts the timer.
                if (!string.IsNullOrWhiteSpace(Global.Session.UniqueCompanyID))
                {
                    // Stopping the timer keeps ticks from starting another refresh while this one
                    // waits on the server.
                    m_timer?.Change(Timeout.Infinite, Timeout.Infinite);
                    // After Dispose this throws; the catch swallows it, and with the timer already
                    // null nothing is restarted.
                    m_cancellationTokenSource?.Token.ThrowIfCancellationRequested();

                    var targetCollection = fetchSettings.TargetList;
                    if(targetCollection == null)
                        targetCollection = this.Leads;

                    // Example: a timer tick with the window open has target Leads and ForceUpdate
                    // false, so the whole block is skipped.
                    if (!this.LeadManagerWindowOpen || targetCollection != this.Leads || fetchSettings.ForceUpdate)
                    {
                        // With the window closed only the count is fetched, and Count changes only
                        // when the target is the shared list.
                        if (!LeadManagerWindowOpen)
                        {
                            var count = await Global.APIClient.Leads.GetUnassignedCount();
                            if (targetCollection == this.Leads)
                            {
                                this.Count = count;
                            }

                            return;
                        }

                        IEnumerable<Lead> leads = null;
                        if (fetchSettings.UserID != 0)
                            leads = await Global.APIClient.Leads.GetForUser(fetchSettings.UserID);
                        else if (fetchSettings.FetchAll)
                            leads = await Global.APIClient.Leads.GetAll(true);
                        else if (fetchSettings.FetchAnyone)
                        {
                            // Anyone means every lead with a non-empty AssignedTo.
                            leads = (await Global.APIClient.Leads.GetAll(true)).Where(l => !string.IsNullOrEmpty(l.AssignedTo));
                        }
                        else if (fetchSettings.Unassigned)
                        {
                            leads = await Global.APIClient.Leads.GetUnassigned();
                        }


                        // Checked again after the awaits so a disposal during the fetch leaves the
                        // list untouched.
                        m_cancellationTokenSource?.Token.ThrowIfCancellationRequested();
                        var leadsList = leads.ToList();

                        // The collection feeds a bound grid, so it is rebuilt on the UI thread.
                        // Invoke waits for this, so the Count below reads the new size.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            targetCollection.Clear();
                            foreach (var l in leadsList)
                            {
                                targetCollection.Add(new LeadItemViewModel(l));
                            }
                        });

                        if (targetCollection == this.Leads)
                        {
                            this.Count = targetCollection.Count;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The next tick therefore comes a full 5 minutes after this refresh ends, not
                // after it started.
                this.IsBusy = false;
                m_timer?.Change(FetchInterval, FetchInterval);
            }
        }

        /// <summary>
        /// Stops polling; a fetch already awaiting the server stops at its next cancellation check.
        /// </summary>
        public void Dispose()
        {
            m_cancellationTokenSource?.Cancel();
            m_timer?.Dispose();
            m_timer = null;
        }
    }
}
