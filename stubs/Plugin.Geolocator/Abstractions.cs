// Stand-in for the Plugin.Geolocator package (not served here): the geolocator interface, the
// position types and the distance helpers the app calls.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        bool IsListening { get; }

        event EventHandler<PositionEventArgs> PositionChanged;

        Task<Position> GetLastKnownLocationAsync();
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double distanceFilter, bool includeHeading = false);
        Task<bool> StopListeningAsync();
    }

    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>Accuracy of the fix in metres.</summary>
        public double Accuracy { get; set; }

        /// <summary>Direction of travel in degrees from north.</summary>
        public double Heading { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public class GeolocationException : Exception
    {
        /// <summary>
        /// This stub builds the exception from a message, whereas the package builds it from a
        /// GeolocationError and exposes that as Error.
        /// </summary>
        public GeolocationException(string message) : base(message)
        {
        }
    }

    public static class GeolocatorUtils
    {
        public enum DistanceUnits
        {
            Kilometers
        }

        private const double EarthRadiusKilometers = 6371.0;

        /// <summary>Great-circle distance by the haversine formula.</summary>
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            double dLat = ToRadians(latitudeEnd - latitudeStart);
            double dLon = ToRadians(longitudeEnd - longitudeStart);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRadians(latitudeStart)) * Math.Cos(ToRadians(latitudeEnd)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // The units argument is ignored and the result is always kilometres; the package's
            // enum also has Miles, which it converts to.
            return EarthRadiusKilometers * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        public static double CalculateDistance(this Position position, Position positionEnd, DistanceUnits units) =>
            CalculateDistance(position.Latitude, position.Longitude, positionEnd.Latitude, positionEnd.Longitude, units);

        internal static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    }
}
