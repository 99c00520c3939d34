/*
 * Backs the teams admin page by holding the teams, the users in no team, and the selected team. It
 * exposes save, add, remove and refresh commands, all disabled while a load or save runs. Refresh
 * and save share one sequence: remove every team (returning its members to the unallocated list),
 * rebuild the unallocated list from all users, then load teams and pull their members out of it by
 * UserID. The order matters because team loading looks members up in the freshly loaded user list.
 * Drag-and-drop membership changes reach this class through each team's added events, which take
 * the user out of the unallocated list.
 */
using SytaBex.ClientAPI.Caches;
using SytaBex.Models;
using DataObjects.Web;
using Quoter.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Quoter.CompanyAdmin.Teams
{
    public class TeamsViewModel : ViewModel
    {
        private ObservableCollection<TeamViewModel> m_Teams = new ObservableCollection<TeamViewModel>();
        public ObservableCollection<TeamViewModel> Teams
        {
            get { return m_Teams; }
            set
            {
                if (m_Teams != value)
                {
                    m_Teams = value;
                    OnPropertyChanged("Teams");
                }
            }
        }

        private ObservableCollection<TeamMemberViewModel> m_UnallocatedUsers = new ObservableCollection<TeamMemberViewModel>();
        public ObservableCollection<TeamMemberViewModel> UnallocatedUsers
        {
            get { return m_UnallocatedUsers; }
            set
            {
                if (m_UnallocatedUsers != value)
                {
                    m_UnallocatedUsers = value;
                    OnPropertyChanged("UnallocatedUsers");
                }
            }
        }

        private TeamViewModel m_SelectedTeam;
        public TeamViewModel SelectedTeam
        {
            get { return m_SelectedTeam; }
            set
            {
                if (m_SelectedTeam != value)
                {
                    m_SelectedTeam = value;
                    OnPropertyChanged("SelectedTeam");
                }
            }
        }

        private bool m_BusyLoadingTeams;
        public bool BusyLoadingTeams
        {
            get { return m_BusyLoadingTeams; }
            set
            {
                if (m_BusyLoadingTeams != value)
                {
                    m_BusyLoadingTeams = value;
                    OnPropertyChanged("BusyLoadingTeams");
                }
            }
        }

        private bool m_BusyLoadingUsers;
        public bool BusyLoadingUsers
        {
            get { return m_BusyLoadingUsers; }
            set
            {
                if (m_BusyLoadingUsers != value)
                {
                    m_BusyLoadingUsers = value;
                    OnPropertyChanged("BusyLoadingUsers");
                }
            }
        }
        private bool m_BusySaving;
        public bool BusySaving
        {
            get { return m_BusySaving; }
            set { SetValue(ref m_BusySaving, value, nameof(BusySaving)); }
        }
        /// <summary>
        /// True while any of the three busy flags is set. Every command's CanExecute returns its
        /// negation, so no command can run during a load or save.
        /// </summary>
        internal bool IsBusy { get { return m_BusyLoadingTeams || m_BusyLoadingUsers || m_BusySaving; } }

        private DelegateCommand m_SaveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                // Each command is created on first access and then reused, so InvalidateCommands
                // re-queries the same instances the view is bound to.
                if (m_SaveCommand == null) m_SaveCommand = new DelegateCommand(SaveCommand_Execute, SaveCommand_CanExecute);
                return m_SaveCommand;
            }
        }
        private bool SaveCommand_CanExecute(object o) => !IsBusy;
        private void SaveCommand_Execute(object commandObject)
        {
            if (Teams.Count == 0)
            {
                // An empty Teams list must be confirmed first; both No and Cancel abort the save.
                if (MessageBox.Show("Are you sure you want to save an empty set of teams?", "No Teams", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            }
            // The save and reload run on a background task, and the busy flag with command
            // invalidation stops another command from starting meanwhile.
            Task.Factory.StartNew(async () =>
            {
                var nm = new NotificationMessage("Saving teams...");
                BusySaving = true;
                InvalidateCommands();

                try
                {
                    Global.Session.AddNotification(nm);
                    InvalidateCommands();
                    // Sends the current teams to the session; the lists are then rebuilt from the
                    // API below.
                    List<DataObjects.Web.Team> returnTeams = Global.Session.SaveTeams(Teams); 


                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // ToList takes a snapshot because RemoveTeam removes items from Teams, and
                        // changing an ObservableCollection while enumerating it throws.
                        foreach (var team in Teams.ToList())
                        {
                            RemoveTeam(team);
                        }
                    });
                    SelectedTeam = null;

                    // Users must be loaded before teams, because LoadTeams takes members out of
                    // UnallocatedUsers by UserID.
                    await LoadUnallocatedUserList();
                    await LoadTeams();

                    // The notification is removed only on success; on failure it stays, with the
                    // error detail set in the catch.
                    Global.Session.RemoveNotification(nm);
                }
                catch (System.Exception)
                {
                    nm.Detail = "An error occurred. Please try again or contact your administrator.";
                }
                finally
                {
                    BusySaving = false;
                    InvalidateCommands();
                }
            });
        }

        private DelegateCommand m_AddTeamCommand;
        public DelegateCommand AddTeamCommand
        {
            get
            {
                if (m_AddTeamCommand == null) m_AddTeamCommand = new DelegateCommand(AddTeamCommand_Execute, AddTeamCommand_CanExecute);
                return m_AddTeamCommand;
            }
        }
        private bool AddTeamCommand_CanExecute(object o) => !IsBusy;
        private void AddTeamCommand_Execute(object commandObject)
        {
            AddTeam(new TeamViewModel());
        }

        private DelegateCommand m_RemoveTeamCommand;
        public DelegateCommand RemoveTeamCommand
        {
            get
            {
                if (m_RemoveTeamCommand == null) m_RemoveTeamCommand = new DelegateCommand(RemoveTeamCommand_Execute, RemoveTeamCommand_CanExecute);
                return m_RemoveTeamCommand;
            }
        }
        private bool RemoveTeamCommand_CanExecute(object o) => !IsBusy;
        /// <summary>
        /// The command parameter must be a TeamViewModel; any other value is ignored.
        /// </summary>
        private void RemoveTeamCommand_Execute(object commandObject)
        {
            var team = commandObject as TeamViewModel;
            if (team != null)
            {
                RemoveTeam(team);
            }
        }

        private DelegateCommand m_RefreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                if (m_RefreshCommand == null) m_RefreshCommand = new DelegateCommand(RefreshCommand_Execute, RefreshCommand_CanExecute);
                return m_RefreshCommand;
            }
        }
        private bool RefreshCommand_CanExecute(object o) => !IsBusy;
        private void RefreshCommand_Execute(object commandObject)
        {
            Task.Run(Refresh);
        }

        public TeamsViewModel()
        {
            // Skips loading in the designer; at run time a refresh starts as soon as the view
            // model is constructed.
            if (!new FrameworkElement().IsInDesignMode())
            {
                Task.Run(Refresh);
            }
        }

        /// <summary>
        /// Busy flags change on background threads, so the CanExecute re-query is sent to the UI
        /// thread.
        /// </summary>
        private void InvalidateCommands()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                SaveCommand.InvalidateCanExecute();
                RefreshCommand.InvalidateCanExecute();
                AddTeamCommand.InvalidateCanExecute();
                RemoveTeamCommand.InvalidateCanExecute();
            });
        }

        /// <summary>
        /// Both loading flags stay set for the whole reload. An exception from clearing or loading
        /// leaves the notification visible with an error message, and the finally block clears the
        /// flags and re-enables the commands.
        /// </summary>
        private async Task Refresh()
        {
            await Task.Factory.StartNew(async () =>
            {
                BusyLoadingTeams = true;
                BusyLoadingUsers = true;

                InvalidateCommands();
                var nm = new NotificationMessage("Loading teams...");
                Global.Session.AddNotification(nm);

                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        foreach (var team in Teams.ToList())
                        {
                            RemoveTeam(team);
                        }
                    });
                    SelectedTeam = null;

                    await LoadUnallocatedUserList();
                    await LoadTeams();

                    Global.Session.RemoveNotification(nm);
                }
                catch (System.Exception)
                {
                    nm.Detail = "An error occurred loading the teams, please try again or contact your administrator";
                }
                finally
                {
                    BusyLoadingTeams = false;
                    BusyLoadingUsers = false;

                    InvalidateCommands();
                }
            });

        }

        /// <summary>
        /// Clears the list on the UI thread, then adds one TeamMemberViewModel per user returned by
        /// the API, named "FirstName Surname". Unwrap makes the awaited task finish only after the
        /// async lambda and its UI-thread additions have completed. If fetching users throws, the
        /// error is swallowed and the list stays empty.
        /// </summary>
        private async Task LoadUnallocatedUserList()
        {
            await Task.Factory.StartNew(async () =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    UnallocatedUsers.Clear();
                });

                try
                {
                    IEnumerable<UserBasic> allUsers = await Global.APIClient.Users.GetUsers(CacheOption.None);
                    await Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // Add all the users to the unallocated list as default
                        foreach (var u in allUsers)
                        {
                            UnallocatedUsers.Add(new TeamMemberViewModel()
                            {
                                Name = u.FirstName + " " + u.Surname,
                                Email = u.Email,
                                UserID = u.UserID
                            });
                        }
                    });
                }
                catch (System.Exception)
                {
                }

            }).Unwrap();
        }

        /// <summary>
        /// Builds one TeamViewModel per team returned by the API. For each member, the matching
        /// unallocated user object is reused, so that same object moves into the team. A member
        /// with no match gets a new view model holding only UserID and the supplied name, or "" if
        /// there is none.
        /// </summary>
        internal async Task LoadTeams()
        {
            var teamObjects = await Global.APIClient.Teams.Get();
            foreach (var teamObject in teamObjects)
            {
                var teamVm = new TeamViewModel
                {
                    TeamID = teamObject.idTeam,
                    TeamName = teamObject.TeamName,
                    TeamImage = HelperFunctions.ImageFromBytes(teamObject.Image),
                };

                try
                {
                    // A colour string that fails to convert to a Color is ignored, and the team
                    // keeps its default TeamColour.
                    teamVm.TeamColour = (Color)System.Windows.Media.ColorConverter.ConvertFromString(teamObject.Colour);
                }
                catch (Exception)
                {
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    AddTeam(teamVm);
                    foreach (var member in teamObject.Members)
                    {
                        // SingleOrDefault throws if two unallocated users share this UserID; no
                        // match gives null.
                        var u = UnallocatedUsers.SingleOrDefault(m => m.UserID == member.fidUser);
                        if (u == null)
                        {
                            u = new TeamMemberViewModel() { UserID = member.fidUser, Name = (member.UserName ?? "") };
                        }
                        u.AddsToTargets = member.AddsToTargets;
                        u.CanSeeCompany = member.CanSeeCompany;
                        // The server and view model names differ here: CanSeeTeam feeds
                        // CanSeeMembers, CanOpenQuotes feeds CanOpenTeamQuote, and
                        // RequiresApproval below feeds NeedsApproval.
                        u.CanSeeMembers = member.CanSeeTeam;
                        u.CanOpenTeamQuote = member.CanOpenQuotes;
                        u.AuthoriseQuotes = member.AuthoriseQuotes;
                        u.Leader = member.IsLeader;
                        u.NeedsApproval = member.RequiresApproval;
                        u.AuthoriseCompanyQuotes = member.AuthoriseCompanyQuotes;
                        // Permissions are copied from the server before the member is added, and
                        // ApplyDefaultSettings is not called, so the stored settings are kept as
                        // loaded.
                        if (member.IsLeader) teamVm.AddLeader(u); else teamVm.AddMember(u);
                    }
                });
            }
        }

        internal void AddTeam(TeamViewModel team)
        {
            // Subscribes before adding, so this view model hears the team's add events from the
            // start.
            SubscribeToTeamEvents(team);
            Teams.Add(team);
        }

        internal void RemoveTeam(TeamViewModel team)
        {
            // Unsubscribes first, so the removed team no longer changes UnallocatedUsers or
            // SelectedTeam. Its AllMembers are returned to the unallocated list before
            // team.Clear() runs.
            UnsubscribeFromTeamEvents(team);
            Teams.Remove(team);
            foreach (var user in team.AllMembers)
            {
                UnallocatedUsers.Add(user);
            }
            team.Clear();
        }

        private void SubscribeToTeamEvents(TeamViewModel team)
        {
            team.OnLeaderAdded += OnTeamLeaderAdded;
            team.OnMemberAdded += OnTeamMemberAdded;
        }

        private void UnsubscribeFromTeamEvents(TeamViewModel team)
        {
            team.OnLeaderAdded -= OnTeamLeaderAdded;
            team.OnMemberAdded -= OnTeamMemberAdded;
        }

        private void OnTeamMemberAdded(object? sender, TeamViewModel.TeamMemberEventArgs e)
        {
            // When a subscribed team reports an added member, that user leaves the unallocated
            // list and the team becomes the selected one. The leader handler below does the same.
            if (UnallocatedUsers.Contains(e.Member)) UnallocatedUsers.Remove(e.Member);
            SelectedTeam = sender as TeamViewModel;
        }

        private void OnTeamLeaderAdded(object? sender, TeamViewModel.TeamMemberEventArgs e)
        {
            if (UnallocatedUsers.Contains(e.Member)) UnallocatedUsers.Remove(e.Member);
            SelectedTeam = sender as TeamViewModel;
        }
    }
}
