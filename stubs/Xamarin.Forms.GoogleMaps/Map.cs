// Stand-in for the Xamarin.Forms.GoogleMaps package (not served here): the map view. Nothing is drawn; the map keeps
// its pins, lines, circles, type, style, camera and visible region, moves its camera when asked and raises its events.
// The phone stand-in plays the user's touches through SendPinClicked and SendMapClicked.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.GoogleMaps
{
    public class Map : View
    {
        // Web-mercator maps are 256 * 2^zoom units wide; a map not laid out yet is taken as a phone screen.
        const double TileSize = 256, DefaultWidth = 360, DefaultHeight = 640, MinZoom = 2, MaxZoom = 21;

        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty MapStyleProperty =
            BindableProperty.Create(nameof(MapStyle), typeof(MapStyle), typeof(Map));

        public static readonly BindableProperty MyLocationEnabledProperty =
            BindableProperty.Create(nameof(MyLocationEnabled), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty HasZoomEnabledProperty =
            BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);

        /// <summary>Flows from the map to a binding source (OneWayToSource by default).</summary>
        public static readonly BindableProperty CameraPositionProperty =
            BindableProperty.Create(nameof(CameraPosition), typeof(CameraPosition), typeof(Map), null, BindingMode.OneWayToSource);

        static readonly BindablePropertyKey VisibleRegionPropertyKey =
            BindableProperty.CreateReadOnly(nameof(VisibleRegion), typeof(MapSpan), typeof(Map), null);

        public static readonly BindableProperty VisibleRegionProperty = VisibleRegionPropertyKey.BindableProperty;

        public Map()
        {
            MoveCamera(new CameraPosition(new Position(0, 0), MinZoom));
        }

        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public MapStyle MapStyle { get => (MapStyle)GetValue(MapStyleProperty); set => SetValue(MapStyleProperty, value); }
        public bool MyLocationEnabled { get => (bool)GetValue(MyLocationEnabledProperty); set => SetValue(MyLocationEnabledProperty, value); }
        public bool HasZoomEnabled { get => (bool)GetValue(HasZoomEnabledProperty); set => SetValue(HasZoomEnabledProperty, value); }
        public CameraPosition CameraPosition { get => (CameraPosition)GetValue(CameraPositionProperty); private set => SetValue(CameraPositionProperty, value); }
        public MapSpan VisibleRegion => (MapSpan)GetValue(VisibleRegionProperty);

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public IList<Polyline> Polylines { get; } = new ObservableCollection<Polyline>();
        public IList<Circle> Circles { get; } = new ObservableCollection<Circle>();
        public UiSettings UiSettings { get; } = new UiSettings();

        public event EventHandler<PinClickedEventArgs> PinClicked;
        public event EventHandler<MapClickedEventArgs> MapClicked;
        public event EventHandler<CameraMovingEventArgs> CameraMoving;
        public event EventHandler<CameraIdledEventArgs> CameraIdled;

        /// <summary>The user taps a pin.</summary>
        public void SendPinClicked(Pin pin) => PinClicked?.Invoke(this, new PinClickedEventArgs(pin));

        /// <summary>The user taps the map at a point.</summary>
        public void SendMapClicked(Position point) => MapClicked?.Invoke(this, new MapClickedEventArgs(point));

        /// <summary>Centres the camera on the region at the largest zoom that shows all of it.</summary>
        public void MoveToRegion(MapSpan region, bool animate = true)
        {
            if (region == null) return;
            var (width, height) = ViewSize();
            var zoom = ZoomToFit(region.Center.Latitude, region.LatitudeDegrees, region.LongitudeDegrees, width, height);
            MoveCamera(new CameraPosition(region.Center, zoom, CameraPosition.Bearing));
        }

        /// <summary>Moves the camera at once; the duration only matters to a drawn map.</summary>
        public Task AnimateCamera(CameraUpdate update, TimeSpan? duration = null)
        {
            var current = CameraPosition;
            if (update.CameraPosition != null)
            {
                MoveCamera(update.CameraPosition);
            }
            else if (update.Position.HasValue)
            {
                MoveCamera(new CameraPosition(update.Position.Value, current.Zoom, current.Bearing));
            }
            else
            {
                var (width, height) = ViewSize();
                var bounds = update.Bounds;
                var center = bounds.Center;
                var zoom = ZoomToFit(center.Latitude,
                    bounds.NorthEast.Latitude - bounds.SouthWest.Latitude,
                    bounds.NorthEast.Longitude - bounds.SouthWest.Longitude,
                    Math.Max(1, width - 2 * update.Padding), Math.Max(1, height - 2 * update.Padding));
                MoveCamera(new CameraPosition(center, zoom, 0));
            }
            return Task.CompletedTask;
        }

        void MoveCamera(CameraPosition camera)
        {
            var (width, height) = ViewSize();
            // Degrees shown across the view: 360 * width / (256 * 2^zoom); north-south shrinks by cos(latitude) in mercator.
            var longitudeDegrees = 360 * width / (TileSize * Math.Pow(2, camera.Zoom));
            var latitudeDegrees = 360 * height * Math.Cos(camera.Target.Latitude * Math.PI / 180) / (TileSize * Math.Pow(2, camera.Zoom));
            CameraPosition = camera;
            SetValue(VisibleRegionPropertyKey, new MapSpan(camera.Target, latitudeDegrees, longitudeDegrees));
            CameraMoving?.Invoke(this, new CameraMovingEventArgs(camera));
            CameraIdled?.Invoke(this, new CameraIdledEventArgs());
        }

        static double ZoomToFit(double latitude, double latitudeDegrees, double longitudeDegrees, double width, double height)
        {
            var byWidth = Math.Log(360 * width / (TileSize * longitudeDegrees), 2);
            var byHeight = Math.Log(360 * height * Math.Cos(latitude * Math.PI / 180) / (TileSize * latitudeDegrees), 2);
            return Math.Clamp(Math.Min(byWidth, byHeight), MinZoom, MaxZoom);
        }

        (double, double) ViewSize() => (Width > 0 ? Width : DefaultWidth, Height > 0 ? Height : DefaultHeight);
    }
}
