using System;
using System.Collections.Generic;
using System.Reflection;
using DataObjects;
using Quoter.Security;
using Quoter.Events;

namespace Quoter
{
    public class GlobalInterfaceLinks : ViewModel
    {
        #region Report DateRange
        private DateTime m_ReportDateFrom = DateTime.Now.AddMonths(-1);
        private DateTime m_ReportDateTo = DateTime.Now;
        #endregion

        private int _LatestNewsCount;

        private SecurityObject m_CurrentSecurity;

      #region Constructor
        public GlobalInterfaceLinks()
        {
            Global.DocManager.ActiveDocChanged += new EventHandler(OnActiveDocChanged);
            Global.EditPriceListChanged += new EventHandler(OnEditPriceListChanged);
Global.EventAggregator.GetEvent<LatestNewsRefreshed>().Subscribe((i) => LatestNewsCount = i);
        }
      #endregion

      #region Event Handlers
      private void OnEditPriceListChanged(object sender, EventArgs e)
      {
          EditPriceList = Global.EditPriceList;
      }

      /// <summary>
      /// applied when the active document is changed
      /// </summary>
      private void OnActiveDocChanged(object sender, EventArgs e)
      {
          if (Global.DocManager.ActiveQuote != null)
              Global.DocManager.ActiveQuote.ActiveOptionChanged += new EventHandler(OnActiveOptionChanged);

          IsQuoteActive = true;
          IsOptionActive = true;
      }

      /// <summary>
      /// applied when the active option is changed in the ActiveDoc
      /// </summary>
      private void OnActiveOptionChanged(object sender, EventArgs e)
      {
          IsOptionActive = true;
      }
      #endregion


        #region Properties

        public bool IsQuoteActive
        {
            get
            {
                return Global.DocManager.ActiveQuote != null;
            }
            set
            {
                OnPropertyChanged("IsQuoteActive");
                OnPropertyChanged("CanChangeStatus");
            }
        }

        public bool CanChangeStatus
        {

            get
            {
                return (Global.DocManager.ActiveQuote != null ?
                       Global.DocManager.ActiveQuote.ApprovalInfo?.Approved == true || Global.DocManager.ActiveQuote.ApprovalInfo?.ApprovalRequested != null && Global.CurrentSecurity.TeamSecuritySettings?.RequiresApproval == true ?
                            Global.DocManager.ActiveQuote.CanApproveThisQuote : true : false);

            }
            set
            {
                OnPropertyChanged("CanChangeStatus");
            }
        }

        public bool IsDeveloper
        {
            get
            {
                return Global.User.Developer.GetValueOrDefault();
            }
            set
            {
                OnPropertyChanged("IsDeveloper");
            }
        }

        public bool IsAdmin
        {
            get
            {
                return Global.User.Admin.GetValueOrDefault() || Global.User.SuperAdmin.GetValueOrDefault();
            }
            set
            {
                OnPropertyChanged("IsAdmin");
            }
        }

        public bool IsSuperAdmin
        {
            get
            {
                return Global.User.SuperAdmin.GetValueOrDefault();
            }
            set
            {
                OnPropertyChanged("IsSuperAdmin");
            }
        }

        public bool IsOptionActive
        {
            get
            {
                return (Global.DocManager.ActiveQuote != null && Global.DocManager.ActiveQuote.ActiveOption != null);
            }
            set
            {
                OnPropertyChanged("IsOptionActive");
                OnPropertyChanged("CanAddProducts");
                OnPropertyChanged("CanAddOption");
                OnPropertyChanged("CanChangeStatus");
            }
        }

        public bool CanAddProducts
        {
            get
            {
                return (Global.DocManager.ActiveQuote != null && Global.DocManager.ActiveQuote.ActiveOption != null && Global.DocManager.ActiveQuote.ActiveOption.CanAddProducts);
            }
            set
            {
                OnPropertyChanged("CanAddProducts");
            }
        }

        public bool CanAddOption
        {
            get
            {
                return (Global.DocManager.ActiveQuote != null && (Global.DocManager.ActiveQuote.ApprovalInfo?.RevisionLocked != true || Global.DocManager.ActiveQuote.CanApproveThisQuote));
            }
            set
            {
                OnPropertyChanged("CanAddOption");
            }
        }

    #if DEBUG
        public bool IsInDebug { get { return true; } }
    #else
        public bool IsInDebug{ get{ return false; } }
    #endif

        public bool OfflineMode
        {
            get
            {
                return Global.Session.OfflineMode;
            }
            set
            {
                OnPropertyChanged("OfflineMode");
            }
        }

        public qtPriceList EditPriceList
        {
            get
            {
                return Global.EditPriceList;
            }
            set
            {
                if (Global.EditPriceList != value)
                {
                    Global.EditPriceList = value;
                }
                OnPropertyChanged("EditPriceList");
            }
        }

        public int LatestNewsCount
        {
            get => _LatestNewsCount;
            set => SetValue(ref _LatestNewsCount, value, nameof(LatestNewsCount) );
        }

        public bool UseOnceOffPricing
        {
            get => Global.RuntimeSettings.PricingOptions.OnceOff;
        }

        public bool UseMonthlyPricing
        {
            get => Global.RuntimeSettings.PricingOptions.Monthly;
        }

        public bool UseSourceCostPricing
        {
            get => Global.RuntimeSettings.PricingOptions.SourceCost;
        }

        public bool UseRetailPricing
        {
            get => Global.RuntimeSettings.PricingOptions.Retail;
        }

        public bool UseMonthlyCostPricing
        {
            get => Global.RuntimeSettings.PricingOptions.MonthlyCost;
        }

        public bool UseMonthlyRetailPricing
        {
            get => Global.RuntimeSettings.PricingOptions.MonthlyRetail;
        }

        public bool UseOnceOffCostPricing
        {
            get => Global.RuntimeSettings.PricingOptions.OnceOffCost;
        }

        public bool UseOnceOffRetailPricing
        {
            get => Global.RuntimeSettings.PricingOptions.OnceOffRetail;
        }

        #endregion

        private void OnPropertyChanged(string name)
        {
            RaisePropertyChanged(name);
        }

        #region Report Dates
        public DateTime ReportDateFrom
        {
            get
            {
                return m_ReportDateFrom;
            }
            set
            {
                m_ReportDateFrom = value;
                OnPropertyChanged("ReportDateFrom");
            }
        }

        public DateTime ReportDateTo
        {
            get
            {
                return m_ReportDateTo;
            }
            set
            {
                m_ReportDateTo = value;
                OnPropertyChanged("ReportDateTo");
            }
        }

        public SecurityObject CurrentSecurity
        {
            get
            {
                return Global.CurrentSecurity;
            }
        }

        public Integration.IntegrationType IntegrationStyle
        {
            get => Global.IntegrationManager.IntegrationStyle;
            set
            {
                OnPropertyChanged(nameof(IntegrationStyle));
            }
        }

        #endregion
    }
}
