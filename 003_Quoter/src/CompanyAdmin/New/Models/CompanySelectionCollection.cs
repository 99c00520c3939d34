/*
 * Holds an observable, name-sorted list of the companies in the session's company structure, for
 * binding. RefreshTask fetches the structure from the session, then clears and refills Companies
 * through the application dispatcher, marks Loaded and raises CompaniesListRefreshed. IsLoading is
 * true for the whole refresh and is reset even on failure. RefreshListCommand, the autoRefresh
 * constructor option and TryRefresh all start RefreshTask without awaiting it; TryRefresh does so
 * only until a load has completed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using DataObjects.Web;
using Quoter.Extensions;
using Telerik.Windows.Controls;
using System.Windows.Threading;
using System.Windows;

namespace Quoter.CompanyAdmin.New.Models
{
    public class CompanySelectionCollection : ViewModelBase
    {
        private bool m_IsLoading;
        /// <summary>
        /// Raised at the end of each refresh that finishes without throwing.
        /// </summary>
        internal event EventHandler CompaniesListRefreshed;

        public CompanySelectionCollection(bool autoRefresh = false)
        {
            this.Companies = new ObservableCollection<CompanySelectionModel>();        
            if (autoRefresh)
                RefreshListCommand_Execute(null);
        }

        public ObservableCollection<CompanySelectionModel> Companies { get; set; }

        public bool IsLoading
        {
            get
            {
                return m_IsLoading;
            }
            set
            {
                if (m_IsLoading != value)
                {
                    m_IsLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }

        DelegateCommand m_RefreshListCommand = null;
        public DelegateCommand RefreshListCommand
        {
            get
            {
                if (m_RefreshListCommand == null)
                    m_RefreshListCommand = new DelegateCommand(RefreshListCommand_Execute);
                return m_RefreshListCommand;
            }
        }

        /// <summary>
        /// Set only after a refresh completes without throwing, even if the fetch returned null;
        /// TryRefresh reads it.
        /// </summary>
        internal bool Loaded { get; set; }

        /// <summary>
        /// The started task is not awaited. Failures from RefreshTask stay on that unobserved task.
        /// </summary>
        private void RefreshListCommand_Execute(object commandParameter)
        {
            Task.Factory.StartNew(RefreshTask);
        }

        internal async Task RefreshTask()
        {
            IsLoading = true;

            try
            {
                // RefreshTask holds no await, so this blocking call and the whole method run on
                // the calling thread.
                List<CompanyInfo> retrievedCompanyList = Global.Session.GetFullCompanyStructure(false, false, true, Global.Session.UniqueCompanyID);
                // The list is cleared only after the fetch returns, so a fetch that throws leaves
                // the old entries in place.
                System.Windows.Application.Current.Dispatcher.Invoke(() => Companies.Clear());
                if (retrievedCompanyList != null)
                {
                    foreach (CompanyInfo company in retrievedCompanyList.OrderBy(c => c.Name))
                    {
                        CompanySelectionModel companyVM = new CompanySelectionModel()
                        {
                            CompanyName = company.Name,
                            UniqueID = company.UniqueId,
                            License = new LicenseViewModel(company.LicenseInfo, null),
                            Logo = HelperFunctions.ImageFromBytes(company.Logo),
                            OfflineDays = company.OfflineDays
                        };
                        // Each Add is a separate dispatcher call, so the bound list grows one
                        // company at a time in name order.
                        System.Windows.Application.Current.Dispatcher.Invoke(() => Companies.Add(companyVM));
                    }
                }
                Loaded = true;
                OnPropertyChanged("Companies");
                CompaniesListRefreshed.RaiseOnUIThread(this, null);
            }
            finally
            {
                // Reset in finally; the exception itself still reaches an awaiting caller such as
                // LoadCompany.
                IsLoading = false;
            }
        }

        internal void TryRefresh()
        {
            // Only a completed load counts, so a call made while a refresh is running starts a
            // second one.
            if (!Loaded)
            {
                RefreshListCommand_Execute(null);
            }
        }
    }

    public class CompanySelectionModel
    {
        public string CompanyName { get; set; }
        public string UniqueID { get; set; }
        public LicenseViewModel License { get; set; }
        public BitmapImage Logo { get; set; }
        public int OfflineDays { get; set; }
    }
}
