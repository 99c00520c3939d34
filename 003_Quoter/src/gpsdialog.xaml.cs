/*
 * Lets the user pick a map location in a WPF dialog: a typed address is geocoded, the device
 * position can be followed, or the map can be clicked, and each choice sets SelectedCoordinates
 * and moves a hotspot marker. Moves to a geocoded or GPS point go through ZoomToResult, which
 * picks a zoom-out level from the distance travelled and starts a timer-driven animation: zoom out
 * step by step, recenter, pause, then zoom back in. Points carry latitude in X and longitude in Y
 * throughout. Geolocator and search callbacks reach the UI through the dispatcher, and
 * SaveThumbnail renders the current map to a temporary JPEG.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Windows.Devices.Geolocation;
using Telerik.Windows.Controls.Map;
using Quoter.Maps;
using Telerik.Windows.Controls;

namespace Quoter
{
    public partial class GPSDialog : Window
    {
        private const string _bingKey = "YOUR_BING_MAPS_KEY";
        /// <summary>
        /// Target of the running animation; ZoomOutFinished reads it to recenter the map, so it
        /// must be set before ZoomOut starts the timer.
        /// </summary>
        private results zoomResult;

        internal ObservableCollection<results> SearchResults { get; set; }
        internal string InitialSearch { get; set; }
        /// <summary>
        /// A value of (0,0), with either part zero, means no initial location; X is latitude and Y
        /// longitude.
        /// </summary>
        internal Point InitialCoordinates { get; set; }
        /// <summary>
        /// The point the dialog reports back, set by ZoomToResult and by clicking the map, with
        /// latitude in X and longitude in Y.
        /// </summary>
        internal Point SelectedCoordinates { get; set; }

        /// <summary>
        /// Floor for the zoom-out phase; SetZoomRangeBasedOnMove overwrites it before every
        /// animated move, so 7 only holds until the first one.
        /// </summary>
        private int iZoomOutLevel = 7;
        /// <summary>
        /// Level the zoom-in phase climbs back to; it is also the zoom-out floor for moves of 2 km
        /// or less.
        /// </summary>
        private int iZoomInLevel = 15;
        private DispatcherTimer zoomOutTimer = new DispatcherTimer();
        private DispatcherTimer zoomInTimer = new DispatcherTimer();
        private DispatcherTimer moveTimer = new DispatcherTimer();
        private Geolocator geoWatcher;

        public GPSDialog()
        {
            SearchResults = new ObservableCollection<results>();
            InitializeComponent();

            listResults.ItemsSource = SearchResults;
            // Each result is shown in the list by its formatted_address property.
            listResults.DisplayMemberPath = "formatted_address";
            
            zoomOutTimer.Interval = TimeSpan.FromMilliseconds(150);
            zoomInTimer.Interval = TimeSpan.FromMilliseconds(150);
            // Zoom steps fire every 150 ms, one level per tick, and the pause between recentering
            // and zooming in lasts 800 ms.
            moveTimer.Interval = TimeSpan.FromMilliseconds(800);
            
            zoomInTimer.Tick += zoomInTimer_Tick;
            zoomOutTimer.Tick += zoomOutTimer_Tick;
            moveTimer.Tick += moveTimer_Tick;
        }

        #region GPS Watcher
        private void OnGeoWatcher_PositionChanged(Geolocator sender, PositionChangedEventArgs e)
        {
            // Since this event is called every time there is a new location we can zoom the map.
            // You can set a threshold in the MovementThreshold and an DesiredAccuracy or ReportingInterval to better manage when this fires if this is a waste of cpu cycles

            results zoomTo = new results()
            {
                geometry = new geometry()
                {
                    location = new location()
                    {
                        lat = e.Position.Coordinate.Point.Position.Latitude,
                        lng = e.Position.Coordinate.Point.Position.Longitude
                    }
                }
            };

            // The Geolocator raises this event off the UI thread, so the move is marshalled
            // through the dispatcher; wrapping the position in a results object lets it share the
            // search path.
            Dispatcher.Invoke(new Action(() => ZoomToResult(zoomTo)));
        }

        private void OnGeoWatcher_StatusChanged(Geolocator sender, StatusChangedEventArgs e)
        {
            // Only Disabled and NoData produce a warning; every other status is ignored.
            switch (e.Status)
            {

                case PositionStatus.Disabled:
                    ShowSearchError("GPS location is disabled on your device.");
                    break;

                case PositionStatus.NoData:
                    ShowSearchError("No GPS data is available.");
                    break;
            }
        }
        #endregion

        #region Thumbnail
        internal string SaveThumbnail()
        {
            try
            {
                // Renders the map at its current on-screen size at 96 DPI, so what is saved
                // matches what the user sees.
                RenderTargetBitmap bitmap = new RenderTargetBitmap((int)radMap.ActualWidth, (int)radMap.ActualHeight, 96, 96, PixelFormats.Default);
                bitmap.Render(radMap);

                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));

                // GetTempFileName creates a unique empty file; appending ".jpg" yields a distinct
                // path, and that path is the one written and returned.
                string TempFileName = System.IO.Path.GetTempFileName() + ".jpg";

                FileStream Stream = File.OpenWrite(TempFileName);
                encoder.Save(Stream);
                Stream.Close();

                return TempFileName;
            }
            catch (Exception)
            {
            }

            // Any failure while rendering, encoding or writing ends here, so callers must treat
            // null as no thumbnail.
            return null;
        }
        #endregion


        #region Animation
        void moveTimer_Tick(object sender, EventArgs e)
        {
            // One-shot: stopping first means the pause happens once per move before the zoom-in
            // phase.
            moveTimer.Stop();
            ZoomIn();
        }

        void zoomInTimer_Tick(object sender, EventArgs e)
        {
            // Raises the zoom one level per tick until it reaches iZoomInLevel, then stops, ending
            // the animation.
            if (radMap.ZoomLevel < iZoomInLevel)
                radMap.ZoomLevel++;

            else
                zoomInTimer.Stop();
        }

        void zoomOutTimer_Tick(object sender, EventArgs e)
        {
            // Steps down one level per tick; once the level is at or below the floor the timer
            // stops and the move continues. A map already below the floor finishes on the first
            // tick.
            if (radMap.ZoomLevel > iZoomOutLevel)
            {
                radMap.ZoomLevel--;
            }

            else
            {
                zoomOutTimer.Stop();
                ZoomOutFinished(); //Next
            }
        }

        private void ZoomOut()
        {
            // If either phase is running the request is dropped; ZoomToResult has already replaced
            // zoomResult, so a zoom-out in progress recenters on the newer target.
            if (zoomOutTimer.IsEnabled || zoomInTimer.IsEnabled)
                return;

            zoomOutTimer.Start();
        }

        private void ZoomIn()
        {
            if (zoomOutTimer.IsEnabled || zoomInTimer.IsEnabled)
                return;
            
            zoomInTimer.Start();
        }

        /// <summary>
        /// Zoom out has finished.  Wait a second and then move map to new position.
        /// </summary>
        private void ZoomOutFinished()
        {
            // The map jumps to the target while zoomed out, then moveTimer adds the pause before
            // zooming back in.
            radMap.Center = new Telerik.Windows.Controls.Map.Location(zoomResult.geometry.location.lat, zoomResult.geometry.location.lng);
            moveTimer.Start();
        }

        #endregion


        #region UI Events
        private void OnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void OnMap_Loaded(object sender, RoutedEventArgs e)
        {
            // Deferred through BeginInvoke so the provider is set and the initial location handled
            // after the Loaded event has finished.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var osmProvider = new OpenStreetMapProvider() { StandardModeUserAgent = "SytaBex" };
                osmProvider.IsTileCachingEnabled = true;

                radMap.Provider = osmProvider;

                busyIndicator.IsBusy = false;

                // See we have a location, if so lets load that up
                if (InitialCoordinates.X != 0 && InitialCoordinates.Y != 0)
                {
                    ZoomToResult(new results()
                    {
                        geometry = new geometry()
                        {
                            location = new location()
                            {
                                lat = InitialCoordinates.X,
                                lng = InitialCoordinates.Y
                            }
                        }
                    });
                }
                else if (!String.IsNullOrWhiteSpace(InitialSearch))
                {
                    textSearchBox.Text = InitialSearch;
                    StartSearch();
                }

            }));
        }

        private void OnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Multi-line addresses become one comma-separated query before geocoding.
            textSearchBox.Text = textSearchBox.Text.Replace(Environment.NewLine, ", ");
            StartSearch();
        }

        private void StartSearch()
        {
            stackWarning.Visibility = Visibility.Collapsed;
            textWarning.Text = String.Empty;

            busyIndicator.IsBusy = true;

            // A new GeoCodeSearch is made for each search, with its own handlers, and the busy
            // indicator stays on until a completion or failure handler clears it.
            GeoCodeSearch geo = new GeoCodeSearch();
            geo.SearchComplete += new EventHandler<GeoCodeSearch.GeoCodeSearchSuccessEventArgs>(OnSearchComplete);
            geo.SearchFailed += new EventHandler<GeoCodeSearch.GeoCodeExceptionEventArgs>(OnSearchFailed);
            geo.Search(textSearchBox.Text);
        }

        private void OnSearchComplete(object sender, GeoCodeSearch.GeoCodeSearchSuccessEventArgs args)
        {
            // Old results are cleared first, so any status other than OK leaves the list empty;
            // only ZERO_RESULTS shows a message.
            SearchResults.Clear();

            GoogleGeoCodeResponse response = args.Response;

            if (response.status == "OK")
            {
                foreach (results result in response.results)
                {
                    SearchResults.Add(result);
                }

                // Selecting the first result raises SelectionChanged, which animates the map to
                // it.
                listResults.SelectedIndex = 0;
            }
            else if (response.status == "ZERO_RESULTS")
                ShowSearchError("No results");

            busyIndicator.IsBusy = false;
        }

        private void OnSearchFailed(object sender, GeoCodeSearch.GeoCodeExceptionEventArgs args)
        {
            // ShowSearchError also clears the busy indicator that StartSearch turned on.
            ShowSearchError(args.Error.Message);
        }
        #endregion

        #region Locations
        private void OnMyLocation_Click(object sender, RoutedEventArgs e)
        {
            // The access request runs on a thread pool thread; the watcher's events then arrive
            // off the UI thread and are marshalled by their handlers.
            Task.Run(async () =>
            {
                GeolocationAccessStatus accessStatus = await Geolocator.RequestAccessAsync();

                // Only Allowed is handled; a denied or unspecified status does nothing and shows
                // no message.
                switch (accessStatus)
                {
                    case GeolocationAccessStatus.Allowed:
                        // MovementThreshold is in metres, so position events fire only after the
                        // device moves at least 20 m.
                        geoWatcher = new Geolocator { DesiredAccuracy = PositionAccuracy.Default, MovementThreshold = 20 };

                        geoWatcher.StatusChanged += OnGeoWatcher_StatusChanged;
                        geoWatcher.PositionChanged += OnGeoWatcher_PositionChanged;

                        await Task.Delay(500);  // Need to wait here to get the watcher events.
                        break;
                }

            });
        }

        void ZoomToResult(results result)
        {
            // Distance from the current centre to the target sets the zoom-out floor; for example,
            // a move of 1000 km gives level 6, so from level 15 the map takes nine 150 ms steps
            // out, recenters, pauses, then nine steps back in.
            Point center = new Point(radMap.Center.Latitude, radMap.Center.Longitude);
            Point keypress = new Point(result.geometry.location.lat, result.geometry.location.lng);

            SetZoomRangeBasedOnMove(DistanceBetweenPoints(keypress, center));
            zoomResult = result;
            SelectedCoordinates = keypress;

            // The marker is placed at the target right away, before the animation reaches it.
            hotSpot.Visibility = Visibility.Visible;
            MapLayer.SetLocation(hotSpot, new Telerik.Windows.Controls.Map.Location(keypress.X, keypress.Y));
            ZoomOut();
        }
        #endregion

        #region Results List
        private void OnResultsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a single newly added results item triggers a move; clearing the list adds
            // nothing and is ignored.
            if (e.AddedItems.Count == 1)
            {
                if (e.AddedItems[0] is results)
                    ZoomToResult(e.AddedItems[0] as results);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Set zoom out range. The further the move the more zoomed out we go.
        /// </summary>
        private void SetZoomRangeBasedOnMove(double distance)
        {
            // Thresholds are in kilometres, checked from the largest down; for example 400 km
            // falls through to level 7, 50 km to level 10. Moves of 2 km or less use iZoomInLevel,
            // so a map already at that level recenters on the first tick.
            if (distance > 2500)
                iZoomOutLevel = 4;

            else if (distance > 1500)
                iZoomOutLevel = 5;

            else if (distance > 500)
                iZoomOutLevel = 6;

            else if (distance > 300)
                iZoomOutLevel = 7;

            else if (distance > 200)
                iZoomOutLevel = 8;

            else if (distance > 100)
                iZoomOutLevel = 9;

            else if (distance > 25)
                iZoomOutLevel = 10;

            else if (distance > 10)
                iZoomOutLevel = 11;

            else if (distance > 2)
                iZoomOutLevel = 12;

            else
                iZoomOutLevel = iZoomInLevel;
        }
        #endregion

        #region Get zoom distance
        double DistanceBetweenPoints(Point point1, Point point2)
        {
            double radiansOverDegrees = (3.1415926538 / 180.0);

            double lat1InRadians = point1.X * radiansOverDegrees;
            double long1InRadians = point1.Y * radiansOverDegrees;
            double lat2InRadians = point2.X * radiansOverDegrees;
            double long2InRadians = point2.Y * radiansOverDegrees;

            // Spherical law of cosines: this sum equals cos(lat1)cos(lat2)cos(long1 - long2) +
            // sin(lat1)sin(lat2), the cosine of the central angle between the points.
            double nDistance = Math.Cos(lat1InRadians) *
                               Math.Cos(lat2InRadians) *
                               Math.Cos(long1InRadians) *
                               Math.Cos(long2InRadians) +
                               Math.Cos(lat1InRadians) *
                               Math.Sin(long1InRadians) *
                               Math.Cos(lat2InRadians) *
                               Math.Sin(long2InRadians) +
                               Math.Sin(lat1InRadians) *
                               Math.Sin(lat2InRadians);

            double nRadius = Math.Acos(nDistance);
            // The central angle in radians is multiplied by 6371 to give the result in kilometres.
            double nKilometers = 6371 * nRadius;

            return nKilometers;
        }

        #endregion

        private void OnMap_Click(object sender, MapMouseRoutedEventArgs eventArgs)
        {
            // A click only moves the marker and the selection; the map does not move or zoom.
            SelectedCoordinates = new Point(eventArgs.Location.Latitude, eventArgs.Location.Longitude);
            MapLayer.SetLocation(hotSpot, eventArgs.Location);
            hotSpot.Visibility = Visibility.Visible;
        }

        #region Error
        private void ShowSearchError(string message)
        {
            // Goes through the application dispatcher so Geolocator and search callbacks can call
            // it from any thread.
            Application.Current.Dispatcher.Invoke(new Action(() => 
            {
                busyIndicator.IsBusy = false;
                stackWarning.Visibility = Visibility.Visible;
                textWarning.Text = message;
            }));
        }
        #endregion
    }
}
