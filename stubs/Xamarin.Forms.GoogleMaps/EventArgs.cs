// Stand-in for the Xamarin.Forms.GoogleMaps package (not served here): the arguments of the map's events.
using System;

namespace Xamarin.Forms.GoogleMaps
{
    public sealed class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin pin) => Pin = pin;

        public Pin Pin { get; }
    }

    public sealed class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position point) => Point = point;

        public Position Point { get; }
    }

    public sealed class CameraMovingEventArgs : EventArgs
    {
        public CameraMovingEventArgs(CameraPosition position) => Position = position;

        public CameraPosition Position { get; }
    }

    public sealed class CameraIdledEventArgs : EventArgs
    {
    }
}
