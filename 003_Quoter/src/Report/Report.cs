/*
 * Drives a drill-down report over rows fetched by Refresh, where each row string is parsed into a
 * JSON object and kept as raw data. Levels lists the drill-down steps. NextLevel, UpOneLevel and
 * GotoLevel move CurrentLevel and set or clear each level's Filter, and each move ends in
 * ApplyLevels, which refilters the raw rows and rebuilds CurrentContext as ChartData points. Above
 * the final level each point is a group total of ValueField, and at the final level each point is
 * a single row. Export reuses the rows the current level last kept.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Quoter.Extensions;


namespace Quoter.Report
{
    /// <summary>
    /// Handles execution, display, and export of dynamic reports
    /// </summary>
    public class Report : ReportBase
    {
        #region Public Properties
        public string ValueField { get; set; }
        public int CurrentLevel { get; set; }

        /// <summary>
        /// True only when CurrentLevel is the last index of Levels. With no levels it compares
        /// against -1, so it is false at the default level 0. The setter ignores its value.
        /// </summary>
        public bool IsFinalLevel
        {
            get { return CurrentLevel == Levels.Count - 1; }
            private set { }
        }

        public List<ReportLevel> Levels { get; set; }

        bool m_IsSelected = false;
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                m_IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        ObservableCollection<ChartData> m_CurrentContext;
        public ObservableCollection<ChartData> CurrentContext
        {
            get { return m_CurrentContext; }
            set
            {
                m_CurrentContext = value;
                OnPropertyChanged("CurrentContext");
            }
        }
        #endregion
        public event EventHandler LevelChanged;

        public Report()
            :base()
        {
            CurrentContext = new ObservableCollection<ChartData>();
            Levels = new List<ReportLevel>();
            CurrentLevel = 0;
        }

        /// <summary>
        /// Clears the current level's filter, then steps back with a null filter. Through GotoLevel
        /// this also clears the parent's filter and those of every level above it. At level 0 only
        /// the filter is cleared and nothing is redrawn. Always returns true.
        /// </summary>
        public bool UpOneLevel()
        {
            ReportLevel cur_level = GetCurrentLevelItem();
            if (cur_level != null) cur_level.Filter = null;
            if (CurrentLevel > 0)
            {
                GotoLevel(CurrentLevel - 1, null);
            }
            return (true);
        }

        /// <summary>
        /// Stores the chosen group value as the current level's Filter, then moves down, where
        /// ApplyLevels includes it. At the final level GotoLevel does not move, so the filter is
        /// stored but nothing is redrawn.
        /// </summary>
        internal void NextLevel(string sNewFilter)
        {
            ReportLevel cur_level = GetCurrentLevelItem();
            if (cur_level != null) cur_level.Filter = sNewFilter;

            GotoLevel(CurrentLevel + 1);
        }

        public void AddLevel(string name, string field, string filter, string groupby, string idfield)
        {
            Levels.Add(new ReportLevel(name, field, filter, groupby, idfield));
        }

        public void GotoLevel(int iLevel)
        {
            if (iLevel < Levels.Count)
            {
                CurrentLevel = iLevel;
                ApplyLevels();
            }
        }

        /// <summary>
        /// Has no range check, unlike the one-argument overload. When moving up it clears every
        /// Filter above iLevel: with three levels at level 2, GotoLevel(0, null) clears Levels[2]
        /// and Levels[1]. It then sets the target's Filter to sNewFilter, null included, and
        /// rebuilds.
        /// </summary>
        public void GotoLevel(int iLevel, string sNewFilter)
        {
            if (CurrentLevel > iLevel)
            {
                for (int ix = Levels.Count - 1; ix > iLevel; ix--)
                {
                    Levels[ix].Filter = null;
                }
            }
            CurrentLevel = iLevel;
            ReportLevel cur_level = GetCurrentLevelItem();
            if (cur_level != null)
            {
                cur_level.Filter = sNewFilter;
            }
            ApplyLevels();
        }

        /// <summary>
        /// Returns at once while busy or when no refresh is pending. An empty or null result keeps
        /// the old data and sets NeedsRefresh again. A failure, including a row that JObject.Parse
        /// rejects, also empties CurrentContext. The finally block resets IsBusy on every path,
        /// including the early return.
        /// </summary>
        public override async void Refresh()
        {
            if (IsBusy || !NeedsRefresh) return;
            IsBusy = true;
            try
            {
                NeedsRefresh = false;
                List<string> rows = await Global.Session.RunReportAsync(Definition, GetAvailableExecutionParameters());
                if (rows != null && rows.Count > 0)
                {
                    m_RawData = rows.Select(JObject.Parse).Cast<object>().ToArray();
                    GotoLevel(0, null);
                    NotifyReportDataRefreshed();
                }
                else
                {
                    NeedsRefresh = true;    // just so query can be run again
                }
                return;
            }
            catch (Exception)
            {
                NeedsRefresh = true;    // just so query can be run again
                CurrentContext.Clear();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void Export(ReportBase.ExportType type, ExportViewType viewType)
        {
            IEnumerable<object> rows = m_RawData;
            if (viewType == ExportViewType.CurrentView)
            {
                // Falls back to all raw rows when there is no current level or ApplyLevels has
                // never stored rows on it.
                rows = GetCurrentLevelItem()?.Objects ?? m_RawData;
            }
            ExportRows(rows, type);
        }

        public override void ExportRows(IEnumerable<object> rows, ReportBase.ExportType exportType)
        {
            base.ExportRows(rows, exportType);
        }


        /// <summary>
        /// Builds one deferred query that adds, for each level from 0 to CurrentLevel with a Filter
        /// set, a test that the row's Field value as a string compares equal to Filter. The query
        /// runs once at ToList. If CurrentLevel has no level, CurrentContext is neither cleared nor
        /// rebuilt, but LevelChanged still fires.
        /// </summary>
        private void ApplyLevels()
        {
            // Apply filters from Level 0 to CurrentLevel
            var rows = m_RawData.AsQueryable<object>();
            for (int iLevel = 0; iLevel <= CurrentLevel && iLevel < Levels.Count; iLevel++)
            {
                ReportLevel level = Levels[iLevel];
                if (level.Filter != null)
                {
                    rows = rows.Where(r => FieldValue(r, level.Field).SafeToString().CompareTo(level.Filter) == 0);
                }
            }
            var end_rows = rows.ToList();
            var cur_level = GetCurrentLevelItem();
            if (cur_level != null)
            {
                CurrentContext.Clear();
                cur_level.Objects = end_rows;
                if (!IsFinalLevel)
                {
                    // Group by current field
                    var groups = end_rows.GroupBy(r => FieldValue(r, cur_level.GroupBy).SafeToString())
                        .Select(g => new { Key = g.Key, Total = g.Sum(r => FieldValue(r, ValueField).SafeToDouble()) });
                    foreach (var g in groups)
                    {
                        // Each group becomes one point with its summed ValueField, e.g. rows East
                        // 10, East 20 and West 5 give East 30 and West 5, shown as currency by
                        // {0:C}.
                        var cd = new ChartData(g.Key.SafeToString(), Convert.ToDouble(g.Total.ToString()));
                        cd.NumberFormat = "{0:C}";
                        CurrentContext.Add(cd);
                    }
                }
                else
                {
                    // Show raw data
                    var objs = end_rows.Select(r => new { ID = FieldValue(r, cur_level.IDField).SafeToString(), Key = FieldValue(r, cur_level.GroupBy).SafeToString(), Total = FieldValue(r, ValueField).SafeToDouble() });
                    foreach (var o in objs)
                    {
                        // Each final-level row is its own point, carrying its IDField value as
                        // QuoteID.
                        var cd = new ChartData(o.Key.ToString(), Convert.ToDouble(o.Total.ToString()));
                        cd.QuoteID = o.ID.SafeTo<int>();
                        cd.NumberFormat = "{0:C}";
                        CurrentContext.Add(cd);
                    }

                }
            }

            if (LevelChanged != null) LevelChanged(this, new EventArgs());
        }

        /// <summary>
        /// Returns null instead of throwing when CurrentLevel is outside Levels, e.g. when no
        /// levels were added.
        /// </summary>
        private ReportLevel GetCurrentLevelItem()
        {
            try
            {
                return (Levels[CurrentLevel]);
            }
            catch (Exception)
            {
                return null;
            };
        }
    }

    public class ReportLevel
    {
        public string Name;
        public string Field;
        public string Filter;
        public string GroupBy;
        public string IDField;
        public IEnumerable<object> Objects;

        public ReportLevel(string _name, string _field, string _filter, string _groupby, string _id)
        {
            Name = _name;
            Field = _field;
            Filter = _filter;
            GroupBy = _groupby;
            IDField = _id;
        }

    }


    public class ChartData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        string m_ValueType ;
        string m_Name;
        double m_Value;
        string m_FormattedValue;

        public ChartData(string name, double val)
        {
            m_Name = name;
            m_Value = val;
            m_ValueType = "Sales";
            NumberFormat = "{0}";
            QuoteID = 0;
        }
        internal void SetNumberFormats(string sFormat)
        {
            NumberFormat = sFormat;
        }

        public string ValueType
        {
            get
            {
                return m_ValueType;
            }
            set
            {
                m_ValueType = value;
                OnPropertyChanged("ValueType");
            }
        }
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }
        public double Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
                OnPropertyChanged("Value");
            }
        }
        public string FormattedValue {
            get
            {
                // Formats Value with NumberFormat on every read, so the result always follows
                // both.
                return string.Format(NumberFormat, m_Value);
            }
            set
            {
                m_FormattedValue = value;
                OnPropertyChanged("FormattedValue");
            }
        }
        internal ChartData Parent { get; set; }
        internal string NumberFormat { get; set; }

        internal int QuoteID { get; set; }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
