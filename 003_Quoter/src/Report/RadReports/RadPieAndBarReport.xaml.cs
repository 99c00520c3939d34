/*
 * Hosts the pie chart and re-raises its selection changes and right-clicks as its own events,
 * turning the chart's added and removed data points into the hierarchical points bound to them.
 * When the data context becomes a different ReportModel, that model subscribes to these events.
 * The opacity storyboard restarts on every data context change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Charting;

namespace Quoter.Report.RadReports
{
    public partial class RadPieAndBarReport : UserControl
    {
        public event EventHandler PieChartRightMouseDown;
        public event EventHandler<ChartSelectionChangedEventArgs> PieChartSelectionChanged;

        public RadPieAndBarReport()
        {
            InitializeComponent();
        }

        private void PieChart_SelectionChanged(object sender, Telerik.Windows.Controls.ChartView.ChartSelectionChangedEventArgs e)
        {
            HierarchicalDataPoint newSelection = null, oldSelection = null;

            // Only the first added and the first removed point are used; a data item that isn't a
            // HierarchicalDataPoint gives null.
            if (e.AddedPoints.Count > 0)
            {
                DataPoint p = e.AddedPoints[0];
                newSelection = p.DataItem as HierarchicalDataPoint;
            }
            if (e.RemovedPoints.Count > 0)
            {
                DataPoint p = e.RemovedPoints[0];
                oldSelection = p.DataItem as HierarchicalDataPoint;
            }
            PieChartSelectionChanged?.Invoke(this, new ChartSelectionChangedEventArgs(newSelection, oldSelection));
        }

        private void RadPieChart_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            PieChartRightMouseDown?.Invoke(this, null);
        }

        #region Events
        private ReportModel m_BoundModel;

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Must have new ReportModel value
            if (e.NewValue is ReportModel && !(m_BoundModel == e.NewValue))
            {
                m_BoundModel = e.NewValue as ReportModel;
                m_BoundModel.BindEvents(this);
            }

            // Reapply Animation
            (Resources["AnimateOpacity"] as Storyboard).Begin();
        }
        #endregion
    }
}
