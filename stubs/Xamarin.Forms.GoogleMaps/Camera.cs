// Stand-in for the Xamarin.Forms.GoogleMaps package (not served here): camera positions and the updates that move a map's camera.
namespace Xamarin.Forms.GoogleMaps
{
    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom, double bearing = 0)
        {
            Target = target;
            Zoom = zoom;
            Bearing = bearing;
        }

        public Position Target { get; }
        public double Zoom { get; }
        public double Bearing { get; }

        public override string ToString() => $"{Target} zoom {Zoom:0.##} bearing {Bearing:0.#}";
    }

    /// <summary>A camera move, worked out by the map it is applied to (it needs the map's camera and size).</summary>
    public sealed class CameraUpdate
    {
        internal Position? Position { get; init; }
        internal CameraPosition CameraPosition { get; init; }
        internal Bounds Bounds { get; init; }
        internal int Padding { get; init; }
    }

    public static class CameraUpdateFactory
    {
        /// <summary>Centres on the position, keeping zoom and bearing.</summary>
        public static CameraUpdate NewPosition(Position position) => new CameraUpdate { Position = position };

        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate { CameraPosition = cameraPosition };

        /// <summary>Fits the bounds inside the map, less <paramref name="padding"/> on each side.</summary>
        public static CameraUpdate NewBounds(Bounds bounds, int padding) => new CameraUpdate { Bounds = bounds, Padding = padding };
    }
}
