/*
 * Backs the company admin page. On construction and on each CompanyAdminRefresh event, it loads
 * the company list in the background, but only when the current security grants ManageUsers. It
 * then exposes the entry whose ID matches the session's company as CurrentCompany. A load failure
 * is reported through ErrorMessage rather than thrown. Event subscriptions are kept as tokens and
 * disposed on UserLogoutEvent; SelectedPage starts at CompanyAdmin only when the session is online
 * or the designer is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DataObjects.Web;
using Quoter.Extensions;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using HelperFunctions = Quoter.HelperFunctions;
using System.Windows.Threading;

namespace Quoter.CompanyAdmin.New.Models
{
    public class CompanyAdminViewModel : ViewModel
    {
        PageSelection m_SelectedPage;
        CompanyViewModel m_CurrentCompany;
        string m_ErrorMessage;
        private Dictionary<string, CompanyViewModel> m_dictCompanyViewModels = new Dictionary<string, CompanyViewModel>();
        // Dropped at logout, so a closed window's company page reloads nothing.
        private readonly List<Prism.Events.SubscriptionToken> _subscriptionTokens = new List<Prism.Events.SubscriptionToken>();

        public CompanyAdminViewModel()
        {
            // Loads once at construction; the CompanyAdminRefresh subscription below covers only
            // later reloads.
            OnCompanyAdminRefresh();

            // The ribbon's Refresh reloads the company.
            _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.CompanyAdminRefresh>().Subscribe(OnCompanyAdminRefresh));
            _subscriptionTokens.Add(Global.EventAggregator.GetEvent<Events.UserLogoutEvent>().Subscribe(OnUserLogout));

            // With no session, or an offline one, outside the designer, SelectedPage stays at
            // None, the enum's default.
            if ((Global.Session != null && !Global.Session.OfflineMode) || new FrameworkElement().IsInDesignMode())
            {
                this.SelectedPage = PageSelection.CompanyAdmin;
            }
        }

        private void OnUserLogout()
        {
            // Disposing a token unsubscribes its handler; clearing the list makes a second logout
            // do nothing.
            foreach (var token in _subscriptionTokens) token.Dispose();
            _subscriptionTokens.Clear();
        }

        private void OnCompanyAdminRefresh()
        {
            if (Global.CurrentSecurity != null && Global.CurrentSecurity.ManageUsers)
            {
                // LoadCompany's task is not awaited, so its errors stay inside its own catch and
                // never reach this caller.
                Task.Run(LoadCompany);
            }
        }

        private async Task LoadCompany()
        {
            this.ErrorMessage = null;
            try
            {
                // autoRefresh is false so the collection starts no unawaited refresh of its own;
                // the awaited RefreshTask below fetches the list instead.
                var selectionCollection = new CompanySelectionCollection(autoRefresh: false);
                await selectionCollection.RefreshTask();

                // Null when no company carries the session's UniqueCompanyID; that null is still
                // passed to CompanyViewModel.
                var selectedCompany = selectionCollection.Companies
                    .FirstOrDefault(c => c.UniqueID == Global.Session.UniqueCompanyID);

                this.CurrentCompany = new CompanyViewModel(selectedCompany);
            }
            catch (Exception ex)
            {
                // Catches failures passed on by RefreshTask and errors after it, such as
                // building the CompanyViewModel.
                this.ErrorMessage = "Error loading company data: " + ex.Message;
            }
        }

        public enum PageSelection
        {
            None,CompanyAdmin, Targets, Security, Teams, OrgChart
        }
        
        public PageSelection SelectedPage
        {
            get
            {
                return m_SelectedPage;
            }
            set
            {
                if (m_SelectedPage != value)
                {
                    m_SelectedPage = value;
                    OnPropertyChanged("SelectedPage");
                }
            }
        }

        public CompanyViewModel CurrentCompany
        {
            get => m_CurrentCompany;
            set => SetValue(ref m_CurrentCompany, value);
        }

        public string ErrorMessage
        {
            get => m_ErrorMessage;
            set => SetValue(ref m_ErrorMessage, value);
        }

    }
}
