/*
 * Code-behind for a check-in map that sets up an OpenStreetMap tile provider, fits the view around
 * the markers in the information layer, and passes the visible area and the filtered check-ins to
 * the view model. The view is refitted when the map loads, when the best-view button is clicked,
 * and when a ReportDataRefreshed event names this control's data context. Panning, zooming and
 * filter edits only refresh the summary.
 */
namespace Quoter.Report.RadReports.CheckInMapReport
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Serialization;

    using Telerik.Windows.Controls.Data.DataFilter;

    using Quoter.Events;

    using Prism.Events;

    using Telerik.Windows.Automation.Peers;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Map;
    using Telerik.Windows.Data;

    /// <summary>
    /// Interaction logic for RadCheckInMapReport.xaml
    /// </summary>
    public partial class RadCheckInMapReport : UserControl
    {
        public RadCheckInMapReport()
        {
            this.InitializeComponent();
            // Runs on the UI thread because the handler changes the map, and it ignores events
            // published for other reports.
            Global.EventAggregator.GetEvent<ReportDataRefreshed>().Subscribe(report =>
            {
                if (report == this.DataContext)
                {
                    this.GetBestView();
                }
            }, ThreadOption.UIThread);
        }

        private void OnMap_Loaded(object sender, RoutedEventArgs e)
        {
            AutomationManager.AutomationMode = AutomationMode.Disabled;
            this.map.Provider = new OpenStreetMapProvider() { StandardModeUserAgent = "SytaBex", IsTileCachingEnabled = true };
            // This starting zoom is kept if the layer has no items to fit.
            this.map.ZoomLevel = 6;
            this.GetBestView();
        }

        private void OnBestViewButton_Click(object sender, RoutedEventArgs e)
        {
            this.GetBestView();
        }

        private void GetBestView()
        {
            var items = this.informationLayer.Items?.Cast<object>().ToArray();
            // With no markers there is nothing to fit, so the view and the summary are left
            // unchanged.
            if (items == null || items.Length == 0)
            {
                return;
            }

            var locationRect = this.informationLayer.GetBestView(items);
            // The rectangle is given the map control so that its extent can be turned into a zoom
            // level for this map.
            locationRect.MapControl = this.map;
            // Zooming one level further out than the tight fit leaves a margin around the outer
            // markers; for example, a fitted level of 10 becomes 9.
            this.map.ZoomLevel = locationRect.ZoomLevel - 1;
            this.map.Center = locationRect.Center;
            this.RefreshSummary();
        }

        private void RefreshSummary()
        {
            // Skipped until a ViewModel is the data context and the filter has produced its
            // filtered source.
            if (this.DataContext is ViewModel vm && this.dataFilter.FilteredSource != null)
            {
                vm.UpdateActiveArea(this.map.LocationRect, this.dataFilter.FilteredSource.Cast<CheckInItem>());
            }
        }

        private void OnMapCenter_Changed(object sender, EventArgs e)
        {
            this.RefreshSummary();
        }

        private void OnMap_ZoomingFinished(object sender, RoutedEventArgs e)
        {
            this.RefreshSummary();
        }

        private void OnFilter_Loaded(object sender, RoutedEventArgs e)
        {
            RadDataFilter filter = (RadDataFilter)sender;
            filter.FilterDescriptors.ItemChanged += this.FilterDescriptors_ItemChanged;
            filter.FilterDescriptors.CollectionChanged += this.FilterDescriptors_CollectionChanged;
        }

        private void FilterDescriptors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RefreshSummary();
        }

        private void FilterDescriptors_ItemChanged(object sender, ItemChangedEventArgs<IFilterDescriptor> e)
        {
            this.RefreshSummary();
        }
    }
}
