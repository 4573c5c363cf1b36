// Stand-in for Xamarin.Essentials (its served build only throws): Location and its haversine
// distance.
using System;

namespace Xamarin.Essentials
{
    public enum DistanceUnits
    {
        Kilometers
    }

    public class Location
    {
        private const double EarthRadiusKilometers = 6371.0;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>Great-circle distance by the haversine formula.</summary>
        public double CalculateDistance(Location locationEnd, DistanceUnits units)
        {
            double dLat = ToRadians(locationEnd.Latitude - Latitude);
            double dLon = ToRadians(locationEnd.Longitude - Longitude);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRadians(Latitude)) * Math.Cos(ToRadians(locationEnd.Latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // The units argument is ignored and kilometres are always returned; Xamarin.Essentials
            // also offers DistanceUnits.Miles and converts for it.
            return EarthRadiusKilometers * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    }
}
