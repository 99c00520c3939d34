/*
 * Holds a help desk incident and its thread entries as objects that data binding can follow. Each
 * property setter stores the value and then raises PropertyChanged with that property's name, even
 * when the value has not changed. An incident owns an observable collection of thread items, which
 * starts empty and grows through AddThread. A thread item can be created with a back reference to
 * its incident through its constructor.
 */
using System;
using System.ComponentModel;

namespace Quoter.HelpDesk
{
    partial class HelpDeskIncident : INotifyPropertyChanged
    {
        /// <summary>
        /// Plain field rather than a notifying property, so changing it updates no bindings; every
        /// new incident starts with it set to true.
        /// </summary>
        public bool IsThreadPopulationRequired;

        private bool m_IsNewIncident;
        public bool IsNewIncident
        {
            get { return m_IsNewIncident; }
            set { m_IsNewIncident = value; OnPropertyChanged("IsNewIncident"); }
        }
        private string m_Header;
        public string Header
        {
            get { return m_Header; }
            set { m_Header = value; OnPropertyChanged("Header"); }
        }

        private int m_ID;
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value;OnPropertyChanged("ID"); }
        }
        private int m_EscalationLevel;
        public int EscalationLevel
        {
            get { return m_EscalationLevel; }
            set { m_EscalationLevel = value; OnPropertyChanged("EscalationLevel"); }
        }

        private DateTime m_Created;
        public DateTime Created
        {
            get => m_Created; set { m_Created = value; OnPropertyChanged("Created");}
        }

        private DateTime m_LastThreadAdded;
        public DateTime LastThreadAdded
        {
            get => m_LastThreadAdded; set { m_LastThreadAdded = value; OnPropertyChanged("LastThreadAdded"); }
        }

        private HelpDeskIncidentStatus m_Status;
        public HelpDeskIncidentStatus Status
        {
            get => m_Status; set { m_Status = value; OnPropertyChanged("Status"); }
        }
        /// <summary>
        /// Replacing the whole collection raises "Threads", while adding to or removing from the
        /// current collection raises the collection's own change events instead.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<HelpDeskThreadItem> m_Threads;
        public System.Collections.ObjectModel.ObservableCollection<HelpDeskThreadItem> Threads
        {
            get => m_Threads; set { m_Threads = value; OnPropertyChanged("Threads"); }
        }
        /// <summary>
        /// The collection is created here so that AddThread and any list bound to Threads have a
        /// collection from the start; if Threads is later set to null, AddThread throws a
        /// NullReferenceException.
        /// </summary>
        internal HelpDeskIncident()
        {
            m_Threads = new System.Collections.ObjectModel.ObservableCollection<HelpDeskThreadItem>();
            IsThreadPopulationRequired = true;
        }

        /// <summary>
        /// Goes through the Threads property, so items land in whichever collection is current,
        /// including one assigned after construction.
        /// </summary>
        internal void AddThread(HelpDeskThreadItem item)
        {
            this.Threads.Add(item);
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber that removes itself between the
        /// null check and the call cannot cause a call on null.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler? handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
    class HelpDeskThreadItem : INotifyPropertyChanged
    {
        private int m_ID;
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; OnPropertyChanged("ID"); }
        }
        private string m_UserName;
        public string UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; OnPropertyChanged("UserName"); }
        }
        private string m_Detail;
        public string Detail
        {
            get { return m_Detail; }
            set { m_Detail = value; OnPropertyChanged("Detail"); }
        }

        private DateTime m_Created;
        public DateTime Created
        {
            get => m_Created; set { m_Created = value; OnPropertyChanged("Created"); }
        }
        private bool m_SupportStaff;
        public bool SupportStaff
        {
            get => m_SupportStaff; set { m_SupportStaff = value; OnPropertyChanged("SupportStaff"); }
        }
        private int m_UserID;
        public int UserID
        {
            get => m_UserID; set { m_UserID = value; OnPropertyChanged("UserID"); }
        }
        internal HelpDeskThreadItem()
        {

        }
        /// <summary>
        /// Set only by the constructor that takes an incident; items built with the parameterless
        /// constructor keep Parent as null.
        /// </summary>
        internal HelpDeskIncident Parent;

        /// <summary>
        /// Chains to the parameterless constructor before recording the owning incident.
        /// </summary>
        internal HelpDeskThreadItem(HelpDeskIncident incident) : this()
        {
            Parent = incident;
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler? handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
