/*
 * Drives a drill-down pie chart report. Refresh fetches rows on a background task, parses each row
 * as a JSON object into the raw data and signals that data was refreshed. The bound
 * RadPieAndBarReport's selection and right-click events move CurrentContext down into a point with
 * children or up to its parent. Recursive helpers build a point tree from an org chart, keying
 * user points by user ID, and add child values into their parents. IsBusy blocks a fetch while one
 * is running, and NeedsRefresh is cleared only after a successful fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json.Linq;
using Quoter.CompanyAdmin.OrgChart;

namespace Quoter.Report.RadReports
{
    /// <summary>Binding model for Pie Charts</summary>
    internal class ReportModel : ReportBase
    {
        #region Properties

        /// <summary>
        /// Series associated with this pie chart report
        /// </summary>
        public HierarchicalDataSeries Series
        {
            get { return m_Series; }
            set { if (m_Series != value) { m_Series = value; OnPropertyChanged("Series"); } }
        }

        /// <summary>
        /// The point whose children the chart shows; right-click steps up to its parent and
        /// selecting a point with children drills into it.
        /// </summary>
        public object CurrentContext
        {
            get { return m_CurrentContext; }
            set { if (m_CurrentContext != value) { m_CurrentContext = value; OnPropertyChanged("CurrentContext"); } }
        }

        /// <summary>
        /// Field for pie chart categories
        /// </summary>
        internal string CategoryField { get; set; }

        /// <summary>
        /// Field for pie chart values
        /// </summary>
        internal string ValueField { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Hook the Pie Chart's events that we need to detect, since this is DLL'd
        /// </summary>
        internal void BindEvents(RadPieAndBarReport report)
        {
            report.PieChartRightMouseDown += On_PieChartRightMouseDown;
            report.PieChartSelectionChanged += On_PieChartSelectionChanged;
        }

        #endregion

        #region Report Generation

        private Task m_RefreshTask;

        public override void Refresh()
        {
            // A call while a fetch is running, or when no refresh is needed, does nothing. IsBusy
            // is set before the task starts, so a second call made right after is also ignored.
            if (!IsBusy && NeedsRefresh)
            {
                IsBusy = true;
                m_RefreshTask = Task.Run(Task_FetchData);
            }
        }

        private async Task Task_FetchData()
        {
            try
            {
                // Clearing Series first makes bound views drop the old chart while the download
                // runs.
                Series = null;
                Status = "Downloading data...";
                List<String> rows = await Global.Session.RunReportAsync(Definition, GetAvailableExecutionParameters());
                // A null result becomes an empty array, so raw data is never null after a
                // successful fetch. A row that isn't valid JSON throws and ends in the catch.
                m_RawData = rows?.Select(JObject.Parse).Cast<object>().ToArray() ?? Array.Empty<object>();
                Status = "";
                // On failure this line is skipped and NeedsRefresh stays true, so the next Refresh
                // tries again.
                NeedsRefresh = false;
                NotifyReportDataRefreshed();
            }
            catch
            {
                Status = "There was an error generating the report.";
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void RecurseLoadOrgChartReport(OrgChartNodeBase node, HierarchicalDataPoint point, Dictionary<int, HierarchicalDataPoint> userPoints)
        {
            HierarchicalDataPoint child = new HierarchicalDataPoint()
            {
                Category = node is OrgChartNodeUser user
                    ? user.FirstName + " " + user.Surname
                    : ((OrgChartNodeDivision)node).Label,
            };
            // Dictionary.Add throws if the same user ID appears twice in the tree, and any node
            // that isn't a user must be a division or the cast above throws.
            if (node is OrgChartNodeUser userNode)
                userPoints.Add(userNode.UserID, child);
            point.AddPoint(child);
            foreach (OrgChartNodeBase c in node.Children)
            {
                RecurseLoadOrgChartReport(c, child, userPoints);
            }
        }

        private double RecurseTotalDataPoints(HierarchicalDataPoint point, bool removeZeros)
        {
            // Walks children backwards so RemoveAt doesn't shift the indexes still to visit. Each
            // child's subtree total is added to the parent's existing Value, so a parent starting
            // at 0 with leaves 2 and 3 ends at 5. A second run over the same tree adds the totals
            // again.
            for (int x = point.Points.Count - 1; x >= 0; x--)
            {
                HierarchicalDataPoint c = point.Points[x];
                point.Value += RecurseTotalDataPoints(c, removeZeros);
                // The zero child is removed only after its total has been added, which is harmless
                // because that total is 0.
                if (removeZeros && c.Value == 0)
                    point.Points.RemoveAt(x);
            }
            return point.Value;
        }

        #endregion

        #region Event Handlers

        private void On_PieChartRightMouseDown(object sender, EventArgs e)
        {
            // Right-click moves up one level. At the root, where Parent is null, nothing happens.
            if (CurrentContext is HierarchicalDataPoint d && d.Parent != null)
                CurrentContext = d.Parent;
        }
        private void On_PieChartSelectionChanged(object sender, ChartSelectionChangedEventArgs e)
        {
            // Selecting a leaf leaves the context unchanged, and a null selection makes the
            // condition false.
            if (e.NewSelection?.Points.Count > 0)
                CurrentContext = e.NewSelection;
        }

        #endregion

        #region Members
        private HierarchicalDataSeries m_Series;
        private object m_CurrentContext;
        #endregion
    }
}
