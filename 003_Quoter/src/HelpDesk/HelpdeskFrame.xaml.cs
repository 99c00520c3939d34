/*
 * Shows a list of help desk incidents and the threads of the selected one. RefreshIncidents,
 * RefreshIncidentsEscalated and SearchIncidents each reset the filter fields through ClearFilters,
 * set their own filters, and then call DoRefreshIncidents. That method empties the list and runs a
 * BackgroundCheckForNewIncidents with the current filters on a new BackgroundWorker. The
 * completion handler copies the results into the bound collection only when the finishing worker
 * is still the most recent one. Selecting an incident loads its threads, and the thread viewer is
 * visible only while it has a data context.
 */
using Quoter.Extensions;
using Quoter.ExceptionViewer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Quoter.HelpDesk
{
    public partial class HelpdeskFrame : UserControl
    {
        /// <summary>
        /// Bound as the list's ItemsSource in the constructor, so adding to or removing from this
        /// collection updates the list on screen directly.
        /// </summary>
        private ObservableCollection<HelpDeskIncident> m_Incidents;
        /// <summary>
        /// Together with the date fields below, these defaults mean "no filter": level 0, incident
        /// 0, and the widest possible date range.
        /// </summary>
        private int m_iMinEscalationLevel = 0;
        private int m_iSpecificIncident = 0;
        private DateTime m_dtFrom = DateTime.MinValue;
        private DateTime m_dtTo = DateTime.MaxValue;
        private DateTime m_dtModifiedSince = DateTime.MinValue;
        private HelpDeskIncidentStatus m_Status;
        /// <summary>
        /// Holds the most recently started worker; results from any other worker are thrown away.
        /// </summary>
        private BackgroundWorker? m_CurrentWorker;
        public HelpdeskFrame()
        {
            InitializeComponent();
            m_Incidents = new ObservableCollection<HelpDeskIncident>();
            this.listHelpdeskIncidents.ItemsSource = m_Incidents;
            this.threadScrollViewer.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Adds a placeholder incident with ID 0 and IsNewIncident set. The layout pass runs before
        /// the selection is set. Selecting it raises SelectionChanged, which calls LoadThreads on
        /// the new incident.
        /// </summary>
        internal void AddNewIncident()
        {
            HelpDeskIncident newIncident = new HelpDeskIncident()
            {
                ID = 0,
                Created = DateTime.Now,
                Header = "New Incident",
                IsNewIncident = true,
            };
            m_Incidents.Add(newIncident);
            this.UpdateLayout();
            this.listHelpdeskIncidents.SelectedValue = newIncident;
        }
        private void ClearFilters()
        {
            m_iMinEscalationLevel = 0;
            m_iSpecificIncident = 0;
            m_dtFrom = DateTime.MinValue;
            m_dtTo = DateTime.MaxValue;
            m_Status = HelpDeskIncidentStatus.Any;
            m_dtModifiedSince = DateTime.MinValue;
        }
        internal void RefreshIncidents()
        {
            ClearFilters();
            DoRefreshIncidents();
        }
        /// <summary>
        /// The list is cleared right away and filled only when the worker finishes, so it stays
        /// empty while the query runs.
        /// </summary>
        private void DoRefreshIncidents()
        {
            m_Incidents.Clear();
            this.Cursor = Cursors.Wait;
            var notification = new NotificationMessage("Help Desk", "Refreshing help desk incidents");
            Global.Session.AddNotification(notification);
            // Closed incidents are always excluded here, whatever status filter is set.
            BackgroundCheckForNewIncidents checker = new BackgroundCheckForNewIncidents(m_iMinEscalationLevel, m_iSpecificIncident, m_dtFrom, m_dtTo, m_dtModifiedSince, m_Status, showClosed: false);
            checker.Notification = notification;
            BackgroundWorker worker = new BackgroundWorker();
            // The worker is recorded before it starts, so its completion can be compared against
            // the most recent request.
            m_CurrentWorker = worker;
            worker.DoWork += checker.DoBackgroundCheck;
            worker.RunWorkerCompleted += backgroundcheck_RunWorkerCompleted;
            worker.RunWorkerAsync();
            this.Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Example: refresh A starts, then refresh B starts, so m_CurrentWorker is B. When A
        /// finishes, sender is A rather than B, so only A's notification is removed and its
        /// incidents are dropped. If the work threw, reading e.Result throws, and the catch below
        /// sends that exception to the exception viewer.
        /// </summary>
        private void backgroundcheck_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                var checker = e.Result as BackgroundCheckForNewIncidents;
                if (checker != null)
                {
                    if (!ReferenceEquals(sender, m_CurrentWorker))
                    {
                        Global.Session.RemoveNotification(checker.Notification);
                        return;
                    }
                    var t = checker.Incidents;
                    foreach (var item in t)
                    {
                        m_Incidents.Add(item);
                    }
                    // The selection is cleared after each fill, so no incident's threads are shown
                    // until the user picks one.
                    this.listHelpdeskIncidents.SelectedValue = null;
                    Global.Session.RemoveNotification(checker.Notification);
                }
            }
            catch (Exception ex)
            {
                ExceptionViewManager.AddException(ex);
            }
        }
        /// <summary>
        /// Removes the incident bound to the clicked button from the local list only, and clears
        /// the selection.
        /// </summary>
        private void buttonCancelReply_Click(object sender, RoutedEventArgs e)
        {
            Button? btn = sender as Button;
            if (btn != null)
            {
                HelpDeskIncident? incident = btn.DataContext as HelpDeskIncident;
                if (incident != null)
                {
                    m_Incidents.Remove(incident);
                    this.listHelpdeskIncidents.SelectedValue = null;
                }
            }
        }
        /// <summary>
        /// Only the first added item is used. LoadThreads runs on the UI thread, with the
        /// AppStarting cursor shown while it runs.
        /// </summary>
        private void listHelpdeskIncidents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var t = e.AddedItems[0] as HelpDeskIncident;
                if (t != null)
                {
                    this.Cursor = Cursors.AppStarting;
                    t.LoadThreads();
                    this.Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Shows only open incidents at escalation level 2 or higher; all other filters are
        /// cleared.
        /// </summary>
        internal void RefreshIncidentsEscalated()
        {
            ClearFilters();
            m_iMinEscalationLevel = 2;
            m_Status = HelpDeskIncidentStatus.Open;
            DoRefreshIncidents();
        }

        /// <summary>
        /// The text p becomes the specific incident number through SafeToInt32. dtFrom and dtSince
        /// go through BeginningOfDay and dtTo through EndOfDay before they are stored.
        /// </summary>
        internal void SearchIncidents(string? p, DateTime dtFrom, DateTime dtTo, DateTime dtSince, HelpDeskIncidentStatus status, int iMinEscLevel)
        {
            ClearFilters();
            m_iSpecificIncident = p.SafeToInt32();
            m_dtFrom = dtFrom.BeginningOfDay();
            m_dtTo = dtTo.EndOfDay();
            m_dtModifiedSince = dtSince.BeginningOfDay();
            m_Status = status;
            m_iMinEscalationLevel = iMinEscLevel;
            DoRefreshIncidents();
        }

        /// <summary>
        /// The thread viewer is hidden whenever no incident is bound to it, for example after the
        /// selection is cleared.
        /// </summary>
        private void ItemsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                this.threadScrollViewer.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.threadScrollViewer.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Looks up the user each time the tooltip content loads, running the query on the UI
        /// thread.
        /// </summary>
        private void userTooltip_Loaded(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.AppStarting;
            var tt = sender as FrameworkElement;
            var tooltip = tt.Parent as ToolTip;
            var fe = tooltip.PlacementTarget as FrameworkElement;
            // The user id comes from the Tag of the element the tooltip is attached to; a value of
            // 0 skips the lookup, and the tooltip keeps its existing data context.
            int userid = fe.Tag.SafeToInt32();
            if (userid != 0)
            {
                var result = Global.Session.GenericQuery("select Cellphone, Admin, Email from users where idUser = " + userid.ToString());
                if (result != null && result.Count > 0)
                {
                    // The first row is parsed into an ExpandoObject, so tooltip bindings can reach
                    // Cellphone, Admin and Email as dynamic members.
                    var t = DataObjects.DataObjectBase.FromJson<ExpandoObject>(result[0]);
                    tt.DataContext = t;
                }
            }
            this.Cursor = Cursors.Arrow;

        }
    }
}
