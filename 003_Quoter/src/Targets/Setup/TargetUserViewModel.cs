/*
 * Represents one target row for a user or a team: who it is for, the schedule it uses, and four
 * tier values (Bronze, Silver, Gold and Platinum). Each setter raises its change through the
 * OnPropertyChanged declared here, which also sets Dirty for any change other than Dirty itself.
 * Because object initializers run these setters, a newly built row is usually already Dirty.
 * TransferID gives every instance its own GUID, which the setup view model uses to match server
 * replies back to rows.
 */
using System.Windows;
using Telerik.Windows.Controls;
using System;
using Quoter.UtilityClasses;

namespace Quoter.Targets.Setup
{
    public class TargetUserViewModel : ViewModel
    {
        #region Properties
        /// <summary>
        /// A new GUID is made for each instance and is never copied between rows; after a save, it
        /// is how the server's idTargetUser is written back to the right row.
        /// </summary>
        internal string TransferID = Guid.NewGuid().ToString();
        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        private string m_Email;
        public string Email
        {
            get
            {
                return m_Email;
            }
            set
            {
                if (m_Email != value)
                {
                    m_Email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        private bool m_IsDirty;
        public bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }
        private ProfileImageValueResolver m_ProfilePic;
        public ProfileImageValueResolver ProfilePic
        {
            get
            {
                // Built once, on first read, from EntityType and either UserID or TeamID as they
                // are at that moment; changing them later does not rebuild it. Example: a team row
                // with TeamID 12 gets the Team image type with ID 12.
                if (m_ProfilePic == null)
                    m_ProfilePic = new ProfileImageValueResolver(EntityType == EntityType.Users ? ProfileImageValueResolver.ProfileImageType.User : ProfileImageValueResolver.ProfileImageType.Team, 0) { ID = EntityType == EntityType.Users ? this.UserID : this.TeamID };
                return m_ProfilePic;
            }
            set
            {
                this.SetValueIfChanged(ref m_ProfilePic, value, "ProfilePic");
            }
        }

        /// <summary>
        /// The server id of the target; the setup view model replaces it with the value returned
        /// after a save.
        /// </summary>
        public int idTargetUser { get; set; }

        /// <summary>
        /// Plain fields with no change notification; EntityType decides which of UserID and TeamID
        /// applies to the row.
        /// </summary>
        internal int UserID;
        internal int TeamID;
        internal int TargetID;
        private TargetRecurrenceSchedule m_Schedule;
        public TargetRecurrenceSchedule Schedule
        {
            get
            {
                return m_Schedule;
            }
            set
            {
                if (m_Schedule != value)
                {
                    m_Schedule = value;
                    OnPropertyChanged("Schedule");
                }
            }
        }
        private double m_Bronze;
        public double Bronze
        {
            get
            {
                return m_Bronze;
            }
            set
            {
                if (m_Bronze != value)
                {
                    m_Bronze = value;
                    OnPropertyChanged("Bronze");
                }
            }
        }
        private double m_Silver;
        public double Silver
        {
            get
            {
                return m_Silver;
            }
            set
            {
                if (m_Silver != value)
                {
                    m_Silver = value;
                    OnPropertyChanged("Silver");
                }
            }
        }
        private double m_Gold;
        public double Gold
        {
            get
            {
                return m_Gold;
            }
            set
            {
                if (m_Gold != value)
                {
                    m_Gold = value;
                    OnPropertyChanged("Gold");
                }
            }
        }
        private double m_Platinum;
        public double Platinum
        {
            get
            {
                return m_Platinum;
            }
            set
            {
                if (m_Platinum != value)
                {
                    m_Platinum = value;
                    OnPropertyChanged("Platinum");
                }
            }
        }
        private bool m_Dirty;
        public bool Dirty
        {
            get
            {
                return m_Dirty;
            }
            set
            {
                if (m_Dirty != value)
                {
                    m_Dirty = value;
                    OnPropertyChanged("Dirty");
                }
            }
        }
        private EntityType m_EntityType;
        public EntityType EntityType
        {
            get
            {
                return m_EntityType;
            }
            set
            {
                if (m_EntityType != value)
                {
                    m_EntityType = value;
                    OnPropertyChanged("EntityType");
                }
            }
        }
        #endregion Properties
        /// <summary>
        /// Declared without override, so the setters in this class call this version. Setting Dirty
        /// re-enters this method with "Dirty", and the name check stops it there. Example: setting
        /// Gold from 0 to 100 raises Dirty first, if it was false, and then Gold.
        /// </summary>
        public void OnPropertyChanged(
         string name)
        {
            if (name != "Dirty")
            {
                Dirty = true;
            }

            base.OnPropertyChanged(name);
        }
    }
}
