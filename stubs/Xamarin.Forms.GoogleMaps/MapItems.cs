// Stand-in for the Xamarin.Forms.GoogleMaps package (not served here): what a map shows (pins, lines, circles, icons, style, type).
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Forms.GoogleMaps
{
    public enum MapType
    {
        Street,
        Hybrid
    }

    public sealed class MapStyle
    {
        MapStyle(string jsonStyle) => JsonStyle = jsonStyle;

        public string JsonStyle { get; }

        public static MapStyle FromJson(string json) => new MapStyle(json);
    }

    /// <summary>A pin image, kept as given: a stream of image bytes or a view to be drawn.</summary>
    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(Stream stream, View view)
        {
            Stream = stream;
            View = view;
        }

        public Stream Stream { get; }
        public View View { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromStream(Stream stream) => new BitmapDescriptor(stream, null);
        public static BitmapDescriptor FromView(View view) => new BitmapDescriptor(null, view);
    }

    public class Pin
    {
        public Position Position { get; set; }
        public string Label { get; set; }
        public object Tag { get; set; }
        public BitmapDescriptor Icon { get; set; }
        public int ZIndex { get; set; }
        /// <summary>Degrees clockwise that the icon is turned.</summary>
        public float Rotation { get; set; }
    }

    public class Polyline
    {
        public IList<Position> Positions { get; } = new List<Position>();
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
        public object Tag { get; set; }
    }

    public class Circle
    {
        public Position Center { get; set; }
        public Distance Radius { get; set; }
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
        public Color FillColor { get; set; }
        public bool IsClickable { get; set; }
    }

    public sealed class UiSettings
    {
        public bool ZoomControlsEnabled { get; set; } = true;
        public bool CompassEnabled { get; set; } = true;
    }
}
