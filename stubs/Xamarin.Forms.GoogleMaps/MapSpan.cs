// Stand-in for the Xamarin.Forms.GoogleMaps package (not served here): a map region and a lat/lng box, on a sphere.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// Keeps a region as a centre plus spans in degrees, capped at 180 and 360. FromCenterAndRadius
    /// doubles the radius in degrees of latitude (1000 m gives about 0.018) and divides by the
    /// cosine of the centre latitude to get the longitude span.
    /// </summary>
    public sealed class MapSpan
    {
        internal MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(latitudeDegrees, 180);
            LongitudeDegrees = Math.Min(longitudeDegrees, 360);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        /// <summary>The region that reaches <paramref name="radius"/> from the centre to the north, south, east and west.</summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Meters / Distance.MetersPerDegree;
            var longitudeDegrees = latitudeDegrees / Math.Cos(center.Latitude * Math.PI / 180);
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }

        public Bounds ToBounds() => new Bounds(
            new Position(Center.Latitude - LatitudeDegrees / 2, Center.Longitude - LongitudeDegrees / 2),
            new Position(Center.Latitude + LatitudeDegrees / 2, Center.Longitude + LongitudeDegrees / 2));

        public override string ToString() => $"{Center} ({LatitudeDegrees:0.#####} x {LongitudeDegrees:0.#####} deg)";
    }

    public sealed class Bounds
    {
        public Bounds(Position southWest, Position northEast)
        {
            SouthWest = southWest;
            NorthEast = northEast;
        }

        public Position SouthWest { get; }
        public Position NorthEast { get; }

        internal Position Center => new Position((SouthWest.Latitude + NorthEast.Latitude) / 2, (SouthWest.Longitude + NorthEast.Longitude) / 2);

        public static Bounds FromPositions(IEnumerable<Position> positions)
        {
            var list = positions.ToList();
            return new Bounds(
                new Position(list.Min(p => p.Latitude), list.Min(p => p.Longitude)),
                new Position(list.Max(p => p.Latitude), list.Max(p => p.Longitude)));
        }

        public bool Contains(Position position) =>
            position.Latitude >= SouthWest.Latitude && position.Latitude <= NorthEast.Latitude &&
            position.Longitude >= SouthWest.Longitude && position.Longitude <= NorthEast.Longitude;
    }
}
