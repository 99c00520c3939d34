/*
 * Exposes a company's license limits and expiry to the admin UI and writes each change straight to
 * the server instead of waiting for a save command. The setters for MaxUsers, MaxPremiumUsers and
 * Expires call SaveChanges, which asks the user to confirm, updates LicenseInfo and calls
 * Global.Session.UpdateLicense with the owning company's UniqueID. Loaded decides whether
 * confirmations apply: only the constructor that takes a CompanyLicenseInfo sets it. Until then,
 * SaveChanges accepts changes without prompting or saving. The expiry texts come from the whole
 * days between now and LicenseInfo.Expires.
 */
using DataObjects.Web;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using Telerik.Windows.Controls;

namespace Quoter.CompanyAdmin.New.Models
{
    public class LicenseViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// Leaves LicenseInfo null and Loaded false; LicenseInfo must be set before the expiry or
        /// limit properties are read.
        /// </summary>
        public LicenseViewModel()
        {
        }
        public LicenseViewModel(CompanyLicenseInfo info, CompanyViewModel context) : this()
        {
            LicenseInfo = info;
            Loaded = true;
            CompanyContext = context;
        }
        #endregion

        #region Properties

        public CompanyLicenseInfo LicenseInfo { get; set; }

        internal bool Loaded { get; set; }

        /// <summary>
        /// Save reads this company's UniqueID, so this must be set before any change is confirmed.
        /// </summary>
        internal CompanyViewModel CompanyContext { get; set; }

        /// <summary>
        /// Example: 5 days ahead gives "(in 5 days)", 3 days past gives "(3 days ago)", and 0 gives
        /// "(today)".
        /// </summary>
        public string LicenseDaysDescription
        {
            get
            {
                int days = DaysTilExpiry;
                string description = null;
                if (days > 0)
                    description = $"(in {days} days)";
                else if (days < 0)
                    description = $"({Math.Abs(days)} days ago)";
                else if (days == 0)
                    description = $"(today)";

                return description;
            }
        }


        /// <summary>
        /// More than 60 days gives OK, 1 to 60 gives EXPIRING, and 0 or less gives EXPIRED; e.g. 61
        /// gives OK, 60 gives EXPIRING and 0 gives EXPIRED.
        /// </summary>
        public string LicenseExpiryText
        {
            get
            {
                int days = DaysTilExpiry;
                if (days > 60) return "OK";
                if (days <= 0) return "EXPIRED";
                return "EXPIRING";
            }
        }

        /// <summary>
        /// TimeSpan.Days truncates toward zero, so 1 day 23 hours ahead counts as 1, and anything
        /// under a day on either side counts as 0.
        /// </summary>
        private int DaysTilExpiry => LicenseInfo.Expires.Subtract(DateTime.Now).Days;

        public DateTime Expires
        {
            get => LicenseInfo.Expires;
            set
            {
                // Only a confirmed and saved change updates the stored value and refreshes the two
                // derived expiry texts.
                if (LicenseInfo.Expires != value)
                {
                    if (SaveChanges(null, value, null))
                    {
                        LicenseInfo.Expires = value;
                        OnPropertyChanged(nameof(Expires));
                        OnPropertyChanged(nameof(LicenseExpiryText));
                        OnPropertyChanged(nameof(LicenseDaysDescription));
                    }

                }
            }
        }

        public int MaxUsers
        {
            get => LicenseInfo.MaxUsers;
            set
            {
                if (LicenseInfo.MaxUsers != value)
                {
                    // When the user confirms, SaveChanges already stores and saves the value.
                    if (SaveChanges(value, null, null))
                    {
                        LicenseInfo.MaxUsers = value;
                    }
                }
                // Raised even when nothing changed, so a control showing a declined value rereads
                // and shows the stored one.
                OnPropertyChanged(nameof(MaxUsers));
            }
        }

        public int MaxPremiumUsers
        {
            get => LicenseInfo.MaxPremiumUsers;
            set
            {
                if (LicenseInfo.MaxPremiumUsers != value)
                {
                    if (SaveChanges(null, null, value))
                    {
                        LicenseInfo.MaxPremiumUsers = value;
                    }
                }
                OnPropertyChanged(nameof(MaxPremiumUsers));
            }
        }
        /// <summary>
        /// Sends the whole LicenseInfo, so every field already set on it is saved together.
        /// </summary>
        private void Save() => Global.Session.UpdateLicense(LicenseInfo, CompanyContext.UniqueID);

        /// <summary>
        /// After the boolean has been set, provide the license with our desired changes (the Int / Date), and it will prompt the user to 'Are you sure?' If they are, it will save. If not, it will revert back to the original value.
        /// </summary>
        private bool SaveChanges(int? newMaxUsers, DateTime? newExpiry, int? newMaxPremiumUsers)
        {
            try
            {
                if (Loaded)
                {
                    // Each branch handles one argument. Every caller passes exactly one non-null
                    // value, so at most one prompt appears.
                    if (newMaxUsers != null)
                    {
                        if (MessageBox.Show($"Set max users to {newMaxUsers}?", "Change License", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            LicenseInfo.MaxUsers = newMaxUsers.Value;
                            Save();
                            return true;
                        }
                        else
                        {
                            // Assigning the unchanged stored value skips the save branch of the
                            // setter but still raises PropertyChanged, which resets the bound
                            // control.
                            MaxUsers = LicenseInfo.MaxUsers; // revert changes
                        }
                    }
                    if (newExpiry != null)
                    {
                        if (MessageBox.Show($"Set expiry date to {newExpiry:D}?", "Change License", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            LicenseInfo.Expires = newExpiry.Value;
                            Save();
                            return true;
                        }
                    }
                    if (newMaxPremiumUsers != null)
                    {
                        if (MessageBox.Show($"Set max premium users to {newMaxPremiumUsers}?", "Change License", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            LicenseInfo.MaxPremiumUsers = newMaxPremiumUsers.Value;
                            Save();
                            return true;
                        }
                        else
                        {
                            MaxPremiumUsers = LicenseInfo.MaxPremiumUsers; // revert changes
                        }
                    }
                }
                else
                {
                    // Before the license is loaded, changes are accepted as given, with no prompt
                    // and no server call.
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from UpdateLicense, is shown as a notification and
                // leads to a false result.
                Global.Session.AddNotification(new NotificationMessage("Unable to update company license", e.Message)).RemoveAfter(10);
            }

            return false;
        }
        #endregion
    }
}
