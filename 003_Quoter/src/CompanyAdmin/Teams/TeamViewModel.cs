/*
 * View model for one team: its name, colour, image, and two collections, Leaders and Members, that
 * together list who belongs to it. AddMember and AddLeader both go through AddMemberToList. It
 * moves a person between the two lists, takes them out of any other team and points their
 * CurrentTeam here. As a result, people added through these methods sit in one list of one team.
 * After each add or remove it announces AllMembers, a leaders-first, name-sorted sequence rebuilt
 * on every read. Two lazily created commands edit or clear the team image.
 */
using System;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using Quoter.Extensions;
using Quoter.Controls;


namespace Quoter.CompanyAdmin.Teams
{
    public class TeamViewModel : ViewModelBase
    {
        String m_TeamName;
        Color m_TeamColour;
        int m_TeamID;
        /// <summary>
        /// Initialised here so Contains and AllMembers work before anything is assigned.
        /// </summary>
        private ObservableCollection<TeamMemberViewModel> m_Members = new ObservableCollection<TeamMemberViewModel>();
        private ObservableCollection<TeamMemberViewModel> m_Leaders = new ObservableCollection<TeamMemberViewModel>();
        BitmapImage m_TeamImage;


        #region Bindable properties
        public String TeamName
        {
            get { return m_TeamName; }
            set
            {
                if (m_TeamName != value)
                {
                    m_TeamName = value;
                    OnPropertyChanged("TeamName");
                }
            }
        }


        public Color TeamColour
        {
            get { return m_TeamColour; }
            set
            {
                if (m_TeamColour != value)
                {
                    m_TeamColour = value;
                    OnPropertyChanged("TeamColour");
                }
            }
        }


        public int TeamID
        {
            get { return m_TeamID; }
            set
            {
                if (m_TeamID == value) return;
                m_TeamID = value;
                OnPropertyChanged("TeamID");
            }
        }


        public ObservableCollection<TeamMemberViewModel> Members
        {
            get { return m_Members; }
            set
            {
                if (m_Members == value) return;
                m_Members = value;
                OnPropertyChanged("Members");
            }
        }


        public ObservableCollection<TeamMemberViewModel> Leaders
        {
            get { return m_Leaders; }
            set
            {
                if (m_Leaders == value) return;
                m_Leaders = value;
                OnPropertyChanged("Leaders");
            }
        }


        public BitmapImage TeamImage
        {
            get { return m_TeamImage; }
            set
            {
                if (m_TeamImage == value) return;
                m_TeamImage = value;
                OnPropertyChanged("TeamImage");
            }
        }


        private DelegateCommand m_EditTeamImageCommand;
        /// <summary>
        /// Created on first read and reused afterwards, so bindings always get the same command
        /// instance.
        /// </summary>
        public DelegateCommand EditTeamImageCommand
        {
            get
            {
                if (m_EditTeamImageCommand == null)
                    m_EditTeamImageCommand = new DelegateCommand(EditTeamImageCommand_Execute);
                return m_EditTeamImageCommand;
            }
        }


        private void EditTeamImageCommand_Execute(object commandParameter)
        {
            // A null result from the editor leaves the current image unchanged; only a returned
            // image replaces it.
            var newImg = ImageEditorWindow.EditImage(TeamImage);
            if (newImg != null)
                TeamImage = newImg;
        }


        private DelegateCommand m_ClearTeamImageCommand;
        public DelegateCommand ClearTeamImageCommand
        {
            get
            {
                if (m_ClearTeamImageCommand == null)
                    m_ClearTeamImageCommand = new DelegateCommand(ClearTeamImageCommand_Execute);
                return m_ClearTeamImageCommand;
            }
        }


        private void ClearTeamImageCommand_Execute(object commandParameter)
        {
            // Goes through the setter, so a TeamImage change notification is raised.
            TeamImage = null;
        }


        bool m_TeamNameEditMode = false;
        public bool TeamNameEditMode
        {
            get { return m_TeamNameEditMode; }
            set
            {
                if (m_TeamNameEditMode == value) return;
                m_TeamNameEditMode = value;
                OnPropertyChanged("TeamNameEditMode");
            }
        }

        #endregion

        #region Internal events
        /// <summary>
        /// Carries the person who was just added; both OnMemberAdded and OnLeaderAdded use it.
        /// </summary>
        internal class TeamMemberEventArgs : EventArgs
        {
            internal TeamMemberViewModel Member { get; private set; }

            public TeamMemberEventArgs(TeamMemberViewModel member)
            {
                Member = member;
            }
        }

        /// <summary>
        /// Raised by AddMemberToList through RaiseOnUIThread. A move from Members to Leaders raises
        /// only OnLeaderAdded; there is no separate removal event.
        /// </summary>
        internal event EventHandler<TeamMemberEventArgs> OnMemberAdded;
        internal event EventHandler<TeamMemberEventArgs> OnLeaderAdded;
        #endregion

        #region Methods
        /// <summary>
        /// Built fresh on every read, leaders sorted by Name followed by members sorted by Name.
        /// Bindings see changes only when the AllMembers notification makes them read it again.
        /// </summary>
        public IEnumerable<TeamMemberViewModel> AllMembers
        {
            get
            {
                return Leaders.OrderBy(l => l.Name)
                    .Concat(Members.OrderBy(m => m.Name));
            }
        }


        internal void AddMember(TeamMemberViewModel member)
        {
            AddMemberToList(member, ref m_Members, ref m_Leaders);
        }


        internal void Clear()
        {
            // ToList takes a snapshot because Remove changes the collection being looped over;
            // enumerating the collection directly would throw.
            foreach (TeamMemberViewModel m in Members.ToList())
            {
                Remove(m);
            }
            foreach (TeamMemberViewModel l in Leaders.ToList())
            {
                Remove(l);
            }
        }


        internal void AddLeader(TeamMemberViewModel member)
        {
            AddMemberToList(member, ref m_Leaders, ref m_Members);
        }


        /// <summary>
        /// Adds member to addToCollection and takes it out of removeFromCollection. Example:
        /// AddLeader on someone already in Members removes them from Members and adds them to
        /// Leaders. CurrentTeam stays on this team, and OnLeaderAdded is raised.
        /// </summary>
        private void AddMemberToList(TeamMemberViewModel member,
            ref ObservableCollection<TeamMemberViewModel> addToCollection,
            ref ObservableCollection<TeamMemberViewModel> removeFromCollection)
        {
            // If the member is already in the target list, nothing changes and no event or
            // notification is raised.
            if (addToCollection.Contains(member))
                return;

            // If the member already exists in the opposite 'member'/'leader'
            // collection then remove it from that collection and add it to
            // this new collection.
            //
            if (removeFromCollection.Contains(member))
                removeFromCollection.Remove(member);
            addToCollection.Add(member);

            if (member.CurrentTeam != null)
            {
                // If the new member was already a 'member' in some previous
                // team then remove it from the teams 'member' collection
                // and set the 'CurrentTeam' reference to null.
                //
                if (member.CurrentTeam != this)
                    member.CurrentTeam.Remove(member);
            }

            // Update the new member's 'CurrentTeam' reference to this team. 
            //
            member.CurrentTeam = this;

            // Invoke relevant events.
            //
            if (addToCollection == Leaders)
            {
                OnLeaderAdded?.RaiseOnUIThread(this,
                            new TeamMemberEventArgs(member));
            }
            else
            {
                OnMemberAdded?.RaiseOnUIThread(this,
                            new TeamMemberEventArgs(member));
            }

            // Update the 'AllMembers' collection.
            //
            OnPropertyChanged("AllMembers");
        }


        /// <summary>
        /// Removes the member from whichever lists hold them. CurrentTeam is cleared only while it
        /// still points at this team, so a person who has already moved elsewhere keeps their new
        /// team. AllMembers is announced even when nothing was removed.
        /// </summary>
        internal void Remove(TeamMemberViewModel member)
        {
            if (Members.Contains(member))
            {
                Members.Remove(member);
                if (member.CurrentTeam == this)
                    member.CurrentTeam = null;
            }

            if (Leaders.Contains(member))
            {
                Leaders.Remove(member);
                if (member.CurrentTeam == this)
                    member.CurrentTeam = null;
            }

            // Update the 'AllMembers' collection.
            //
            OnPropertyChanged("AllMembers");
        }
        #endregion
    }
}
