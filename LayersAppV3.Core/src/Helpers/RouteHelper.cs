using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms.GoogleMaps;

namespace LayersAppV3.Core.Helpers
{
    public static class RouteHelper
    {
        /// <summary>
        /// Encodes positions in the encoded polyline format that EncodedPointsDecriptor reads
        /// back: per point the latitude and longitude change since the previous point, in units of
        /// 1E-5 degree, written as 5-bit chunks offset by 63 with 0x20 marking that more follow.
        /// </summary>
        public static string Encode(IList<Position> positions)
        {
            var encoded = new StringBuilder();
            long previousLat = 0, previousLng = 0;

            foreach (var position in positions)
            {
                var lat = (long)Math.Round(position.Latitude * 1E5);
                var lng = (long)Math.Round(position.Longitude * 1E5);

                EncodeValue(lat - previousLat, encoded);
                EncodeValue(lng - previousLng, encoded);

                previousLat = lat;
                previousLng = lng;
            }

            return encoded.ToString();
        }

        /// <summary>
        /// The sign goes in the low bit: the value is shifted left and inverted when negative.
        /// </summary>
        private static void EncodeValue(long value, StringBuilder encoded)
        {
            var shifted = value < 0 ? ~(value << 1) : value << 1;

            while (shifted >= 0x20)
            {
                encoded.Append((char)((0x20 | (shifted & 0x1f)) + 63));
                shifted >>= 5;
            }

            encoded.Append((char)(shifted + 63));
        }
    }
}
