// Stand-in for Telerik UI for WPF: RadMap (Telerik.Windows.Controls.Map: Location, LocationRect, ZoomRange, layers, map providers).
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Map
{
    public struct Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public static bool operator ==(Location a, Location b) => a.Latitude == b.Latitude && a.Longitude == b.Longitude;
        public static bool operator !=(Location a, Location b) => !(a == b);
        public override bool Equals(object obj) => obj is Location other && this == other;
        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);
    }

    public struct ZoomRange
    {
        public ZoomRange(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public int Min { get; set; }
        public int Max { get; set; }

        public static bool operator ==(ZoomRange a, ZoomRange b) => a.Min == b.Min && a.Max == b.Max;
        public static bool operator !=(ZoomRange a, ZoomRange b) => !(a == b);
        public override bool Equals(object obj) => obj is ZoomRange other && this == other;
        public override int GetHashCode() => HashCode.Combine(Min, Max);
    }

    /// <summary>A latitude/longitude rectangle: north-west corner and size in degrees.</summary>
    public class LocationRect
    {
        public LocationRect(Location northwest, Location southeast)
        {
            North = northwest.Latitude;
            West = northwest.Longitude;
            South = southeast.Latitude;
            East = southeast.Longitude;
        }

        public double North { get; }
        public double West { get; }
        public double South { get; }
        public double East { get; }

        public Location Center => new Location((North + South) / 2, (West + East) / 2);

        public RadMap MapControl { get; set; }

        /// <summary>The deepest zoom level (tile pyramid: 360° / 2^level per tile) that still shows the whole rectangle.</summary>
        public int ZoomLevel
        {
            get
            {
                double span = Math.Max(Math.Abs(East - West), Math.Abs(North - South));
                int level = span <= 0 ? 18 : (int)Math.Floor(Math.Log(360 / span, 2));
                int min = MapControl?.MinZoomLevel ?? 1;
                int max = MapControl?.MaxZoomLevel ?? 20;
                return Math.Max(min, Math.Min(max, level));
            }
        }

        public bool Contains(Location location) =>
            location.Latitude <= North && location.Latitude >= South && location.Longitude >= West && location.Longitude <= East;
    }

    public class MapProviderBase : DependencyObject
    {
    }

    public class OpenStreetMapProvider : MapProviderBase
    {
        public string StandardModeUserAgent { get; set; }
        public bool IsTileCachingEnabled { get; set; }
    }

    public static class MapLayer
    {
        public static readonly DependencyProperty LocationProperty =
            DependencyProperty.RegisterAttached("Location", typeof(Location), typeof(MapLayer));
        public static readonly DependencyProperty BaseZoomLevelProperty =
            DependencyProperty.RegisterAttached("BaseZoomLevel", typeof(double), typeof(MapLayer), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty ZoomRangeProperty =
            DependencyProperty.RegisterAttached("ZoomRange", typeof(ZoomRange), typeof(MapLayer));

        public static Location GetLocation(DependencyObject element) => (Location)element.GetValue(LocationProperty);
        public static void SetLocation(DependencyObject element, Location value) => element.SetValue(LocationProperty, value);
        public static double GetBaseZoomLevel(DependencyObject element) => (double)element.GetValue(BaseZoomLevelProperty);
        public static void SetBaseZoomLevel(DependencyObject element, double value) => element.SetValue(BaseZoomLevelProperty, value);
        public static ZoomRange GetZoomRange(DependencyObject element) => (ZoomRange)element.GetValue(ZoomRangeProperty);
        public static void SetZoomRange(DependencyObject element, ZoomRange value) => element.SetValue(ZoomRangeProperty, value);
    }

    public class InformationLayer : ItemsControl
    {
        /// <summary>The rectangle around the locations of the given items (items that are Locations, or elements placed with MapLayer.Location).</summary>
        public LocationRect GetBestView(IEnumerable<object> items)
        {
            var locations = items.Select(item => item switch
            {
                Location location => (Location?)location,
                DependencyObject element when element.ReadLocalValue(MapLayer.LocationProperty) != DependencyProperty.UnsetValue => MapLayer.GetLocation(element),
                _ => (ItemContainerGenerator.ContainerFromItem(item) is DependencyObject container
                      && container.ReadLocalValue(MapLayer.LocationProperty) != DependencyProperty.UnsetValue)
                        ? MapLayer.GetLocation(container) : null,
            }).Where(l => l.HasValue).Select(l => l.Value).ToList();
            if (locations.Count == 0) return new LocationRect(default, default);
            return new LocationRect(
                new Location(locations.Max(l => l.Latitude), locations.Min(l => l.Longitude)),
                new Location(locations.Min(l => l.Latitude), locations.Max(l => l.Longitude)));
        }
    }

    public class MapMouseRoutedEventArgs : RadRoutedEventArgs
    {
        public Location Location { get; set; }
    }

    public delegate void MapMouseRoutedEventHandler(object sender, MapMouseRoutedEventArgs e);

    public class BreadcrumbControl : Control
    {
        public static readonly DependencyProperty UseDropShadowsProperty =
            DependencyProperty.Register(nameof(UseDropShadows), typeof(bool), typeof(BreadcrumbControl));

        public bool UseDropShadows { get => (bool)GetValue(UseDropShadowsProperty); set => SetValue(UseDropShadowsProperty, value); }
    }
}

namespace Telerik.Windows.Controls
{
    using Telerik.Windows.Controls.Map;

    public class RadMap : ItemsControl
    {
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register(nameof(Center), typeof(Location), typeof(RadMap),
                new PropertyMetadata(default(Location), (d, e) => ((RadMap)d).CenterChanged?.Invoke(d, EventArgs.Empty)));
        /// <summary>
        /// No coercion here: ZoomLevel keeps any value, even outside MinZoomLevel to MaxZoomLevel,
        /// whereas Telerik's RadMap holds it within that range.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty =
            DependencyProperty.Register(nameof(ZoomLevel), typeof(int), typeof(RadMap), new PropertyMetadata(1));
        public static readonly DependencyProperty MinZoomLevelProperty =
            DependencyProperty.Register(nameof(MinZoomLevel), typeof(int), typeof(RadMap), new PropertyMetadata(1));
        public static readonly DependencyProperty MaxZoomLevelProperty =
            DependencyProperty.Register(nameof(MaxZoomLevel), typeof(int), typeof(RadMap), new PropertyMetadata(20));
        /// <summary>
        /// Only stored: this stub draws no tiles and requests nothing, while Telerik's RadMap
        /// renders tiles from its provider.
        /// </summary>
        public static readonly DependencyProperty ProviderProperty =
            DependencyProperty.Register(nameof(Provider), typeof(MapProviderBase), typeof(RadMap));
        public static readonly DependencyProperty UseDropShadowsProperty =
            DependencyProperty.Register(nameof(UseDropShadows), typeof(bool), typeof(RadMap));

        /// <summary>
        /// Nothing in this stub raises ZoomingFinished or MapMouseClick, whereas Telerik raises
        /// them when a zoom ends and when the map is clicked.
        /// </summary>
        public static readonly RoutedEvent ZoomingFinishedEvent =
            EventManager.RegisterRoutedEvent("ZoomingFinished", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadMap));
        public static readonly RoutedEvent MapMouseClickEvent =
            EventManager.RegisterRoutedEvent("MapMouseClick", RoutingStrategy.Bubble, typeof(MapMouseRoutedEventHandler), typeof(RadMap));

        public Location Center { get => (Location)GetValue(CenterProperty); set => SetValue(CenterProperty, value); }
        public int ZoomLevel { get => (int)GetValue(ZoomLevelProperty); set => SetValue(ZoomLevelProperty, value); }
        public int MinZoomLevel { get => (int)GetValue(MinZoomLevelProperty); set => SetValue(MinZoomLevelProperty, value); }
        public int MaxZoomLevel { get => (int)GetValue(MaxZoomLevelProperty); set => SetValue(MaxZoomLevelProperty, value); }
        public MapProviderBase Provider { get => (MapProviderBase)GetValue(ProviderProperty); set => SetValue(ProviderProperty, value); }
        public bool UseDropShadows { get => (bool)GetValue(UseDropShadowsProperty); set => SetValue(UseDropShadowsProperty, value); }

        /// <summary>The area the map shows: a tile at zoom level z spans 360° / 2^z, the view is ActualWidth/256 tiles wide.</summary>
        public LocationRect LocationRect
        {
            get
            {
                // Flat scale: latitude uses the same degrees per pixel as longitude, with none of
                // the Mercator stretch Telerik's map applies. At zoom 1 and 512×256 pixels this
                // gives 360/512 degrees per pixel, so 180° each side of Center across and 90° up
                // and down.
                double degreesPerPixel = 360.0 / (256 * Math.Pow(2, ZoomLevel));
                double halfWidth = ActualWidth * degreesPerPixel / 2;
                double halfHeight = ActualHeight * degreesPerPixel / 2;
                return new LocationRect(
                    new Location(Center.Latitude + halfHeight, Center.Longitude - halfWidth),
                    new Location(Center.Latitude - halfHeight, Center.Longitude + halfWidth)) { MapControl = this };
            }
        }

        public event EventHandler CenterChanged;
        public event RoutedEventHandler ZoomingFinished { add => AddHandler(ZoomingFinishedEvent, value); remove => RemoveHandler(ZoomingFinishedEvent, value); }
        public event MapMouseRoutedEventHandler MapMouseClick { add => AddHandler(MapMouseClickEvent, value); remove => RemoveHandler(MapMouseClickEvent, value); }
    }
}
