/*
 * Decodes a string in the encoded-polyline format into locations. Each point is two
 * variable-length signed deltas, latitude then longitude, which are added to running totals and
 * scaled by 1e5.
 */
using System;
using System.Collections.Generic;
using LayersDTO;

namespace LayersAppV3.Core.Utilities
{
    public static class EncodedPointsDecriptor
    {
        public static IEnumerable<Location> FnDecodePolylinePoints(string encodedPoints)
        {
            // Null or empty input gives null, not an empty sequence.
            if (string.IsNullOrEmpty(encodedPoints))
                return null;

            var poly = new List<Location>();
            char[] polylinechars = encodedPoints.ToCharArray();
            int index = 0;

            int lat = 0, lng = 0;

            while (index < polylinechars.Length)
            {
                int result, processedResults = 0, shift = 0;

                do
                {
                    // Each char minus 63 is a 5-bit chunk, least significant first; bit 0x20 means
                    // more chunks follow.
                    result = polylinechars[index++] - 63;
                    processedResults |= (result & 0x1f) << shift;
                    shift += 5;
                } while (result >= 0x20 && index < polylinechars.Length);

                // Input that ends inside or right after a latitude stops decoding, so no point
                // without a longitude is added.
                if (index >= polylinechars.Length)
                    break;

                // Zigzag sign: odd values are negative, e.g. 3 gives ~1 = -2 and 4 gives 2.
                lat += (processedResults & 1) == 1 ? ~(processedResults >> 1) : (processedResults >> 1);

                processedResults = 0;
                shift = 0;
                do
                {
                    result = polylinechars[index++] - 63;
                    processedResults |= (result & 0x1f) << shift;
                    shift += 5;
                } while (result >= 0x20 && index < polylinechars.Length);

                // A longitude cut off mid-value is dropped; one that ends exactly on the last char
                // still yields a point.
                if (index >= polylinechars.Length && result >= 0x20)
                    break;

                lng += (processedResults & 1) == 1 ? ~(processedResults >> 1) : (processedResults >> 1);

                Location location = new Location();
                // Totals are in units of 1e-5 degrees, e.g. 5210733 becomes 52.10733.
                location.Latitude = Convert.ToDouble(lat) / 1E5;
                location.Longitude = Convert.ToDouble(lng) / 1E5;
                poly.Add(location);
            }
            return poly;
        }
    }
}
