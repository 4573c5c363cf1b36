/*
 * Binds only the routes, and each route's overview_polyline, from a Google Directions JSON reply.
 * Points stays as the encoded polyline string, and each key is declared for both Newtonsoft.Json
 * and System.Text.Json.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace LayersDTO
{
    public class Location
    {
        [JsonProperty("lat")]
        [JsonPropertyName("lat")]
        public double Latitude { get; set; }

        [JsonProperty("lng")]
        [JsonPropertyName("lng")]
        public double Longitude { get; set; }

        /// <summary>
        /// Writes "lat,lng" with the invariant culture, so the decimal mark is always a dot and the
        /// comma only separates the two numbers. For example, 52.1 and 5.3 become two numbers with
        /// 29 decimal places each, joined by one comma.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1}", Latitude.ToString("0.00000000000000000000000000000", System.Globalization.CultureInfo.InvariantCulture), Longitude.ToString("0.00000000000000000000000000000", System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    public class OverviewPolyline
    {
        [JsonProperty("points")]
        [JsonPropertyName("points")]
        public string Points { get; set; }
    }

    public class RouteGoogle
    {
        [JsonProperty("overview_polyline")]
        [JsonPropertyName("overview_polyline")]
        public OverviewPolyline OverviewPolyline { get; set; }
    }

    public class GoogleDirectionClass
    {
        [JsonProperty("routes")]
        [JsonPropertyName("routes")]
        public List<RouteGoogle> Routes { get; set; }
    }
}
