/*
 * Backs a user-security editing screen. Items holds one SecurityViewItem per user;
 * RefreshFromServer fills it and SaveChangesCommand sends changes back. Loading and saving run on
 * thread-pool tasks, while changes to Items are marshalled to the UI dispatcher. _loaded makes
 * RefreshFromServer a no-op until RefreshUsersCommand resets it. Saving sends only items marked
 * Dirty and reports progress through a session notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Quoter.Extensions;

namespace Quoter.Security
{
    /// <summary>
    /// Provides mechanism to get, and set, security or user security information
    /// </summary>
    public class SecuritySetupViewModel : ViewModel
    {
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { this.SetValue(ref _isLoading, value); }
        }


        public bool PremiumLicenseEnabled
        {
            get
            {
                // True only when the client, its session and PremiumEnabled are all present and
                // true; any null link gives false.
                return (Global.APIClient?.Session?.PremiumEnabled == true);
            }
        }

        /// <summary>
        /// Gets or sets the security setup's '_items'.
        /// </summary>
        /// <value>The '_items'.</value>
        ObservableCollection<SecurityViewItem> m_Items;
        public ObservableCollection<SecurityViewItem> Items
        {
            get
            {
                // Created on first read, so callers never see a null collection.
                if (m_Items == null) m_Items = new ObservableCollection<SecurityViewItem>();
                return m_Items;
            }
            set
            {
                if (m_Items != value)
                {
                    m_Items = value;
                    RaisePropertyChanged("Items");
                }
            }
        }
        bool _loaded = false;


        DelegateCommand m_SaveChangesCommand = null;

        /// <summary>
        /// Save changes back to database, if applicable
        /// </summary>
        /// <value>The save changes command.</value>
        public DelegateCommand SaveChangesCommand
        {
            get
            {
                if (m_SaveChangesCommand == null)
                    m_SaveChangesCommand = new DelegateCommand(SaveChangesExecute);
                return m_SaveChangesCommand;
            }
        }



        DelegateCommand m_RefreshUsersCommand = null;
        public DelegateCommand RefreshUsersCommand
        {
            get
            {
                if (m_RefreshUsersCommand == null)
                    m_RefreshUsersCommand = new DelegateCommand(RefreshUsersCommand_Execute);
                return m_RefreshUsersCommand;
            }
        }

        private void RefreshUsersCommand_Execute(object commandParameter)
        {
            // Clearing _loaded forces the next RefreshFromServer to reload. The returned task is
            // discarded, so the command returns before loading ends.
            _loaded = false;
            _ = RefreshFromServer();
        }


        private void SaveChangesExecute(object sender)
        {
            // Refuses to save when no user would keep ManageUsers rights, so the security screen
            // cannot be left without a manager.
            int adminCount = Items.Count(u => u.ManageUsers == true);
 
            if (adminCount == 0)
            {
                MessageBox.Show("There are no users who can manage users and security. Please make sure at least one user has rights to manage security.",
                    "Security Check",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // The dirty items are listed here on the UI thread, so an item that becomes dirty
                // while the save runs is neither sent nor cleared, and stays dirty for the next save.
                IEnumerable<SecurityViewItem> dirtyObjects = Items.Where(si => si.Dirty).ToList();
                IEnumerable<SecurityObject> objectsToSave = dirtyObjects.Select(si => { return (SecurityObject)si; });
                Task.Run(() =>
                {
                    var msg = Global.Session.AddNotification(new NotificationMessage("Security", "Saving security settings..."));
                    try
                    {

                        // Dirty flags are cleared only on success. On a false result or an
                        // exception the items stay dirty, so the next save resends them, and the
                        // message stays longer (15 against 5).
                        if (Global.Session.SaveSecurity(objectsToSave.ToList()))
                        {
                            foreach (SecurityViewItem item in dirtyObjects)
                            {
                                item.Dirty = false;
                            }
                            msg.Detail = "Security settings saved successfully; if you changed your own security settings, the changes will be applied on your next login.";
                            msg.RemoveAfter(5);
                        }
                        else
                        {
                            msg.Detail = "Error saving security settings. Please try again.";
                            msg.RemoveAfter(15);
                        }
                    }
                    catch (Exception ex)
                    {
                        msg.Detail = "Error saving security settings: " + ex.Message;
                        msg.RemoveAfter(15);
                    }
                });
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecuritySetupViewModel"/> class.
        /// </summary>
        public SecuritySetupViewModel()
        {
            // Sample rows appear only in a designer; at run time Items stays empty until
            // RefreshFromServer runs.
            if (this.InDesignMode())
            {
                // dev data
                Items.Add(new SecurityViewItem(22, "test1@test.com") { Name = "Test 1" });
                Items.Add(new SecurityViewItem(23, "test2@test.com") { Name = "Test 2" });
                Items.Add(new SecurityViewItem(24, "test3@test.com") { Name = "Test 3" });
                Items.Add(new SecurityViewItem(25, "test4@test.com") { Name = "Test 4" });
                Items.Add(new SecurityViewItem(26, "test5@test.com") { Name = "Test 5" });

            }
        }

        /// <summary>
        /// Refreshes from server.
        /// </summary>
        internal async Task RefreshFromServer()
        {
            // Does nothing once a load has succeeded.
            if (!_loaded)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        IsLoading = true;
                        // Items feeds the grid, so it is changed on the UI thread.
                        Application.Current.Dispatcher.Invoke(() => Items.Clear());
                        // Item1 and Item2 are read as parallel lists: the security entry and the
                        // display name at the same index.
                        var resp = Global.Session.GetSecurity(0);
                        if (resp != null)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                for (int ix = 0; ix < resp.Item1.Count; ix++)
                                {
                                    Items.Add(new SecurityViewItem(resp.Item1[ix]) { Name = resp.Item2[ix] });
                                }
                            });
                        }
                        // Set even when the response is null. When an exception skips this line,
                        // _loaded stays false and the next call retries. IsLoading is reset in
                        // finally either way.
                        _loaded = true;
                    }
                    catch (Exception)
                    {
                        // SecurityRead false expects 401 exception from the server
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                });
            }
        }
    }

}
