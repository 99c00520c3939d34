/*
 * Backs a window for maintaining price lists: viewing, adding, copying, deleting and saving them
 * along with which users and teams each one applies to. The window takes its view model from its
 * XAML resources and listens for two events: a new row to select and edit, and a finished save
 * that closes the dialog. The view model wraps each cached list in a row view model and loads
 * access-control selections before adding the rows to the grid. Deletions are only queued until
 * Save. Save checks date rules on the UI thread, then writes to every sync target on a background
 * thread, updates the shared cache, assigns users and teams and writes an audit entry.
 */
using SytaBex.ClientAPI;
using SytaBex.Models;
using Quoter.Extensions;
using Quoter.Integration.ServerSync;
using Quoter.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Unity;

namespace Quoter.PriceListUI
{
    public partial class PriceListMaintenance : RadWindow
    {
        public PriceListMaintenance()
        {
            InitializeComponent();
            // The view model is created by the XAML resource keyed "ViewModel", so it only exists
            // after InitializeComponent has run.
            var vm = this.Resources["ViewModel"] as PriceListMaintenanceViewModel;
            vm!.SaveSuccess += new EventHandler(OnSaveSuccess);
            vm!.NewListAdded += new EventHandler<PriceListMaintenanceViewModel.NewItemEventArgs>(OnNewItemAdded);
        }

        // A new item was added to the grid
        private void OnNewItemAdded(object? sender, PriceListMaintenanceViewModel.NewItemEventArgs e)
        {
            // Without a layout pass the grid may not yet hold the row that was just added to the
            // collection, and the lookup below would find nothing.
            this.UpdateLayout(); // Force layout update to make sure the new item is rendered
            // The grid's rows are the list view models, so the row is the one holding the new list.
            var newRow = radGrid.Items.OfType<PriceListItemViewModel>().FirstOrDefault(p => p.PriceList == e.NewItem);
            // Rows are matched by the list object reference. If no row holds it, IndexOf returns
            // -1 and the selection and edit are skipped.
            var rowIndex = radGrid.Items.IndexOf(newRow);
            if (rowIndex != -1)
            {
                // Ensure the grid is focused and the new row is visible
                radGrid.IsSynchronizedWithCurrentItem = true;
                radGrid.SelectedItem = newRow;

                // BeginEdit acts on the grid's current row, so the new row is first made current
                // by synchronizing it and selecting it.
                radGrid.BeginEdit(); // Switch to edit mode for the new row
            }
        }

        // Save was complete, close the window
        private void OnSaveSuccess(object? sender, EventArgs e)
        {
            // SaveToServer raises SaveSuccess from a thread-pool thread, so closing the window is
            // marshalled onto the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                CloseWindowSuccess();
            }));
        }

        private void CloseWindowSuccess()
        {
            // Setting DialogResult to true lets the caller of ShowDialog tell a successful save
            // apart from a cancel.
            this.DialogResult = true;
            this.Close();
        }
    }

    public class PriceListMaintenanceViewModel : ViewModel
    {
        public event EventHandler? SaveSuccess;
        internal event EventHandler<NewItemEventArgs>? NewListAdded;
        
        /// <summary>
        /// Carries the raw list that was just added or copied so the window can find the grid row
        /// that wraps it.
        /// </summary>
        internal class NewItemEventArgs(qtPriceList newList) : EventArgs
        {
            internal qtPriceList NewItem { get; set; } = newList;
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Rows bound to the grid; each wraps one list and its access-control selection.
        /// </summary>
        private ObservableCollection<PriceListItemViewModel> m_PriceLists;
        private string m_StatusText;

        private bool m_InterfaceEnabled=true;

        private Telerik.Windows.Controls.DelegateCommand m_SaveCommand = null;
        private Telerik.Windows.Controls.DelegateCommand m_AddCommand = null;
        private Telerik.Windows.Controls.DelegateCommand m_DeleteCommand = null;
        private Telerik.Windows.Controls.DelegateCommand m_CopyCommand = null;

        /// <summary>
        /// Lists the user removed from the grid. They remain in the shared cache and on the sync
        /// targets until SaveToServer deletes them.
        /// </summary>
        internal List<qtPriceList> DeletedLists { get; }
        /// <summary>
        /// LIST OF HOURLY RATE SETS
        /// </summary>
        public ObservableCollection<PriceListItemViewModel> PriceLists
        {
            get => m_PriceLists;
            set => SetValue(ref m_PriceLists, value);
        }

        public string StatusText
        {
            get
            {
                return m_StatusText;
            }
            set
            {
                if (m_StatusText != value)
                {
                    m_StatusText = value;
                    this.OnPropertyChanged("StatusText");
                }
            }
        }

        /// <summary>
        /// Set to false while SaveToServer runs and back to true when it finishes, whether or not
        /// it succeeds.
        /// </summary>
        public bool InterfaceEnabled
        {
            get
            {
                return m_InterfaceEnabled;
            }
            set
            {
                if (m_InterfaceEnabled != value)
                {
                    m_InterfaceEnabled = value;
                    this.OnPropertyChanged("InterfaceEnabled");
                }
            }
        }

        private ObservableCollection<UserTeamLink> m_AvailableUsersAndTeams;
        /// <summary>
        /// LIST OF USERS AND TEAMS
        /// </summary>
        public ObservableCollection<UserTeamLink> AvailableUsersAndTeams
        {
            get => m_AvailableUsersAndTeams;
            set => SetValue(ref m_AvailableUsersAndTeams, value);
        }

        public PriceListMaintenanceViewModel() 
        {
            PriceLists = [];
            DeletedLists = [];

            // Don't load data from the server if in design mode
            if (!this.InDesignMode())
            {
                // The task is not awaited. Errors from the access-control load are caught inside
                // LoadAvailableTeamsAndUsersAsync, so the rows are still added when that load
                // fails.
                LoadPriceListsAsync(); // Fire and forget
            }
            else
            {
                // In the designer, sample data fills the grid instead of calling the server.
                var temp = qtPriceList.LoadSample();
                foreach (var item in temp)
                {
                    PriceLists.Add(new PriceListItemViewModel() { PriceList = item });
                }
            }

        }

        private async Task LoadPriceListsAsync()
        {
            // Load all price lists from cache
            qtPriceLists cacheList = Global.Package!.PriceLists;
            // Rows are gathered in a local list and added in one step only after their access
            // control is loaded, so the grid never shows a row without its user and team
            // selection.
            List<PriceListItemViewModel> listToAdd = new();
            foreach (qtPriceList item in cacheList)
            {
                // Wrap a view model around the raw object
                listToAdd.Add(new PriceListItemViewModel() { PriceList = item });
            }

            // Add access controls and load them from the server
            await LoadAvailableTeamsAndUsersAsync(listToAdd);

            // Load the final list
            PriceLists.AddRange(listToAdd);
        }

        // Make sure things pass all the rules
        private void CheckRules()
        {
            // Make sure there are at least one price lists
            if (PriceLists.Count == 0)
            {
                // Rules are checked in order and the first failure throws, so only one message
                // reaches StatusText at a time.
                throw new RuleCheckException("You need to have at least one price list.");
            }

            foreach (PriceListItemViewModel pv in PriceLists)
            {
                if (pv.PriceList.ValidFrom > pv.PriceList.ValidTo)
                {
                    throw new RuleCheckException(pv.PriceList.Name + "'s start date is greater than it's end date.");
                }
            }

            // Determine the minimum and maximum date across all price lists so we can search for gaps
            DateTime minDate = PriceLists.Min(p => p.PriceList.ValidFrom);
            // Overlapping lists are allowed. Only days that no list covers are rejected.
            DateTime maxDate = PriceLists.Max(p => p.PriceList.ValidTo);
            
            // Iterate over each date in the range
            for (DateTime date = minDate; date <= maxDate; date = date.AddDays(1))
            {
                // The walk goes one day at a time from the earliest start to the latest end. Each
                // list's range is widened to whole days so the time of day cannot cause a gap.
                // Example: A covers 1–31 Jan and B starts 2 Feb, so 1 Feb matches neither and is
                // reported. The cost grows with days × lists.
                bool foundDateInRange = false;
                
                foreach (PriceListItemViewModel pv in PriceLists)
                {
                    if (date >= pv.PriceList.ValidFrom.BeginningOfDay() && date <= pv.PriceList.ValidTo.EndOfDay())
                    {
                        foundDateInRange = true;
                        break; // Found a match for this date, no need to check further lists
                    }
                }
                
                if (!foundDateInRange)
                {
                    throw new RuleCheckException($"There is a gap in the prices list date ranges at {date.ToShortDateString()}");
                }
            }
        }

        private async Task LoadAvailableTeamsAndUsersAsync(List<PriceListItemViewModel> list)
        {
            try
            {
                // First attaches the set of selectable users and teams to every row, then applies
                // each list's current assignments.
                AccessControlService accessControlService = Global.Container.Resolve<AccessControlService>();
                await accessControlService.PopulateAccessControlForItemsAsync(list, (p) => p.AccessControl);

                foreach (PriceListItemViewModel priceList in list)
                {
                    IEnumerable<PriceListUser> userTeamLinks = await Global.APIClient.PriceLists.GetUsers(priceList.PriceList.idPriceList);
                    if (userTeamLinks != null && userTeamLinks.Any())
                    {
                        // One link can carry a user, a team or both, so the user IDs and team IDs
                        // are pulled out separately. Lists with no links keep an empty selection.
                        int[] usersAssigned = userTeamLinks.Where(u => u.fidUser.HasValue).Select(u => u.fidUser!.Value).ToArray();
                        int[] teamsAssigned = userTeamLinks.Where(u => u.fidTeam.HasValue).Select(u => u.fidTeam!.Value).ToArray();
                        priceList.AccessControl.ApplySelection(usersAssigned, teamsAssigned);
                    }
                }
            }
            catch (Exception ex)
            {
                // The first failure stops the loop, so later lists keep no selection. The message
                // box is marshalled to the UI thread because this can run off it.
                Logger.Error(ex, "Error loading available teams and users for price list maintenance.");
                // Show the error to the user
                Application.Current.Dispatcher.Invoke(() =>
                {
                    System.Windows.MessageBox.Show("An error occurred while loading available teams and users: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }


        private async Task SaveToServer()
        {
            // Runs on a thread-pool thread (started by Task.Run), which is why changes to the
            // shared cache go through the dispatcher.
            StatusText = "Saving price lists to server, please wait...";
            InterfaceEnabled = false;

            try
            {
                // Get selected sync target(s)
                IServerSync[] syncs = ServerSyncFactory.GetSyncs();

                // Delete lists that are marked for deletion
                foreach (var list in DeletedLists)
                {
                    foreach (var sync in syncs)
                    {
                        // Each queued deletion is sent to every sync target before it is removed
                        // from the cache. An exception here ends the whole save and its message
                        // goes to StatusText.
                        list.Delete(sync);
                    }

                    // Remove from cache
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Global.Package!.PriceLists.Remove(list);
                    }));
                }

                // Save any changed price lists (and their children)
                List<PriceListItemViewModel> listToSave = PriceLists.Where(p => p.PriceList.IsDirty).ToList();
                foreach (PriceListItemViewModel list in listToSave)
                {
                    // Save the price list
                    foreach (var sync in syncs)
                    {
                        list.PriceList.Save(sync);
                    }

                    // Add/update into cache
                    if (!Global.Package!.PriceLists.Contains(list.PriceList))
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            Global.Package!.PriceLists.Add(list.PriceList);
                        }));

                    // Next, save the children in order to match the id of the parent
                    var dirtyPrices = list.PriceList.Prices.Where(plp => plp.IsDirty).ToList();
                    foreach (var sync in syncs)
                    {
                        // Dirty prices are written after their parent list has been saved to every
                        // target.
                        sync.SaveRecords(dirtyPrices);
                    }
                }

                // If we made it to the end without an exception, fire the success event
                SaveSuccess?.Invoke(this, null!);
                
                // Update user and team access for price lists via API
                foreach (var list in PriceLists)
                {
                    try
                    {
                        var users = list.AccessControl.GetSelectedUserIDs();
                        var teams = list.AccessControl.GetSelectedTeamIDs();
                        List<PriceListUser> appliedList = new List<PriceListUser>();
                        foreach (var user in users)
                        {
                            // Each link row carries either a user or a team, never both.
                            appliedList.Add(new PriceListUser() { fidPriceList = list.PriceList.ID, fidUser = user });
                        }
                        foreach (var team in teams)
                        {
                            appliedList.Add(new PriceListUser() { fidPriceList = list.PriceList.ID, fidTeam = team });
                        }

                        // The applied list holds the full current selection for the list.
                        await Global.APIClient.PriceLists.AssignUsersToPriceList(list.PriceList.ID, appliedList);
                    }
                    catch (Exception ex)
                    {
                        string message = $"Error assigning users/teams to price list {list.PriceList.Name}: {ex.Message}";
                        Logger.Error(ex, message);
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            System.Windows.MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
                    }
                }


                // Write to the audit log
                int changeCount = listToSave.Count + DeletedLists.Count;
                Global.Session.WriteAudit(new AuditLog()
                {
                    ActionType = AuditLog.AuditActionType.PriceListUpdate,
                    Description = $"Price List Maintenance: {changeCount} price lists changed"
                });

                // Tell the ribbon to reload the price lists cache
                Application.Current.Dispatcher.Invoke(new Action(() => Global.RaisePriceListChanged()));
            }
            catch (Exception ex)
            {
                // Any failure in the deletes, list saves or audit ends the save here. Steps
                // already sent to the targets are not undone.
                StatusText = ex.Message;
            }

            InterfaceEnabled = true;
        }

        public DelegateCommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null) m_SaveCommand = new DelegateCommand(SaveCommand_Execute);
                return m_SaveCommand;
            }
        }

        private void SaveCommand_Execute(object commandParameter)
        {
            try
            {
                // Perform final rule checks
                CheckRules();

                // Initiate the server-sync.  It will fire an event upon success.
                _ = Task.Run(SaveToServer); // Fire and forget
            }
            catch (RuleCheckException ex)
            {
                // Rule failures carry a message meant for the user, so it is shown as is. Any
                // other exception gets a generic text.
                StatusText = ex.Message;
            }
            catch (Exception)
            {
                StatusText = "An error occurred checking the price list rules";
            }
        }

        public DelegateCommand AddCommand
        {
            get
            {
                if (m_AddCommand == null) m_AddCommand = new DelegateCommand(AddCommand_Execute);
                return m_AddCommand;
            }
        }

        private void AddCommand_Execute(object commandParameter)
        {
            // The new list starts the day after the latest end date. Example: the latest list ends
            // 30 Jun, so the new one runs 1 Jul to 1 Jan. With no lists it starts one month before
            // now.
            DateTime latestDate = PriceLists.Count > 0 ? PriceLists.Max(p => p.PriceList.ValidTo).AddDays(1) : DateTime.Now.AddMonths(-1);
            var priceList = new qtPriceList()
            {
                Name = "New Price List",
                ValidFrom = latestDate,
                ValidTo = latestDate.AddMonths(6)
            };
            if (PriceLists.Count > 0)
            {
                // Special-case here - Use the existing one with the latest end date as our base
                var lastOne = PriceLists.OrderBy(p => p.PriceList.ValidTo).Last();
                priceList.CopyFrom(lastOne.PriceList);
            }

            PriceLists.Add(new PriceListItemViewModel() { PriceList = priceList });
            // The window handles this by selecting the new row and putting it into edit mode.
            NewListAdded?.Invoke(this, new NewItemEventArgs(priceList));
        }


        public DelegateCommand DeleteCommand
        {
            get
            {
                if (m_DeleteCommand == null) m_DeleteCommand = new DelegateCommand(DeleteCommand_Execute);
                return m_DeleteCommand;
            }
        }

        private void DeleteCommand_Execute(object commandParameter)
        {
            // The parameter must be the row view model; anything else is ignored.
            if (commandParameter is PriceListItemViewModel listItem)
            {
                string warning = "Warning: This will remove this price list and all configured prices for it. Are you sure you want to delete it?";
                var result = System.Windows.MessageBox.Show(warning, "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {
                    PriceLists.Remove(listItem);
                    // The list is only queued here. SaveToServer deletes it from the targets and
                    // the cache.
                    DeletedLists.Add(listItem.PriceList);
                }
            }
        }

        public DelegateCommand CopyCommand
        {
            get
            {
                if (m_CopyCommand == null) m_CopyCommand = new DelegateCommand(CopyCommand_Execute);
                return m_CopyCommand;
            }
        }

        private void CopyCommand_Execute(object commandParameter)
        {
            if (commandParameter is PriceListItemViewModel listItem)
            {
                qtPriceList priceList = new();
                priceList.CopyFrom(listItem.PriceList);
                priceList.Name = $"Copy of {listItem.PriceList.Name}";

                // The copy starts the day after the source ends and covers two days. Example: the
                // source ends 31 Mar, so the copy runs 1–2 Apr.
                priceList.ValidFrom = listItem.PriceList.ValidTo.AddDays(1);
                priceList.ValidTo = listItem.PriceList.ValidTo.AddDays(2);

                // Create the universal view model, and give it to the service to allow instantiation
                PriceListItemViewModel newItem = new() { PriceList = priceList };
                AccessControlService accessService = Global.Container.Resolve<AccessControlService>();
                // Access control for the copy is filled in the background and not awaited, so the
                // row can appear before its user and team choices are loaded.
                _ = Task.Run(async () =>
                {
                    await accessService.PopulateAccessControlForItemsAsync([newItem], (t) => t.AccessControl).ConfigureAwait(false);
                }); // Fire and forget

                // Inserted straight after its source row rather than at the end.
                PriceLists.Insert(PriceLists.IndexOf(listItem)+1, newItem);
                NewListAdded?.Invoke(this, new NewItemEventArgs(priceList));
            }
        }

        /// <summary>
        /// Lets SaveCommand_Execute tell rule failures, whose messages go straight to StatusText,
        /// apart from unexpected errors.
        /// </summary>
        internal class RuleCheckException(string message) : Exception(message)
        { }
    }
}
