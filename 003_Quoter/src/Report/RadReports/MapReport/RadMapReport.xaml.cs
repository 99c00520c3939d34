/*
 * Code-behind for a map report view: when the map loads it sets a cached OpenStreetMap tile
 * provider and fits the view to every item in the information layer. The same fitting runs from
 * the best-view button, and when a ReportDataRefreshed event arrives on the UI thread for the
 * report bound as this control's DataContext. Panning, finished zooms and any change to the data
 * filter's descriptors all call RefreshSummary. RefreshSummary hands the current viewport and the
 * filtered quotes to the ViewModel, so totals stay in step with what is on screen.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Map;
using Telerik.Windows.Data;
using Quoter.Events;

#nullable disable

namespace Quoter.Report.RadReports.MapReport;

public partial class RadMapReport : UserControl
{
    // Members
    private const string _bingKey = "YOUR_BING_MAPS_KEY";
    private const string _azureMapsKey = "YOUR_AZURE_MAPS_KEY";
    
    // Constructor
    public RadMapReport()
    {
        InitializeComponent();

        Global.EventAggregator.GetEvent<ReportDataRefreshed>().Subscribe(report =>
        {
            // Only the report bound to this control re-fits its map; refreshes of other reports
            // are ignored.
            if (report != null && report == DataContext) GetBestView();
        }, Prism.Events.ThreadOption.UIThread);
    }

    private void OnMap_Loaded(object sender, RoutedEventArgs e)
    {
        // AutomationManager is static, so this turns off Telerik automation peers for every
        // Telerik control, not only this map.
        AutomationManager.AutomationMode = AutomationMode.Disabled;
        var provider = new OpenStreetMapProvider { StandardModeUserAgent = "SytaBex" };
        provider.IsTileCachingEnabled = true;
        map.Provider = provider;
        map.ZoomLevel = 6;

        GetBestView();
    }

    private void OnBestViewButton_Click(object sender, RoutedEventArgs e) { GetBestView(); }

    private void GetBestView()
    {
        var rect = informationLayer.GetBestView(informationLayer.Items.Cast<object>());
        // Assigning the map lets the rectangle compute its ZoomLevel and Center against this map
        // control.
        rect.MapControl = map;
        // Zooms one level further out than the exact fit, e.g. a fitted level of 9 gives 8,
        // leaving margin around the outermost items.
        map.ZoomLevel = rect.ZoomLevel - 1;
        map.Center = rect.Center;
    }

    private void RefreshSummary()
    {
        // Does nothing unless the DataContext is the map ViewModel.
        if (DataContext is not null && DataContext is ViewModel vm)
        {
            // Force a visual refresh of the list as by default new items are only shown in the list
            // on an evaluation of the list
            foreach (var quote in vm.Quotes.OrderBy(q => q.QuoteNumber)) { }
            
            // Only quotes that pass the data filter are totalled, and UpdateActiveArea further
            // limits them to the visible rectangle.
            vm.UpdateActiveArea(map.LocationRect, dataFilter.FilteredSource.Cast<QuoteItem>());
        }
    }

    private void OnMapCenter_Changed(object sender, EventArgs e) { RefreshSummary(); }

    private void OnMap_ZoomingFinished(object sender, RoutedEventArgs e) { RefreshSummary(); }

    /// <summary>
    /// Both kinds of change are hooked: edits to an existing descriptor, and descriptors being
    /// added or removed.
    /// </summary>
    private void OnFilter_Loaded(object sender, RoutedEventArgs e)
    {
        (sender as RadDataFilter).FilterDescriptors.ItemChanged += FilterDescriptors_ItemChanged;
        (sender as RadDataFilter).FilterDescriptors.CollectionChanged += FilterDescriptors_CollectionChanged;
    }

    private void FilterDescriptors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) { RefreshSummary(); }

    private void FilterDescriptors_ItemChanged(object sender, ItemChangedEventArgs<IFilterDescriptor> e) { RefreshSummary(); }
} // End of RadMapReport class
