/*
 * Loads check-in records for a map report, turns each JSON row into a map item with coordinates
 * and a per-user marker colour, and tracks how many items lie inside the visible map area. Refresh
 * starts FetchData on a worker thread only when the report is not busy and needs a refresh;
 * otherwise it just raises ReportDataRefreshed. FetchData empties the bound collections on the UI
 * dispatcher, runs the report, parses rows with CreateItem, colours them with AssignUserColours,
 * then refills the collections on the dispatcher. UpdateActiveArea recomputes VisibleCheckInCount
 * from the current map bounds and the filtered items.
 */
using SytaBex.ClientAPI;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Quoter.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls.Map;

namespace Quoter.Report.RadReports.CheckInMapReport
{
    public class ViewModel : ReportBase
    {
        /// <summary>
        /// Fixed palette handed out in order to the first twelve user groups; CreateUserColour
        /// generates colours for any group beyond that.
        /// </summary>
        private static readonly Color[] UserColours =
        {
            Color.FromRgb(37, 99, 235),
            Color.FromRgb(220, 38, 38),
            Color.FromRgb(22, 163, 74),
            Color.FromRgb(147, 51, 234),
            Color.FromRgb(234, 88, 12),
            Color.FromRgb(8, 145, 178),
            Color.FromRgb(219, 39, 119),
            Color.FromRgb(101, 163, 13),
            Color.FromRgb(79, 70, 229),
            Color.FromRgb(15, 118, 110),
            Color.FromRgb(180, 83, 9),
            Color.FromRgb(124, 58, 237)
        };

        private int m_MapZoomLevel = 6;
        private int m_VisibleCheckInCount;
        private bool m_FiltersVisible = true;

        public ObservableCollection<CheckInItem> CheckIns { get; } = new ObservableCollection<CheckInItem>();
        public ObservableCollection<UserLegendItem> UserLegend { get; } = new ObservableCollection<UserLegendItem>();

        public ViewModel()
        {
        }

        public int MapZoomLevel
        {
            get => m_MapZoomLevel;
            set
            {
                if (m_MapZoomLevel != value)
                {
                    m_MapZoomLevel = value;
                    OnPropertyChanged(nameof(MapZoomLevel));
                }
            }
        }

        public bool FiltersVisible
        {
            get => m_FiltersVisible;
            set
            {
                if (m_FiltersVisible != value)
                {
                    m_FiltersVisible = value;
                    OnPropertyChanged(nameof(FiltersVisible));
                }
            }
        }

        public int VisibleCheckInCount
        {
            get => m_VisibleCheckInCount;
            set
            {
                if (m_VisibleCheckInCount != value)
                {
                    m_VisibleCheckInCount = value;
                    OnPropertyChanged(nameof(VisibleCheckInCount));
                }
            }
        }

        /// <summary>
        /// Both lists are rebuilt from CheckIns on every read, so FetchData raises change
        /// notifications for them after reloading rather than storing them.
        /// </summary>
        public IEnumerable<string> EnumerateUserNames => CheckIns.Select(item => item.UserName).Where(value => !string.IsNullOrWhiteSpace(value)).Distinct().OrderBy(value => value);
        public IEnumerable<string> EnumerateTeamNames => CheckIns.Select(item => item.TeamName).Where(value => !string.IsNullOrWhiteSpace(value)).Distinct().OrderBy(value => value);

        internal override event EventHandler ReportDataRefreshed;

        public override void Refresh()
        {
            if (!IsBusy && NeedsRefresh)
            {
                IsBusy = true;
                // FetchData runs on the thread pool, so any work that touches the bound
                // collections has to go back through the dispatcher.
                Task.Run(FetchData);
            }
            else
            {
                ReportDataRefreshed?.Invoke(this, EventArgs.Empty);
            }
        }

        private async Task FetchData()
        {
            try
            {
                Status = "Downloading data...";
                // The collections are bound to the UI, so clearing them happens on the UI thread
                // before the download starts.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CheckIns.Clear();
                    UserLegend.Clear();
                });

                var results = await Global.Session.RunReportAsync(Definition, GetAvailableExecutionParameters());
                if (results == null || results.Count == 0)
                {
                    Status = "No data retrieved.";
                    // An empty result still counts as a completed refresh, so later Refresh calls
                    // only raise the event until NeedsRefresh is set again.
                    NeedsRefresh = false;
                    ReportDataRefreshed?.Invoke(this, EventArgs.Empty);
                    NotifyReportDataRefreshed();
                    return;
                }

                Status = "Formatting data...";
                m_RawData = results.ToArray<object>();

                List<CheckInItem> items = results.Select(CreateItem).ToList();
                // Colours are assigned before the items are added, so each item already has its
                // brushes when the UI first sees it.
                List<UserLegendItem> userLegend = AssignUserColours(items);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CheckIns.AddRange(items);
                    UserLegend.AddRange(userLegend);
                });

                OnPropertyChanged(nameof(EnumerateUserNames));
                OnPropertyChanged(nameof(EnumerateTeamNames));
                // Right after loading, every item counts as visible until UpdateActiveArea narrows
                // the count to the map area.
                VisibleCheckInCount = items.Count;
                NeedsRefresh = false;
                ReportDataRefreshed?.Invoke(this, EventArgs.Empty);
                NotifyReportDataRefreshed();
            }
            catch (Exception exception)
            {
                // On failure NeedsRefresh stays true, so the next Refresh tries again, and no
                // refreshed events are raised; IsBusy is cleared in the finally block either way.
                NeedsRefresh = true;
                Status = "An error occurred formatting the data. " + exception.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private static CheckInItem CreateItem(string json)
        {
            // Keys are looked up without regard to case through Value, and each token goes through
            // a Safe conversion extension; zoom range 3 to 18 and base level 10 are the same for
            // every item.
            JObject obj = JObject.Parse(json);
            return new CheckInItem
            {
                MemoID = Value(obj, "idMemo").SafeToInt32(),
                Title = Value(obj, "Title").SafeToString(),
                Notes = Value(obj, "Notes").SafeToString(),
                CheckInDate = Value(obj, "CheckInDate").SafeToDateTime(),
                UserID = Value(obj, "fidUser").SafeToInt32(),
                UserName = Value(obj, "UserName").SafeToString(),
                TeamName = Value(obj, "TeamName").SafeToString(),
                ClientName = Value(obj, "ClientName").SafeToString(),
                ParentCompany = Value(obj, "ParentCompany").SafeToString(),
                QuoteNumber = Value(obj, "QuoteNumber").SafeToString(),
                Coordinates = new Location(Value(obj, "Latitude").SafeToDouble(), Value(obj, "Longitude").SafeToDouble()),
                ZoomRange = new ZoomRange(3, 18),
                BaseZoomLevel = 10
            };
        }

        internal static List<UserLegendItem> AssignUserColours(List<CheckInItem> items)
        {
            // A non-zero UserID identifies a user; otherwise the name does, compared without case,
            // so UserID 0 rows named "Ann" and "ann" share one group and one colour. Sorting by
            // name, then id, makes colour order follow alphabetical order.
            var groups = items.GroupBy(item => item.UserID != 0 ? "id:" + item.UserID : "name:" + item.UserName, StringComparer.OrdinalIgnoreCase)
                              .OrderBy(group => group.First().UserName, StringComparer.CurrentCultureIgnoreCase)
                              .ThenBy(group => group.First().UserID)
                              .ToList();

            List<UserLegendItem> legend = new List<UserLegendItem>();
            for (int index = 0; index < groups.Count; index++)
            {
                var group = groups[index];
                // A blank name becomes "Unknown user", and the trimmed name is written back to
                // every item so the items and the legend show the same text.
                string userName = string.IsNullOrWhiteSpace(group.First().UserName) ? "Unknown user" : group.First().UserName.Trim();
                Color colour = CreateUserColour(index);
                var brush = new SolidColorBrush(colour);
                var fillBrush = new SolidColorBrush(colour) { Opacity = 0.42 };
                // Freezing lets these brushes, created on the worker thread, be used by the UI
                // thread; the fill is the same colour at 0.42 opacity.
                brush.Freeze();
                fillBrush.Freeze();

                foreach (CheckInItem item in group)
                {
                    item.UserName = userName;
                    item.MarkerBrush = brush;
                    item.MarkerFillBrush = fillBrush;
                }

                legend.Add(new UserLegendItem { UserName = userName, MarkerBrush = brush });
            }

            return legend;
        }

        private static Color CreateUserColour(int index)
        {
            if (index < UserColours.Length)
            {
                return UserColours[index];
            }

            // Hues step by 137.508 degrees from 210 and are then converted from HSL with fixed
            // saturation and lightness. For index 12 the hue is 1860.096 mod 360 = 60.096, so
            // huePrime is 1.0016, c is 0.6528, x is about 0.6518 and match is 0.1536, which gives
            // RGB (205, 206, 39).
            double hue = (210 + index * 137.508) % 360;
            double lightness = 0.48;
            double saturation = 0.68;
            double c = (1 - Math.Abs(2 * lightness - 1)) * saturation;
            double huePrime = hue / 60;
            double x = c * (1 - Math.Abs(huePrime % 2 - 1));
            double red = 0;
            double green = 0;
            double blue = 0;

            // Each branch covers one 60-degree sector of the hue circle and decides which channels
            // get the chroma c and the intermediate value x.
            if (huePrime < 1) { red = c; green = x; }
            else if (huePrime < 2) { red = x; green = c; }
            else if (huePrime < 3) { green = c; blue = x; }
            else if (huePrime < 4) { green = x; blue = c; }
            else if (huePrime < 5) { red = x; blue = c; }
            else { red = c; blue = x; }

            // Adding match lifts every channel by the same amount, so the colour reaches the
            // requested lightness.
            double match = lightness - c / 2;
            return Color.FromRgb(
                (byte)Math.Round((red + match) * 255),
                (byte)Math.Round((green + match) * 255),
                (byte)Math.Round((blue + match) * 255));
        }

        private static JToken Value(JObject value, string propertyName)
        {
            return value.GetValue(propertyName, StringComparison.OrdinalIgnoreCase);
        }

        internal void UpdateActiveArea(LocationRect mapArea, IEnumerable<CheckInItem> filteredItems)
        {
            // Only filtered items whose coordinates fall inside the current map rectangle are
            // counted. Items hidden by the filters never count, even when they are on screen.
            VisibleCheckInCount = filteredItems.Count(item => mapArea.Contains(item.Coordinates));
        }
    }
}
