/*
 * Provides the license panel and its data object. LicenseInfo lets only super admins change a
 * company's license expiry date or maximum user count, after an OK/Cancel confirmation; OK sends
 * the updated LicenseInfoData to the server, and Cancel puts the control back to the stored value.
 * LicenseInfoData holds the license figures filled in by the company download and raises property
 * change notifications for binding. Its read-only display properties, RemainingTime and the two
 * GridLength widths, are computed from the stored fields and refresh only when their own setters
 * are called.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Quoter.Extensions;


namespace Quoter.CompanyAdmin
{
    /// <summary>
    /// Interaction logic for LicenseInfo.xaml
    /// </summary>
    public partial class LicenseInfo : UserControl
    {
        public LicenseInfo()
        {
            InitializeComponent();
        }

        void datepickerExpiry_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (Global.User.SuperAdmin == true)
            {
                // Requiring both added and removed items skips the first selection, which has
                // nothing to remove, so loading a date does not prompt.
                if (e.AddedItems.Count > 0 && e.RemovedItems.Count > 0)
                {
                    LicenseInfoData data = this.datepickerExpiry.DataContext as LicenseInfoData;
                    DateTime newdate = e.AddedItems[0].SafeToDateTime().EndOfDay();

                    // The dates are compared after EndOfDay on both sides; CompanyID 0 marks a
                    // company without downloaded license data, and it is never updated.
                    if (data.Expires.EndOfDay() != newdate.EndOfDay() && data.CompanyID != 0)
                    {
                        if (MessageBox.Show(string.Format("Change license expiry to {0}?", newdate), "Change License?", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                        {
                            data.Expires = newdate;
                            Global.Session.UpdateLicense(data);
                        }
                        else
                        {
                            // On Cancel the picker is reset to the stored expiry, so the view
                            // matches the data again.
                            this.datepickerExpiry.SelectedDate = data.Expires;
                        }
                    }
                }
            }
        }

        void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Global.User.SuperAdmin == true)
            {
                ComboBox combo = sender as ComboBox;
                LicenseInfoData data = combo.DataContext as LicenseInfoData;

                // The typed text must convert to a nonzero number that differs from MaxUsers; text
                // that converts to 0 is ignored and no prompt appears.
                if (data.MaxUsers != combo.Text.SafeToInt32() && combo.Text.SafeToInt32() != 0 && data.CompanyID != 0)
                {
                    if (MessageBox.Show(string.Format("Change to a max of {0} users?", combo.Text), "Change License?", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        data.MaxUsers = combo.Text.SafeToInt32();
                        Global.Session.UpdateLicense(data);
                    }
                    else
                    {
                        // On Cancel the box text is restored to the stored MaxUsers.
                        combo.Text = data.MaxUsers.ToString();
                    }
                }
            }
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            LicenseInfoData data = combo.DataContext as LicenseInfoData;
            // The combo's text is set from MaxUsers by this handler when the control loads.
            if (data != null)
                combo.Text = data.MaxUsers.ToString();
        }
    }

    /// <summary>
    /// UI Data Structure to hold current license status - as retrieved from the GetFullCompanyStructure Server call.
    /// </summary>
    public class LicenseInfoData : INotifyPropertyChanged
    {
        int m_Status;                       // enum LicenseStatus from the WCF interface
        int m_CurrentUsers;                 // number of currently logged in users (shared)
        int m_MaxUsers;                     // max concurrent, shared users per company licence
        int m_CurrentPremiumUsers;          // number of currently logged in users (premium)
        int m_MaxPremiumUsers;              // max concurrent, premium users per company licence
        DateTime m_Expires;                 // datetime of expiry of subscription

        int m_CompanyID;			// The company we're talking about

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is copied to a local before the null check, so a listener unsubscribing
        /// between the check and the call cannot cause a null call.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public int Status
        {
            get { return m_Status; }
            set { m_Status = value; OnPropertyChanged("Status"); }
        }
        public int CurrentUsers
        {
            get { return m_CurrentUsers; }
            set { m_CurrentUsers = value; OnPropertyChanged("CurrentUsers"); }
        }
        public int MaxUsers
        {
            get { return m_MaxUsers; }
            set { m_MaxUsers = value; OnPropertyChanged("MaxUsers"); }
        }
        public int CurrentPremiumUsers
        {
            get { return m_CurrentPremiumUsers; }
            set { m_CurrentPremiumUsers = value; OnPropertyChanged("CurrentPremiumUsers"); }
        }

        public int MaxPremiumUsers
        {
            get { return m_MaxPremiumUsers; }
            set { m_MaxPremiumUsers = value; OnPropertyChanged("MaxPremiumUsers"); }
        }

        public DateTime Expires
        {
            get { return m_Expires; }
            set { m_Expires = value; OnPropertyChanged("Expires"); }
        }

        public string RemainingTime
        {
            get { return GetRemainingTimeString(); }
            // The setter ignores its value and only raises the notification, so setting any value
            // makes bindings read the computed text again.
            set { OnPropertyChanged("RemainingTime"); }
        }

        public GridLength UsedWidth
        {
            // Star sizing splits the bar by proportion: CurrentUsers 3 and MaxUsers 10 give 3*
            // used and 7* remaining, so 30% and 70% of the width.
            get { return new GridLength(CurrentUsers, GridUnitType.Star); }
            set { OnPropertyChanged("UsedWidth"); }
        }

        public GridLength RemainingWidth
        {
            get { return new GridLength(m_MaxUsers - m_CurrentUsers, GridUnitType.Star); }
            set { OnPropertyChanged("RemainingWidth"); }
        }

        public int CompanyID
        {
            get { return m_CompanyID; }
            set { m_CompanyID = value; OnPropertyChanged("CompanyID"); }
        }

        /// <summary>
        /// Plain auto-property; unlike the others, it raises no change notification.
        /// </summary>
        public string CompanyUniqueId { get; set; }

        string GetRemainingTimeString()
        {
            TimeSpan dur = (m_Expires - DateTime.Now);
            string rem = string.Empty;
            // Months are Days divided by 30 with integer division: 75 days gives "expires in 2
            // months" and 45 days gives "1 months".
            if (dur.Days > 30)
            {
                rem = string.Format("License expires in {0} months", (dur.Days / 30));
            }
            else if (dur.Days > 0)
            {
                rem = string.Format("License expires in {0} days", dur.Days);
            }
            else if (dur.Days < -30)
            {
                // Integer division truncates toward zero, so -45 days gives -1 and then "expired 1
                // months ago".
                rem = string.Format("License expired {0} months ago", Math.Abs(dur.Days / 30));
            }
            else if (dur.Days < 0)
            {
                rem = string.Format("License expired {0} days ago", Math.Abs(dur.Days));
            }
            else if (dur.Days == 0)
            {
                rem = "License expires today";
            }
            // The expiry date in short date format is always added, e.g. "License expires in 12
            // days (date)".
            rem += " (" + m_Expires.ToShortDateString() + ")";

            return rem;
        }
    }
}
