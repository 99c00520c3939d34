using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Quoter.Report.RadReports
{
    /// <summary>
    /// Class representing a hierarchical data point
    /// </summary>
    public class HierarchicalDataPoint : ViewModelBase
    {
        #region Members
        private ObservableCollection<HierarchicalDataPoint> m_Points;
        #endregion
        #region Properties
        /// <summary>
        /// Collection of child data point series and cross-series points
        /// </summary>
        public ObservableCollection<HierarchicalDataPoint> Points
        {
            get
            {
                // Created on first read so Points is never null for AddPoint or the chart's
                // ItemsSource binding.
                if (m_Points == null) m_Points = new ObservableCollection<HierarchicalDataPoint>();
                return m_Points;
            }
            set
            {
                // Notifies only when a different collection instance is assigned.
                if (m_Points != value)
                {
                    m_Points = value;
                    OnPropertyChanged("Points");
                }
            }
        }
        /// <summary>
        /// Categoric value of this point
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// Primary value of this point
        /// </summary>
        public double Value { get; set; }
        /// <summary>
        /// The parent series
        /// </summary>
        internal object Parent { get; set; }
        /// <summary>
        /// User data we wish to carry along for selection changing
        /// </summary>
        internal object UserData { get; set; }
        #endregion
        #region Methods
        internal void AddPoint(HierarchicalDataPoint point)
        {
            // The Parent link is what lets a right-click step back up one level.
            point.Parent = this;
            Points.Add(point);
        }
        internal void Clear()
        {
            if (m_Points != null)
            {
                // Children are cleared depth-first before this list is emptied.
                foreach (var dp in m_Points)
                    dp.Clear();
                m_Points.Clear();
            }
        }
        #endregion
    }
    /// <summary>
    /// Type of the root point exposed as ReportModel.Series.
    /// </summary>
    internal class HierarchicalDataSeries : HierarchicalDataPoint
    {
    }
}
