/*
 * Holds a company's editable details, license data and observable user list for WPF data binding.
 * Each property setter stores the value in its private backing field and then raises
 * PropertyChanged through OnPropertyChanged, so bound views refresh. UniqueID raises the event
 * only when the value differs, and idCompany raises nothing.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Quoter.CompanyAdmin
{
    public class Company : INotifyPropertyChanged
    {
        private string m_CompanyName;
        private string m_Description;
        private BitmapImage m_Logo;
        private int m_OfflineProfileExpiryDays;
        /// <summary>
        /// Starts as an empty collection rather than null, so users can be added to a new Company
        /// at once. Replacing the collection through Users raises PropertyChanged, and additions or
        /// removals inside it are reported by the collection itself.
        /// </summary>
        private ObservableCollection<qtUser> m_Users = new ObservableCollection<qtUser>();
        private LicenseInfoData m_License;
        private string m_UniqueID;
        private int m_idCompany;

        public Company() { }

        public string CompanyName
        {
            get { return m_CompanyName; }
            set
            {
                m_CompanyName = value;
                this.OnPropertyChanged("CompanyName");
            }
        }
        public string Description
        {
            get { return m_Description; }
            set
            {
                m_Description = value;
                this.OnPropertyChanged("Description");
            }
        }

        public BitmapImage Logo
        {
            get { return m_Logo; }
            set
            {
                m_Logo = value;
                this.OnPropertyChanged("Logo");
            }
        }
        public int OfflineProfileExpiryDays
        {
            get { return m_OfflineProfileExpiryDays; }
            set
            {
                m_OfflineProfileExpiryDays = value;
                this.OnPropertyChanged("OfflineProfileExpiryDays");
            }
        }
        public ObservableCollection<qtUser> Users
        {
            get { return m_Users; }
            set
            {
                m_Users = value;
                this.OnPropertyChanged("Users");
            }
        }

        public LicenseInfoData License
        {
            get { return m_License; }
            set
            {
                m_License = value;
                this.OnPropertyChanged("License");
            }
        }

        public string UniqueID
        {
            get => m_UniqueID; 
            set
            {
                // Strings compare by value here, so assigning the same ID again skips the
                // notification.
                if (m_UniqueID != value)
                {
                    m_UniqueID = value;
                    this.OnPropertyChanged("UniqueID");
                }
            }
        }
        /// <summary>
        /// No change notification is raised, so a view bound to idCompany is not told when the
        /// value is reassigned.
        /// </summary>
        public int idCompany { get => m_idCompany; set => m_idCompany = value; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means that a subscriber removed between the
            // null check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
