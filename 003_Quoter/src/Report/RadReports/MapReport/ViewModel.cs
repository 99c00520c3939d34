/*
 * Holds the quotes behind the map report and the totals shown beside it. Refresh starts a
 * background fetch that runs the report definition, parses each JSON row into a QuoteItem, adds
 * the batch to Quotes on the UI dispatcher, and then raises both the local and base refresh
 * notifications. The local handler rescales each quote's Radius by sales value and notifies the
 * user and team name lists. The view calls UpdateActiveArea with the current viewport and filtered
 * items to total sales per status. IsBusy and NeedsRefresh decide whether Refresh fetches again or
 * only re-raises ReportDataRefreshed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json.Linq;
using Quoter.Extensions;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Map;
#nullable disable

namespace Quoter.Report.RadReports.MapReport;

public class ViewModel : ReportBase
{
    // Members
    private System.Threading.Tasks.Task m_RefreshTask;

    // Constructors
    public ViewModel()
    {
        // Starts empty so Quotes is never null for bindings or SetRadii.
        Quotes = [];
        ReportDataRefreshed += ViewModel_ReportDataRefreshed;
        // Matches the zoom level the map sets when it loads.
        MapZoomLevel = 6;
    }

    // Event handlers
    private void ViewModel_ReportDataRefreshed(object sender, EventArgs e)
    {
        SetRadii();
        OnPropertyChanged(nameof(EnumerateUserNames));
        OnPropertyChanged(nameof(EnumerateTeamNames));
    }

    // Methods
    private void SetRadii()
    {
        // Radii stay unchanged until both bounds are non-zero; after that, setting either bound
        // recomputes them.
        if (Quotes.Count > 0 && m_maxRadius != 0 && m_minRadius != 0)
        {
            var min = 0d;
            var max = 0d;

            min = Quotes.Min(q => q.SalesValue);
            max = Quotes.Max(q => q.SalesValue);
            foreach (var q in Quotes)
            {
                // Linear scale of sales into the radius range, e.g. min 100, max 500, radii 5 to
                // 25: sales 300 gives 200/400*20+5 = 15. Math.Max stops division by zero when all
                // values are equal, and then every quote gets the minimum radius.
                q.Radius = (q.SalesValue - min) / Math.Max(max - min, 1) * (m_maxRadius - m_minRadius) + m_minRadius;
            } // End of foreach statement
        }
    }

    internal override event EventHandler ReportDataRefreshed;

    public override void Refresh()
    {
        // A busy or up-to-date model does not fetch again; it re-raises the event so the handler
        // reruns against the existing quotes.
        if (!IsBusy && NeedsRefresh)
        {
            IsBusy = true;
            // The fetch runs off the UI thread, which is why every change to the bound Quotes goes
            // through the dispatcher.
            m_RefreshTask = System.Threading.Tasks.Task.Run(Task_FetchData);
        }
        else
            ReportDataRefreshed?.Invoke(this, null);
    }

    private async System.Threading.Tasks.Task Task_FetchData()
    {
        try
        {
            // Setup parameter list
            Status = "Downloading data...";
            // Existing quotes are cleared on the UI thread before downloading, so the list is
            // empty while the fetch runs.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => Quotes.Clear()));
            var eReturn = await Global.Session.RunReportAsync(Definition, GetAvailableExecutionParameters());
            // A null result and an empty list both end with a "No data retrieved." status and
            // leave NeedsRefresh set.
            if (eReturn is not null)
            {
                Status = "Formatting data...";
                if (eReturn.Count == 0)
                    Status = "No data retrieved.";
                else
                {
                    m_RawData = [.. eReturn];

                    // Items are built off the UI thread, then added in one dispatcher call.
                    var newQuoteList = new List<QuoteItem>();
                    foreach (var json in eReturn)
                    {
                        var qi = new QuoteItem();
                        var jsonObject = JObject.Parse(json);
                        // Property returns null for a missing field, so the .Value access throws;
                        // the catch block then reports the error and keeps NeedsRefresh set.
                        qi.QuoteID = jsonObject.Property("idquote").Value.ToString().SafeToInt32();
                        qi.Client = jsonObject.Property("clientname").Value.ToString();
                        qi.Status = jsonObject.Property("status").Value.ToString();
                        qi.UserName = jsonObject.Property("username").Value.ToString();
                        qi.QuoteNumber = jsonObject.Property("quotenumber").Value.ToString();
                        qi.UserID = jsonObject.Property("fiduser").Value.ToString().SafeToInt32();
                        qi.SalesValue = jsonObject.Property("averagesalesprice").Value.ToString().SafeToDouble();
                        qi.GPValue = jsonObject.Property("averagegrossprofit").Value.ToString().SafeToDouble();
                        qi.TeamName = jsonObject.Property("teamname").Value.ToString();
                        qi.Coordinates = new Location(jsonObject.Property("latitude").Value.ToString().SafeToDouble(), jsonObject.Property("longitude").Value.ToString().SafeToDouble());
                        // Items display only between zoom levels 3 and 18.
                        qi.ZoomRange = new ZoomRange(3, 18);
                        qi.BaseZoomLevel = 10;
                        // PointRadius is copied into each item only here, so later changes affect
                        // only the next fetch.
                        qi.PointRadius = PointRadius;
                        newQuoteList.Add(qi);
                    }

                    System.Windows.Application.Current.Dispatcher.Invoke(() => Quotes.AddRange(newQuoteList));
                    // The local event fires first, so radii and name lists are already updated
                    // when the base notification reaches the view.
                    ReportDataRefreshed?.Invoke(this, null);
                    NotifyReportDataRefreshed();
                    // Cleared only after a fetch that returns rows; a null or empty result leaves
                    // it set, so the next Refresh fetches again.
                    NeedsRefresh = false;
                }
            }
            else
                Status = "No data retrieved.";
        }
        catch (Exception ex)
        {
            // Any failure marks the data stale, so the next Refresh retries.
            NeedsRefresh = true;
            Status = "An error occurred formatting the data. " + ex.Message;
        }
        finally { IsBusy = false; }
    } // End of Task_FetchData method

    internal void UpdateActiveArea(LocationRect mapArea, IEnumerable<QuoteItem> filteredList)
    {
        double accepted = 0, draft = 0, active = 0, rejected = 0;
        // Quotes outside the map rectangle are excluded before totalling.
        var visibleItems = filteredList.Where(item => mapArea.Contains(item.Coordinates));
        foreach (var item in visibleItems)
        {
            // Matching is exact and case-sensitive; any other status adds to no total.
            switch (item.Status)
            {
                case "Active": active += item.SalesValue; break;
                case "Draft": draft += item.SalesValue; break;
                case "Accepted": accepted += item.SalesValue; break;
                case "Rejected": rejected += item.SalesValue; break;
            } // End of switch statement
        } // End of foreach statement
        // Each setter raises PropertyChanged only when its total actually changes.
        VisibleRejectedValue = rejected;
        VisibleDraftValue = draft;
        VisibleActiveValue = active;
        VisibleAcceptedValue = accepted;
    }

    // Properties
    public ObservableCollection<QuoteItem> Quotes { get; set; }
    
    private double m_minRadius;
    /// <summary>
    /// Setting the bound rescales every quote's radius at once.
    /// </summary>
    public double MinRadius
    {
        get { return m_minRadius; }
        set
        {
            m_minRadius = value;
            SetRadii();
        }
    } // End of MinRadius property
    
    private double m_maxRadius;
    public double MaxRadius
    {
        get { return m_maxRadius; }
        set
        {
            m_maxRadius = value;
            SetRadii();
        }
    } // End of MaxRadius property
    
    private double m_pointRadius;
    public double PointRadius
    {
        get { return m_pointRadius; }
        set { m_pointRadius = value; }
    } // End of PointRadius property

    private int m_MapZoomLevel;
    public int MapZoomLevel
    {
        get { return m_MapZoomLevel; }
        set
        {
            if (m_MapZoomLevel != value)
            {
                m_MapZoomLevel = value;
                OnPropertyChanged(nameof(MapZoomLevel));
            }
        }
    } // End of MapZoomLevel property

    private bool m_FiltersVisible = true;
    public bool FiltersVisible
    {
        get { return m_FiltersVisible; }
        set
        {
            if (m_FiltersVisible != value)
            {
                m_FiltersVisible = value;
                OnPropertyChanged(nameof(FiltersVisible));
            }
        }
    } // End of FiltersVisible property

    public IEnumerable<string> EnumerateUserNames
    {
        get
        {
            // Reads from a snapshot of Quotes; DistinctBy keeps the first quote for each name, and
            // the names are then sorted.
            foreach (var q in Quotes.ToArray().DistinctBy(q => q.UserName).OrderBy(q => q.UserName))
                yield return q.UserName;
        }
    } // End of EnumerateUserNames

    public IEnumerable<string> EnumerateTeamNames
    {
        get
        {
            foreach (var q in Quotes.ToArray().DistinctBy(q => q.TeamName).OrderBy(q => q.TeamName))
                yield return q.TeamName;
        }
    } // End of EnumerateTeamNames

    /// <summary>
    /// Created on first access, then the same instance is returned every time.
    /// </summary>
    private DelegateCommand m_ToggleFilterVisibilityCommand = null;
    public DelegateCommand ToggleFilterVisibilityCommand
    {
        get
        {
            if (m_ToggleFilterVisibilityCommand is null)
                m_ToggleFilterVisibilityCommand = new DelegateCommand(ToggleFilterVisibilityCommand_Execute);

            return m_ToggleFilterVisibilityCommand;
        }
    } // End of ToggleFilterVisibilityCommand property
    /// <summary>
    /// Flips the filter panel; the setter raises PropertyChanged for the view.
    /// </summary>
    private void ToggleFilterVisibilityCommand_Execute(object commandParameter) { FiltersVisible = !FiltersVisible; }

    private double m_VisibleActiveValue;
    public double VisibleActiveValue
    {
        get { return m_VisibleActiveValue; }
        set
        {
            if (m_VisibleActiveValue != value)
            {
                m_VisibleActiveValue = value;
                OnPropertyChanged(nameof(VisibleActiveValue));
            }
        }
    } // End of VisibleActiveValue property

    private double m_VisibleAcceptedValue;
    public double VisibleAcceptedValue
    {
        get { return m_VisibleAcceptedValue; }
        set
        {
            if (m_VisibleAcceptedValue != value)
            {
                m_VisibleAcceptedValue = value;
                OnPropertyChanged(nameof(VisibleAcceptedValue));
            }
        }
    } // End of VisibleAcceptedValue property

    private double m_VisibleDraftValue;
    public double VisibleDraftValue
    {
        get { return m_VisibleDraftValue; }
        set
        {
            if (m_VisibleDraftValue != value)
            {
                m_VisibleDraftValue = value;
                OnPropertyChanged(nameof(VisibleDraftValue));
            }
        }
    } // End of VisibleDraftValue property

    private double m_VisibleRejectedValue;
    public double VisibleRejectedValue
    {
        get { return m_VisibleRejectedValue; }
        set
        {
            if (m_VisibleRejectedValue != value)
            {
                m_VisibleRejectedValue = value;
                OnPropertyChanged(nameof(VisibleRejectedValue));
            }
        }
    } // End of VisibleRejectedValue property
}
