/*
 * Represents one breadcrumb for a drill-down level of a Report. It keeps a level number, a title
 * and whether it should be shown, and updates the last two when the parent raises LevelChanged.
 * Level 0 is made displayable at construction and is ignored by the handler. Deeper crumbs show
 * once the report's current level reaches them and take their title from the previous level's
 * Filter. Dispose unhooks the subscription made by the parameterised constructor.
 */
using System;
using System.ComponentModel;

namespace Quoter.Report
{
    /// <summary>Report level breadcrumb</summary>
    public class ReportLevelCrumb : INotifyPropertyChanged, IDisposable
    {
        /// <summary>Parent report</summary>
        public Report ParentReport { get; set; }

        private int m_Level;
        private string m_Title;
        private bool m_CanDisplay;

        /// <summary>Initializes a new instance of the ReportLevelCrumb class</summary>
        public ReportLevelCrumb() { }

        /// <summary>Initializes a new instance of the ReportLevelCrumb class</summary>
        public ReportLevelCrumb(Report parent, string title, int level)
        {
            ParentReport = parent;
            Title = title;
            Level = level;
            // Here a non-zero level shows only when the current level is past it, so CurrentLevel
            // 2 shows levels 0 and 1. The LevelChanged handler also shows the crumb at the current
            // level.
            CanDisplay = parent.CurrentLevel > level || level == 0;
            // The report's event now holds a reference to this crumb until Dispose removes it. The
            // parameterless constructor subscribes to nothing.
            ParentReport.LevelChanged += ParentReport_LevelChanged;
        }

        #region Disposable
        /// <summary>Unhooks the parent report's level changes</summary>
        public void Dispose()
        {
            if (ParentReport != null)
                ParentReport.LevelChanged -= ParentReport_LevelChanged;
        }
        #endregion
       
        private void ParentReport_LevelChanged(object sender, EventArgs e)
        {
            // Level 0 keeps the title and visibility it got at construction.
            if (m_Level == 0) return;
            int iLevelIndex = ParentReport.CurrentLevel;
            if (m_Level > iLevelIndex)
            {
                CanDisplay = false;
            }
            else
            {
                // A crumb at level n takes the filter of Levels[n - 1]; for example, level 2 shows
                // Levels[1].Filter once CurrentLevel is 2 or more.
                Title = ParentReport.Levels[m_Level - 1].Filter;
                CanDisplay = true;
            }
        }

        #region Properties

        /// <summary>Level value</summary>
        public int Level
        {
            get { return m_Level; }
            // These setters raise PropertyChanged on every assignment, even when the value is
            // unchanged.
            set { m_Level = value; OnPropertyChanged("Level"); }
        }

        /// <summary>Display title</summary>
        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; OnPropertyChanged("Title"); }
        }

        /// <summary>True if "live" / displayable</summary>
        public bool CanDisplay
        {
            get { return m_CanDisplay; }
            set { m_CanDisplay = value; OnPropertyChanged("CanDisplay"); }
        }

        #endregion

        #region Observable
        /// <summary>Notify property changed</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>Raise property changed event</summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
