/*
 * Holds the editable state of a target setup screen: a list of recurrence schedules and a list of
 * target rows, each for a user or a team, where a row may point at one schedule. Add and Edit open
 * the editor on a schedule and set CurrentEditSchedule, EditMode and m_sOriginalScheduleName.
 * Commit or Cancel then uses that state and closes the editor, so these calls must come in pairs.
 * Rows find their schedule by Name, which is why deleting and renaming a schedule also walks the
 * rows. Save sends every scheduled row and every schedule in one BulkCreate request, then copies
 * the ids the server returns back onto the local objects by matching TransferId.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using Telerik.Windows.Controls;

using SytaBex.Models;
using SytaBex.Models.Targets;


using SytaBex.ClientAPI.Exceptions;
using System.Threading.Tasks;

using System.Runtime.InteropServices;
using SytaBex.ClientAPI;
using System;

namespace Quoter.Targets.Setup
{
    public class TargetSetupViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Set from outside, by whatever binds the view's selection, and read only by
        /// AddScheduleToSelectedUsersCommand_Execute.
        /// </summary>
        private IEnumerable<TargetUserViewModel> m_SelectedUsers;
        private bool m_EditorIsOpen = false;
        /// <summary>
        /// Starts as New, and each Add or Edit command sets it again before the editor is used.
        /// </summary>
        private TargetSetupViewModel.ScheduleEditMode m_EditMode = ScheduleEditMode.New;
        private TargetRecurrenceSchedule m_CurrentEditSchedule = null;
        #endregion Fields

        #region Properties
        /// <summary>
        /// The setter compares references, so only assigning a different collection instance raises
        /// AvailableSchedules; adding or removing items is reported by the ObservableCollection
        /// itself.
        /// </summary>
        private ObservableCollection<TargetRecurrenceSchedule> m_AvailableSchedules = new ObservableCollection<TargetRecurrenceSchedule>();
        public ObservableCollection<TargetRecurrenceSchedule> AvailableSchedules
        {
            get { return m_AvailableSchedules; }
            set
            {
                if (m_AvailableSchedules != value)
                {
                    m_AvailableSchedules = value;
                    RaisePropertyChanged("AvailableSchedules");
                }
            }
        }

        private ObservableCollection<TargetUserViewModel> m_Users = new ObservableCollection<TargetUserViewModel>();
        public ObservableCollection<TargetUserViewModel> Users
        {
            get { return m_Users; }
            set
            {
                if (m_Users != value)
                {
                    m_Users = value;
                    RaisePropertyChanged("Users");
                }
            }
        }

        public IEnumerable<TargetUserViewModel> SelectedUsers
        {
            get
            {
                return m_SelectedUsers;
            }
            set
            {
                if (m_SelectedUsers != value)
                {
                    m_SelectedUsers = value;
                    RaisePropertyChanged("SelectedUsers");
                }
            }
        }

        public bool EditorIsOpen
        {
            get { return m_EditorIsOpen; }
            set
            {
                if (m_EditorIsOpen != value)
                {
                    m_EditorIsOpen = value;
                    RaisePropertyChanged("EditorIsOpen");
                }
            }
        }

        public TargetSetupViewModel.ScheduleEditMode EditMode
        {
            get
            {
                return m_EditMode;
            }
            set
            {
                if (m_EditMode != value)
                {
                    m_EditMode = value;
                    RaisePropertyChanged("EditMode");
                }
            }
        }

        /// <summary>
        /// The schedule object that is listed in AvailableSchedules and is being edited; Commit
        /// copies the edited values into it and Cancel either removes it or puts its old name back.
        /// </summary>
        public TargetRecurrenceSchedule CurrentEditSchedule
        {
            get
            {
                return m_CurrentEditSchedule;
            }
            set
            {
                if (m_CurrentEditSchedule != value)
                {
                    m_CurrentEditSchedule = value;
                    RaisePropertyChanged("CurrentEditSchedule");
                }
            }
        }
        #endregion Properties


        #region Commands

        DelegateCommand m_SaveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                    m_SaveCommand = new DelegateCommand(SaveCommand_Execute);
                return m_SaveCommand;
            }
        }
        /// <summary>
        /// The work runs on a thread-pool task, so the command returns at once and the outcome
        /// reaches the user only through the notification message.
        /// </summary>
        private void SaveCommand_Execute(object commandObject)
        {
            _ = Task.Run(async () =>
            {
                // Created before the try block so that the success path and every catch block can
                // update the same message.
                NotificationMessage savingM = Global.Session.AddNotification(new NotificationMessage("Saving Targets", "..."));

                try
                {
                    BulkCreate update = new BulkCreate();
                    update.UserTargets = new List<Target>();
                    update.TeamTargets = new List<Target>();
                    update.Schedules = new List<TargetSchedule>();
                    // Rows with no schedule are not sent; a row whose EntityType is Users goes
                    // into UserTargets with fidTeam null, and a row of any other type goes into
                    // TeamTargets with fidUser null.
                    foreach (TargetUserViewModel u in m_Users)
                    {
                        if (u.Schedule != null)
                        {
                            if (u.EntityType == EntityType.Users)
                            {
                                update.UserTargets.Add(new Target
                                {
                                    BasedOn = u.Schedule.TargetBasedOn,
                                    Bronze = u.Bronze,
                                    Gold = u.Gold,
                                    Platinum = u.Platinum,
                                    Silver = u.Silver,
                                    fidUser = u.UserID,
                                    fidTeam = null,
                                    fidTargetSchedule = u.Schedule.idTargetSchedule,
                                    idTargetUser = u.idTargetUser,
                                    ScheduleName = u.Schedule.Name,
                                    TransferId = u.TransferID
                                });
                            }
                            else
                            {
                                update.TeamTargets.Add(new Target
                                {
                                    BasedOn = u.Schedule.TargetBasedOn,
                                    Bronze = u.Bronze,
                                    Gold = u.Gold,
                                    Platinum = u.Platinum,
                                    Silver = u.Silver,
                                    fidUser = null,
                                    fidTargetSchedule = u.Schedule.idTargetSchedule,
                                    fidTeam = u.TeamID,
                                    idTargetUser = u.idTargetUser,
                                    ScheduleName = u.Schedule.Name,
                                    TransferId = u.TransferID
                                });
                            }

                        }
                    }

                    // Every listed schedule is sent, including any that no row uses.
                    foreach (TargetRecurrenceSchedule s in m_AvailableSchedules)
                    {
                        update.Schedules.Add(new TargetSchedule
                        {
                            BasedOn = s.TargetBasedOn,
                            idTargetSchedule = s.idTargetSchedule,
                            Name = s.Name,
                            Pattern = s.PatternString,
                            TransferId = s.TransferId
                        });
                    }
                    // The server's reply replaces the request object, so the loops below read the
                    // ids the server gave back.
                    update = await Global.APIClient.TargetSchedules.BulkCreate(update);

                    //update our local id's with any newly added entities ids...
                    foreach(TargetUserViewModel u in m_Users)
                    {
                        // TransferID is a GUID made for each row object, so it names the same row
                        // in both request and reply; UserTargets is searched first, then
                        // TeamTargets, and a row found in neither keeps its current idTargetUser.
                        Target t = update.UserTargets.FirstOrDefault(t => t.TransferId == u.TransferID);
                        if (t != null)
                        {
                            u.idTargetUser = t.idTargetUser;
                        }
                        else
                        {
                            t = update.TeamTargets.FirstOrDefault(t => t.TransferId == u.TransferID);
                            if (t != null)
                            {
                                u.idTargetUser = t.idTargetUser;
                            }
                        }
                    }
                    foreach (TargetRecurrenceSchedule s in m_AvailableSchedules)
                    {
                        // Schedules are matched the same way, by their own TransferId, so a newly
                        // created schedule picks up its server id.
                        TargetSchedule t = update.Schedules.FirstOrDefault(t => t.TransferId == s.TransferId);
                        if (t != null)
                        {
                            s.idTargetSchedule = t.idTargetSchedule;
                        }

                    }

                    savingM.Detail = "Saved successfully";
                    // The success message gets a shorter lifetime (4) than the error messages
                    // (10).
                    savingM.RemoveAfter(4);
                    
                }
                catch (NoAccessException nae)
                {
                    savingM.Detail = "You do not have access to save targets. Please contact your administrator.";
                    savingM.RemoveAfter(10);
                }
                catch (APICommunicationException ace)
                {
                    // The API's error text is read from the failed response asynchronously before
                    // it is shown.
                    string sError = await ace.GetResponseErrorMessageAsync();
                    savingM.Detail = "Error saving targets, please try again. Error: " + sError;
                    savingM.RemoveAfter(10);
                }
                catch (Exception err)
                {
                    savingM.Detail = "Error saving targets, please try again. Error: " + err.Message;
                    savingM.RemoveAfter(10);
                }
            });
        }

        
        /// <summary>
        /// Set by RefreshTargetInfoFromServer for the duration of a load.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { this.SetValue(ref _isLoading, value); }
        }
        /// <summary>
        /// RefreshTargetInfoFromServer does nothing while this is true; RefreshCommand clears it so
        /// that a refresh reloads.
        /// </summary>
        private bool _loaded = false;
        DelegateCommand m_DeleteScheduleCommand;
        public DelegateCommand DeleteScheduleCommand
        {
            get
            {
                if (m_DeleteScheduleCommand == null)
                    m_DeleteScheduleCommand = new DelegateCommand(DeleteScheduleCommand_Execute);
                return m_DeleteScheduleCommand;
            }
        }
        /// <summary>
        /// Asks the user to confirm, then removes every row whose schedule has the same Name,
        /// because rows hold their own schedule copies rather than this object. The matching rows
        /// are copied into a list first, since removing items from m_Users while the Where query is
        /// still enumerating it would throw.
        /// </summary>
        private void DeleteScheduleCommand_Execute(object commandObject)
        {
            var schedule = commandObject as TargetRecurrenceSchedule;
            if (schedule == null) return;
            if (MessageBox.Show("Are you sure you want to remove " + schedule.Name + "?", "Remove Target Schedule", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                return;
            string sName = schedule.Name;
            var assocUsers = new List<TargetUserViewModel>();
            var foundUsers = m_Users.Where(o => o.Schedule != null && o.Schedule.Name == sName);
            foreach(TargetUserViewModel u in foundUsers)
            {
                assocUsers.Add(u);
            }
            //first remove from these associated users...
            foreach (var u in assocUsers)
            {
                m_Users.Remove(u);
            }
            //now remove the schedule...
            m_AvailableSchedules.Remove(schedule);
        }

        DelegateCommand m_AddScheduleToSelectedUsersCommand;
        public DelegateCommand AddScheduleToSelectedUsersCommand
        {
            get
            {
                if (m_AddScheduleToSelectedUsersCommand == null)
                    m_AddScheduleToSelectedUsersCommand = new DelegateCommand(AddScheduleToSelectedUsersCommand_Execute);
                return m_AddScheduleToSelectedUsersCommand;
            }
        }
        /// <summary>
        /// Makes a new row for each selected row, with the same Name, Email, UserID, EntityType and
        /// TeamID and its own copy of the schedule, so later edits to one row's schedule object do
        /// not touch another row. The new rows start with zero tier values, and each gets its own
        /// fresh TransferID.
        /// </summary>
        private void AddScheduleToSelectedUsersCommand_Execute(object commandObject)
        {
            var schedule = commandObject as TargetRecurrenceSchedule;
            if (schedule == null) return;
            // SelectedUsers stays null until a user row has been picked; no selection adds nothing.
            if (SelectedUsers == null) return;
            // The copies are all built first and only then merged into m_Users, so m_Users does
            // not change while SelectedUsers is being enumerated.
            var newRows = new List<TargetUserViewModel>();
            if(SelectedUsers.Any())
            {
                foreach(TargetUserViewModel u in SelectedUsers)
                {
                    TargetUserViewModel? newItem = new TargetUserViewModel
                    {
                        Name = u.Name,
                        Email = u.Email,
                        UserID = u.UserID,
                        EntityType = u.EntityType,
                        TeamID = u.TeamID,
                        Schedule = new TargetRecurrenceSchedule(schedule.PatternString)
                        {
                            Name = schedule.Name,
                            TargetBasedOn = schedule.TargetBasedOn,
                            idTargetSchedule = schedule.idTargetSchedule
                        }
                    };
                    newRows.Add(newItem);
                }
            }
            // Example: m_Users holds R1 (user 5, schedule A) and R2 (user 5, no schedule), and
            // both are selected when schedule B is added. N1 replaces the empty R2, and N2 is then
            // dropped because user 5 already has a B row, which leaves R1 (A) and N1 (B).
            foreach(TargetUserViewModel item in newRows)
            {
                AddScheduleToList(item);
            }

        }

        DelegateCommand m_AddTargetScheduleCommand;
        public DelegateCommand AddTargetScheduleCommand
        {
            get
            {
                if (m_AddTargetScheduleCommand == null)
                    m_AddTargetScheduleCommand = new DelegateCommand(AddTargetScheduleCommand_Execute);
                return m_AddTargetScheduleCommand;
            }
        }

        /// <summary>
        /// The blank schedule goes into AvailableSchedules at once so the editor works on a listed
        /// item; Cancel in New mode takes it out again. Clearing the original name stops Commit
        /// from renaming any rows.
        /// </summary>
        private void AddTargetScheduleCommand_Execute(object commandObject)
        {
            m_sOriginalScheduleName = null;
            CurrentEditSchedule = new TargetRecurrenceSchedule();
            AvailableSchedules.Add(CurrentEditSchedule);
            EditorIsOpen = true;
            EditMode = ScheduleEditMode.New;
        }

        DelegateCommand m_EditScheduleCommand;
        public DelegateCommand EditScheduleCommand
        {
            get
            {
                if (m_EditScheduleCommand == null)
                    m_EditScheduleCommand = new DelegateCommand(EditScheduleCommand_Execute);
                return m_EditScheduleCommand;
            }
        }
        private string m_sOriginalScheduleName = null;
        /// <summary>
        /// Remembers the name before editing, so that Cancel can put it back and Commit can find
        /// the rows that still use the old name.
        /// </summary>
        private void EditScheduleCommand_Execute(object commandObject)
        {
            CurrentEditSchedule = commandObject as TargetRecurrenceSchedule;
            m_sOriginalScheduleName = CurrentEditSchedule.Name;
            EditorIsOpen = true;
            EditMode = ScheduleEditMode.Existing;
        }

        DelegateCommand m_RefreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                if (m_RefreshCommand == null)
                    m_RefreshCommand = new DelegateCommand(RefreshCommand_Execute);
                return m_RefreshCommand;
            }
        }
        /// <summary>
        /// Clearing _loaded is what lets the refresh run; the task is not awaited.
        /// </summary>
        private void RefreshCommand_Execute(object commandObject)
        {
            _loaded = false;
            Task.Run(RefreshTargetInfoFromServer);
        }
        
        DelegateCommand m_DeleteUserTargetCommand;
        public DelegateCommand DeleteUserTargetCommand
        {
            get
            {
                if (m_DeleteUserTargetCommand == null)
                    m_DeleteUserTargetCommand = new DelegateCommand(DeleteUserTargetCommand_Execute);
                return m_DeleteUserTargetCommand;
            }
        }
        
        /// <summary>
        /// After the row is removed, EnsureUserRow adds back a blank row with no schedule if no
        /// other row with the same UserID, Name and Email is left, so the user stays listed.
        /// </summary>
        private void DeleteUserTargetCommand_Execute(object commandObject)
        {
            TargetUserViewModel userVM = commandObject as TargetUserViewModel;
            if (userVM != null)
            {
                Users.Remove(userVM);
                //ensure the user's row shows, even if there is no data for it...
                EnsureUserRow(userVM.UserID, userVM.Name, userVM.Email);
            }
        }

        DelegateCommand m_CancelEditCommand;
        public DelegateCommand CancelEditCommand
        {
            get
            {
                if (m_CancelEditCommand == null)
                    m_CancelEditCommand = new DelegateCommand(CancelEditCommand_Execute);
                return m_CancelEditCommand;
            }
        }

        /// <summary>
        /// In Existing mode only Name is put back here; TargetBasedOn and PatternString reach
        /// CurrentEditSchedule only through Commit.
        /// </summary>
        private void CancelEditCommand_Execute(object commandObject)
        {
            //if newing the schedule then just remove it from the available schedules, if editing undo the remove...
            if (EditMode == ScheduleEditMode.New)
                AvailableSchedules.Remove(m_CurrentEditSchedule);
            else
                m_CurrentEditSchedule.Name = m_sOriginalScheduleName;

            CurrentEditSchedule = null;
            EditorIsOpen = false;
        }
        DelegateCommand m_CommitEditCommand;
        public DelegateCommand CommitEditCommand
        {
            get
            {
                if (m_CommitEditCommand == null)
                    m_CommitEditCommand = new DelegateCommand(CommitEditCommand_Execute);
                return m_CommitEditCommand;
            }
        }

        /// <summary>
        /// The command parameter carries the edited values, and a null parameter does nothing. The
        /// duplicate check skips CurrentEditSchedule by reference. Example: with "Monthly" and
        /// "Weekly" listed, renaming Weekly to "Monthly" is refused, while keeping the name
        /// "Weekly" passes because the only match is the schedule being edited.
        /// </summary>
        private void CommitEditCommand_Execute(object commandObject)
        {
            var sched = commandObject as TargetRecurrenceSchedule;
            if (sched != null)
            {
                if(AvailableSchedules.Any(sc => sc.Name == sched.Name && sc != CurrentEditSchedule))
                {
                    MessageBox.Show("Target schedule with this name already exits, please choose another.", "Already Exists", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Only an edit of an existing schedule has an original name; the rows that use it
                // are renamed so they stay linked by Name.
                if(m_sOriginalScheduleName != null)
                {
                    IEnumerable<TargetUserViewModel>? assocUsers = Users.Where(u => u.Schedule?.Name == m_sOriginalScheduleName);
                    // ToList fixes the set of matching rows before their names change, since the
                    // filter reads the same Name the loop writes.
                    foreach (TargetUserViewModel u in assocUsers.ToList())
                    {
                        u.Schedule.Name = sched.Name;
                    }
                }

                CurrentEditSchedule.Name = sched.Name;
                CurrentEditSchedule.TargetBasedOn = sched.TargetBasedOn;
                CurrentEditSchedule.PatternString = sched.PatternString;
                // Called after all three values are copied in, so it works from the new Name,
                // basis and pattern.
                CurrentEditSchedule.LoadInfo();
                CurrentEditSchedule = null;
                EditorIsOpen = false;
            }
        }
        #endregion Commands

        #region Methods..

        /// <summary>
        /// Skipped while _loaded is true. The session data is read off the UI thread, and the
        /// collections are cleared and refilled on the application dispatcher because the view
        /// binds to them. A list that comes back null leaves the existing collection unchanged, and
        /// IsLoading is reset in finally whether or not the load throws.
        /// </summary>
        internal async Task RefreshTargetInfoFromServer()
        {
            if (!_loaded)
            {
                await Task.Factory.StartNew(async () =>
                {
                    IsLoading = true;
                    try
                    {
                        var listSchedules = Global.Session.GetAllTargetSchedules();
                        if (listSchedules != null)
                        {
                            await Application.Current.Dispatcher.BeginInvoke(() =>
                            {
                                m_AvailableSchedules.Clear();
                                foreach (TargetRecurrenceSchedule s in listSchedules)
                                {
                                    m_AvailableSchedules.Add(s);
                                }
                            });
                        }
                        var listUsers = Global.Session.GetUserTargets(0, 0);
                        if (listUsers != null)
                        {
                            await Application.Current.Dispatcher.BeginInvoke(() =>
                            {
                                m_Users.Clear();
                                foreach (TargetUserViewModel t in listUsers)
                                {
                                    m_Users.Add(t);
                                }
                            });
                        }
                    }
                    catch (Exception err)
                    {

                    }
                    finally
                    {
                        IsLoading = false;
                    }
                });

            }
        }

        /// <summary>
        /// A row counts as present only when UserID, Name and Email all match. The row added has no
        /// schedule, which makes it a placeholder that AddScheduleToList can later replace.
        /// </summary>
        private void EnsureUserRow(int iUserID, string sName, string sEmail)
        {
            int iInList = m_Users.Count(o => o.UserID == iUserID && o.Name == sName && o.Email == sEmail);
            if(iInList == 0)
            {
                var newItem = new TargetUserViewModel
                {
                    Name = sName,
                    Email = sEmail,
                    UserID = iUserID
                };
                m_Users.Add(newItem);
            }

        }
        /// <summary>
        /// Finds the rows for the same person by UserID, Name and Email. If one of them already has
        /// a schedule with u's schedule Name, nothing is added. Otherwise u is appended, and if a
        /// schedule-less placeholder row was found, the last such row is removed first.
        /// </summary>
        private void AddScheduleToList(TargetUserViewModel u)
        {
            
            TargetUserViewModel emptyOne = null;
            IEnumerable<TargetUserViewModel> foundOnes = m_Users.Where(o => o.UserID == u.UserID && o.Name == u.Name && o.Email == u.Email);
            if (foundOnes != null)
            {
                foreach(TargetUserViewModel f in foundOnes)
                {
                    if(f.Schedule == null)
                    {
                        emptyOne = f;
                    }
                    else if(f.Schedule.Name == u.Schedule.Name)
                    {
                        return; //already have this schedule for this user so just return...
                    }
                }
            }
            if (emptyOne != null) //remove out and use...
                m_Users.Remove(emptyOne);
            
            m_Users.Add(u);

            
        }
        #endregion Methods..

        #region Private Structures..
        /// <summary>
        /// New means the schedule being edited was just added by the Add command; Existing means an
        /// already-listed schedule is being edited. Cancel chooses removal or rollback from this
        /// value.
        /// </summary>
        public enum ScheduleEditMode : int
        {
            New = 0,
            Existing
        };
        #endregion Private Structures..
    }
}
