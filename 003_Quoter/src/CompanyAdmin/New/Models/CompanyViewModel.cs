/*
 * Holds one company's editable details, its license and its users for binding in the company admin
 * UI, and tracks unsaved edits through IsDirty. The constructor that takes a CompanySelectionModel
 * copies the selection, clears the dirty flag those assignments raise, and starts a background
 * load of the user list. That load fetches the company structure from Global.Session and rebuilds
 * Users on the UI dispatcher, with LoadingUsers marking the work in progress. Commands add a blank
 * user, save the company details, reload users and attach an existing user by email. Saving a
 * single user happens in UserViewModel, which refers back here through CompanyContext.
 */
using DataObjects.Web;
using Microsoft.Win32;
using QuoteTemplateGenerator;
using Quoter.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

namespace Quoter.CompanyAdmin.New.Models
{
    /// <summary>
    /// ViewModel class that represents a company. This includes generic company data, users, and license information.
    /// </summary>
    public class CompanyViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// Both objects are created before any other setup, so bindings and the user load find them
        /// non-null.
        /// </summary>
        public CompanyViewModel()
        {
            Users = new ObservableCollection<UserViewModel>();
            License = new LicenseViewModel();
        }
        internal CompanyViewModel(CompanySelectionModel selection) : this()
        {
            CompanyName = selection.CompanyName;
            Logo = selection.Logo;
            UniqueID = selection.UniqueID;
            // The selection's LicenseViewModel is shared by reference, not copied, and is pointed
            // back at this company so its saves use this company's UniqueID.
            License = selection.License;
            License.CompanyContext = this;
            OfflineDays = selection.OfflineDays;
            // The setters above each set IsDirty to true; resetting it here means a freshly loaded
            // company starts with nothing to save.
            IsDirty = false;

            // Starts GetUsersTask as a background task, so Users fills after the constructor
            // returns; UniqueID must already be set because the load filters on it.
            Task.Factory.StartNew(GetUsersTask);
        }
        #endregion
        #region Properties
        /// <summary>
        /// Users that are associtaed with the company
        /// </summary>
        public ObservableCollection<UserViewModel> Users { get; set; }

        /// <summary>
        /// Licensing inforation for the company
        /// </summary>
        public LicenseViewModel License { get; set; }

        /// <summary>
        /// Company identifier
        /// </summary>
        public string UniqueID { get; set; }
        /// <summary>
        /// Numeric company ID number
        /// </summary>
        public int CompanyID { get; set; }

        string m_CompanyName;
        /// <summary>
        /// Setting a different name raises change notification and marks the company dirty;
        /// assigning the same value does nothing. Logo and OfflineDays follow the same pattern.
        /// </summary>
        public string CompanyName
        {
            get => m_CompanyName;
            set
            {
                if (m_CompanyName != value)
                {
                    m_CompanyName = value;
                    OnPropertyChanged(nameof(CompanyName));
                    IsDirty = true;
                }
            }
        }

        BitmapImage m_Logo;
        /// <summary>
        /// Compared by reference, so assigning a new BitmapImage marks the company dirty even if it
        /// shows the same picture.
        /// </summary>
        public BitmapImage Logo
        {
            get => m_Logo;
            set
            {
                if (m_Logo != value)
                {
                    m_Logo = value;
                    OnPropertyChanged(nameof(Logo));
                    IsDirty = true;
                }
            }
        }

        bool m_LoadingUsers;
        /// <summary>
        /// True indicates the company has started but not completed loading its user list
        /// </summary>
        public bool LoadingUsers
        {
            get => m_LoadingUsers;
            set
            {
                if (m_LoadingUsers != value)
                {
                    m_LoadingUsers = value;
                    OnPropertyChanged(nameof(LoadingUsers));
                }
            }
        }

        bool m_IsDirty = false;
        /// <summary>
        /// True indicates this class is dirty and requires saving
        /// </summary>
        public bool IsDirty
        {
            get => m_IsDirty;
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    OnPropertyChanged(nameof(IsDirty));
                }
            }
        }

        int m_OfflineDays;
        public int OfflineDays
        {
            get => m_OfflineDays;
            set
            {
                if (m_OfflineDays != value)
                {
                    m_OfflineDays = value;
                    OnPropertyChanged(nameof(OfflineDays));
                    IsDirty = true;
                }
            }
        }
        #endregion
        #region Commands

        DelegateCommand m_NewUserCommand = null;
        /// <summary>
        /// Create a new user
        /// </summary>
        public DelegateCommand NewUserCommand
        {
            get
            {
                if (m_NewUserCommand == null)
                    m_NewUserCommand = new DelegateCommand(new Action<object>(NewUserCommand_Execute));
                return m_NewUserCommand;
            }
        }
        /// <summary>
        /// The new row starts clean and flagged IsNew, so UserViewModel's save attaches it to this
        /// company after its first successful save.
        /// </summary>
        private void NewUserCommand_Execute(object commandParameter)
        {
            Users.Add(new UserViewModel()
            {
                UserData = new qtUser(),
                CompanyContext = this,
                IsDirty = false,
                IsNew = true
            });
        }

        DelegateCommand m_SaveCommand = null;
        /// <summary>
        /// Save changes to this company
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                    m_SaveCommand = new DelegateCommand(new Action<object>(SaveCommand_Execute));
                return m_SaveCommand;
            }
        }
        private void SaveCommand_Execute(object commandParameter)
        {
            //check validation. For a company, we'll simply make sure there is a valid name to save. Empty logos are allowed
            if (CompanyName.IsNullOrWhiteSpace())
            {
                MessageBox.Show("Please provide a company name.", "No Name", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // A zero result from UpdateCompanyDetails leaves IsDirty set, so the edits stay marked
            // as unsaved; any other value clears it.
            if (Global.Session.UpdateCompanyDetails(this) != 0)
            {
                IsDirty = false;
            }
        }

        DelegateCommand m_RefreshUsersCommand = null;
        /// <summary>
        /// Refresh the user list
        /// </summary>
        public DelegateCommand RefreshUsersCommand
        {
            get
            {
                if (m_RefreshUsersCommand == null)
                    m_RefreshUsersCommand = new DelegateCommand(new Action<object>(RefreshUsersCommand_Execute));
                return m_RefreshUsersCommand;
            }
        }
        private void RefreshUsersCommand_Execute(object commandParameter)
        {
            // Reloads in the background; GetUsersTask clears Users first, so the list is rebuilt
            // rather than merged.
            Task.Factory.StartNew(GetUsersTask);
        }

        DelegateCommand m_AttachUserCommand = null;
        /// <summary>
        /// Attach a singe existing user to this company
        /// </summary>
        public DelegateCommand AttachUserCommand
        {
            get
            {
                if (m_AttachUserCommand == null)
                    m_AttachUserCommand = new DelegateCommand(new Action<object>(AttachUserCommand_Execute));
                return m_AttachUserCommand;
            }
        }
        private void AttachUserCommand_Execute(object commandParameter)
        {
            // The dialog is owned by the window found from Global.TheMainWindow, so it opens over
            // it.
            AttachUserByEmail d = new AttachUserByEmail
            {
                Owner = Global.TheMainWindow.ParentOfType<Window>()
            };
            if (d.ShowDialog() == true)
            {
                string email = d.txtEmail.Text;
                // The company is identified by both CompanyID and UniqueID. Users is not updated
                // here; RefreshUsersCommand reloads it from the server.
                Global.Session.AttachUserToCompany(email, CompanyID, UniqueID);
            }
        }

        #endregion

        /// <summary>
        /// Runs off the UI thread: it fetches the structure synchronously, then sends every change
        /// to Users through the dispatcher, because a bound ObservableCollection must be changed on
        /// the UI thread. Any exception goes to RemoteLogTrace, and LoadingUsers is reset in
        /// finally, so the loading flag clears on every path.
        /// </summary>
        private void GetUsersTask()
        {
            try
            {
                LoadingUsers = true;
                // load the entire company structure, just for the user information within
                List<CompanyInfo> cl = Global.Session.GetFullCompanyStructure(false, true, true, UniqueID);
                // Cleared before the result is checked, so a null or empty answer leaves an empty
                // list rather than stale users.
                Application.Current.Dispatcher.Invoke(() => Users.Clear());

                if (cl != null && cl.Count > 0)
                {
                    // Only the first CompanyInfo in the list is read.
                    CompanyInfo entireCompany = cl[0];

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        foreach (var u in entireCompany.Users)
                        {
                            // Each user has its own try block, so a user that fails to copy is
                            // logged and skipped while the rest still load.
                            try
                            {
                                qtUser user = new qtUser();
                                // Copies the fetched user's properties into a new qtUser instance
                                // that the view model wraps.
                                u.CopyProperties(user, false);

                                UserViewModel uvm = new UserViewModel()
                                {
                                    UserData = user,
                                    CompanyContext = this,
                                };
                                // Set after construction so the row starts clean, with its
                                // SaveCommand disabled.
                                uvm.IsDirty = false;
                                Users.Add(uvm);
                            }
                            catch (Exception e)
                            {
                                Global.Session.RemoteLogTrace(e);
                            }
                        }
                    });
                }
            }
            catch (Exception e)
            {
                Global.Session.RemoteLogTrace(e);
            }
            finally
            {
                LoadingUsers = false;
            }
        }
    }
}
