/*
 * Shows the lead pool in a grid, lets the user choose which leads to view, and assigns each lead
 * to a user. Opening the window sets LeadManagerWindowOpen so the manager's timer stops touching
 * the lists. Closing it clears the flag, unsubscribes and requests a background refresh so the
 * unassigned count resumes. Every refresh goes through StartRefresh, which builds forced fetch
 * settings from the view filter: unassigned leads load into the manager's shared Leads list, and
 * any other filter loads into a fresh collection owned by the window.
 */
using SytaBex.Models;
using DataObjects;
using Quoter.Security;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;
using Quoter.UtilityClasses;
using Telerik.Windows.Data;
using System.Windows.Threading;

using SytaBex.ClientAPI.Caches;

using Prism.Events;
using Quoter.Events;

namespace Quoter.Leads
{
    /// <summary>
    /// Interaction logic for LeadPoolWindow.xaml
    /// </summary>
    public partial class LeadPoolWindow : Window
    {
        LeadsToAssignUserList m_userList = null;
        LeadsToAssignUserList m_viewFilterList = null;
        ObservableCollection<LeadItemViewModel> m_alternateLeadsCollection = null;

        public LeadPoolWindow()
        {
            InitializeComponent();

            // The first list feeds each row's assign-to combo; the second feeds the view filter
            // and adds the All and Anyone entries.
            m_userList = new LeadsToAssignUserList(true, false, false);
            m_viewFilterList = new LeadsToAssignUserList(true, false, true);

            // Must be true before any forced fetch into Leads, or RefreshAsync fetches only the
            // count.
            Global.LeadPoolManager.LeadManagerWindowOpen = true;

            m_leadAssignedToken = Global.EventAggregator.GetEvent<LeadAssigned>().Subscribe(OnLeadAssigned, ThreadOption.UIThread);
            // A rejected lead leaves the shared list through LeadPoolManager; the other views are
            // fetched again so they drop it too.
            m_leadDeletedToken = Global.EventAggregator.GetEvent<LeadDeleted>().Subscribe(OnLeadDeleted, ThreadOption.UIThread);

            comboViewAssignedTo.ItemsSource = m_viewFilterList;
            // The list constructor adds the Unassigned entry first, so index 0 picks it.
            comboViewAssignedTo.SelectedIndex = 0; //"Unassigned";
        }

        /// <summary>
        /// An assignment can move a lead into or out of the shown view, so the current filter is
        /// fetched again.
        /// </summary>
        private void OnLeadAssigned(LeadItemViewModel model)
        {
            StartRefresh();
        }

        private void OnLeadDeleted(LeadItemViewModel model)
        {
            StartRefresh();
        }

        Prism.Events.SubscriptionToken m_leadAssignedToken = null;
        Prism.Events.SubscriptionToken m_leadDeletedToken = null;
        protected override void OnClosed(EventArgs e)
        {
            // Unsubscribing keeps LeadAssigned and LeadDeleted from refreshing a closed window.
            Global.EventAggregator.GetEvent<LeadAssigned>().Unsubscribe(m_leadAssignedToken);
            Global.EventAggregator.GetEvent<LeadDeleted>().Unsubscribe(m_leadDeletedToken);

            base.OnClosed(e);


            // Queues a default refresh so the unassigned count updates now instead of at the next
            // tick.
            if (Global.LeadPoolManager != null)
            {
                Global.LeadPoolManager.LeadManagerWindowOpen = false;
                Global.LeadPoolManager.StartBackgroundRefresh(null);
            }
        }


        /// <summary>
        /// Each row's combo shares one user list; that list fills in the background, so names can
        /// appear after the combo shows.
        /// </summary>
        private void OnAssignComboLoaded(object sender, RoutedEventArgs e)
        {
            var comboAssignTo = sender as ComboBox;
            comboAssignTo.ItemsSource = m_userList;    
        }

        /// <summary>
        /// Picking a user in a row's combo assigns that row's lead at once; the row's view model
        /// comes from the combo's DataContext.
        /// </summary>
        private void OnAssignComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboAssignTo = sender as ComboBox;
            var selectedObj = comboAssignTo.SelectedItem as LeadsAssignToUserModel;
            if(selectedObj != null)
            {
                var viewModel = comboAssignTo.DataContext as LeadItemViewModel;
                if (viewModel != null)
                {
                    viewModel.AssignToUserCommand.Execute(comboAssignTo.SelectedItem);
                }
            }            
        }

        /// <summary>
        /// A created lead with no assignee belongs in the unassigned pool, so it goes straight into
        /// the shared list and the count is updated without a fetch.
        /// </summary>
        private void OnAddLead_Click(object sender, RoutedEventArgs e)
        {
            LeadCreationWindow leadWindow = new LeadCreationWindow() { WindowMode = LeadCreationWindow.LeadWindowMode.Create };
            leadWindow.Owner = Global.TheMainWindow.ParentOfType<Window>();
            if (leadWindow.ShowDialog().GetValueOrDefault())
            {
                if (string.IsNullOrEmpty(leadWindow.ViewModel.Lead.AssignedTo))
                {
                    Global.LeadPoolManager.Leads.Add(leadWindow.ViewModel);
                    Global.LeadPoolManager.Count = Global.LeadPoolManager.Leads.Count;
                }
            }
        }

        private void OnRefresh_Click(object sender, RoutedEventArgs e)
        {
            StartRefresh();
        }

        /// <summary>
        /// ForceUpdate is needed because the window is open, and RefreshAsync skips fetches into
        /// Leads that are not forced.
        /// </summary>
        private void StartRefresh()
        {
            LeadPoolManager.LeadFetchSettings leadFetchSettings = new LeadPoolManager.LeadFetchSettings();
            leadFetchSettings.ForceUpdate = true;

            var model = comboViewAssignedTo.SelectedItem as LeadsAssignToUserModel;
            // With no filter selected yet, the view is treated as Unassigned.
            var filterMode = model?.FilterMode ?? LeadFilterMode.Unassigned;
            // The assigned-to column shows only for views that can hold leads with different
            // assignees.
            assignedToColumn.IsVisible = filterMode == LeadFilterMode.All || filterMode == LeadFilterMode.Anyone;

            // The unassigned view shows the manager's shared list, so deletions and the count kept
            // by LeadPoolManager stay in step with the grid.
            if (filterMode == LeadFilterMode.Unassigned)
            {
                leadFetchSettings.TargetList = Global.LeadPoolManager.Leads;
                leadsGrid.ItemsSource = Global.LeadPoolManager.Leads;
                Global.LeadPoolManager.StartBackgroundRefresh(leadFetchSettings);
            }
            else
            {
                // Each fetch gets its own collection, so an earlier fetch cannot fill the one
                // shown. The grid stays empty until the fetch fills it.
                m_alternateLeadsCollection = new ObservableCollection<LeadItemViewModel>();

                leadsGrid.ItemsSource = m_alternateLeadsCollection;

                leadFetchSettings.TargetList = m_alternateLeadsCollection;

                if (filterMode == LeadFilterMode.All)
                {
                    leadFetchSettings.FetchAll = true; 
                }
                else if (filterMode == LeadFilterMode.Anyone)
                {
                    leadFetchSettings.FetchAnyone = true;
                }
                else if (filterMode == LeadFilterMode.SpecificUser && model != null) {
                    // Example: a user entry with UserID 7 gives UserID 7, and RefreshAsync then
                    // calls GetForUser(7) before it checks any flag.
                    leadFetchSettings.UserID = model.UserID;
                    leadFetchSettings.Unassigned = false;
                }

                Global.LeadPoolManager.StartBackgroundRefresh(leadFetchSettings);
            }
        }

        private void comboViewAssignedTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StartRefresh();
        }
    }
}
