// Stand-in for the Xamarin.Forms.GoogleMaps package (not served here): a latitude/longitude pair and a length.
using System;

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => $"{Latitude}, {Longitude}";
    }

    public struct Distance
    {
        // Mean earth radius; one degree of latitude is pi * R / 180 metres.
        internal const double EarthRadiusMeters = 6371008.8;
        internal const double MetersPerDegree = Math.PI * EarthRadiusMeters / 180;

        Distance(double meters) => Meters = meters;

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }
}
