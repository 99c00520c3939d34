/*
 * Holds one company's details as a bindable view model for the login window. Each notifying setter
 * stores a value only when it differs from the current one and then raises a change notification
 * under the property's name, so bound controls refresh. Setting Expires also recomputes
 * LicenseWarning from the days left until expiry. ToString supplies a display name, with a
 * placeholder when the name is blank.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Newtonsoft.Json;
using QuoteTemplateGenerator;
using SecCom;
using System.Net.NetworkInformation;

namespace Quoter.LoginWindow
{
    public class CompanyModel : ViewModelBase
    {
        string m_CompanyName;
        string m_Description;
        int m_CompanyID;
        string m_UniqueID;
        BitmapImage m_Logo;
        int m_OfflineProfileExpiryDays;
        DateTime m_Expires;
        string m_LicenseWarning;
        private EncodedParam _UserData;

        public string CompanyName
        {
            get { return m_CompanyName; }
            set
            {
                // Comparing first means that assigning the same value raises no notification,
                // which keeps bindings from refreshing for nothing.
                if (m_CompanyName != value)
                {
                    m_CompanyName = value;
                    OnPropertyChanged("CompanyName");
                }
            }
        }

        public string Description
        {
            get { return m_Description; }
            set
            {
                if (m_Description != value)
                {
                    m_Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public int CompanyID
        {
            get { return m_CompanyID; }
            set
            {
                if (m_CompanyID != value)
                {
                    m_CompanyID = value;
                    OnPropertyChanged("CompanyID");
                }
            }
        }

        public string UniqueID
        {
            get { return m_UniqueID; }
            set
            {
                if (m_UniqueID != value)
                {
                    m_UniqueID = value;
                    OnPropertyChanged("UniqueID");
                }
            }
        }

        public BitmapImage Logo
        {
            get { return m_Logo; }
            set
            {
                if (m_Logo != value)
                {
                    m_Logo = value;
                    OnPropertyChanged("Logo");
                }
            }
        }

        public int OfflineProfileExpiryDays
        {
            get { return m_OfflineProfileExpiryDays; }
            set
            {
                if (m_OfflineProfileExpiryDays != value)
                {
                    m_OfflineProfileExpiryDays = value;
                    OnPropertyChanged("OfflineProfileExpiryDays");
                }
            }
        }

        public DateTime Expires
        {
            get { return m_Expires; }
            set
            {
                if (m_Expires != value)
                {
                    m_Expires = value;
                    OnPropertyChanged("Expires");
                    // The warning is derived from Expires, so it is rebuilt here on every real
                    // change of the expiry date.
                    BuildWarning();
                }
            }
        }

        public string LicenseWarning
        {
            get { return m_LicenseWarning; }
            set
            {
                if (m_LicenseWarning != value)
                {
                    m_LicenseWarning = value;
                    OnPropertyChanged("LicenseWarning");
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, this one raises no change notification, so bound controls
        /// do not see a new value.
        /// </summary>
        public EncodedParam UserData { get => _UserData; set => _UserData = value; }

        internal void BuildWarning()
        {
            // TimeSpan.Days truncates toward zero. For example, 29 days 23 hours left gives 29,
            // and 12 hours past expiry gives 0, which is reported as "expires today".
            int daysToExpire = Expires.Subtract(DateTime.Now).Days;
            // From 1 to 29 days left, a countdown is shown. At 30 or more days no branch matches,
            // and LicenseWarning keeps whatever text it held before.
            if (daysToExpire < 30 && daysToExpire > 0)
                LicenseWarning = String.Format("Company license expires in {0} days", daysToExpire);
            else if (daysToExpire < 0)
                LicenseWarning = String.Format("Company license expired {0} days ago", Math.Abs(daysToExpire));
            else if (daysToExpire == 0)
                LicenseWarning = "Company license expires today";
        }

        public override string ToString()
        {
            // A null, empty or whitespace-only name shows the placeholder text instead.
            return String.IsNullOrWhiteSpace(CompanyName) ? "{unknown company name}" : CompanyName;
        }

    }
}
