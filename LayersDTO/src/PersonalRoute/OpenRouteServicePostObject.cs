/*
 * Newtonsoft.Json binding classes for an OpenRouteService directions response. The root holds
 * routes, a bounding box and metadata. Each route has a summary, segments made of steps, an
 * encoded geometry string and way points, and the metadata records the query and the engine. Each
 * JsonProperty string maps a JSON key to its C# property, so a C# property can be renamed freely,
 * but changing the attribute string breaks binding.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LayersDTO.PersonalRoute
{
    public class OpenRouteServicePostObject
    {
        /// <summary>
        /// Keys absent from the JSON leave properties at their defaults: 0 for numbers and null for
        /// lists and objects.
        /// </summary>
        [JsonProperty("routes")]
        public List<RouteObject> Routes { get; set; }

        /// <summary>
        /// Bbox is a flat list of numbers; its length and order come from the response, not from
        /// this class.
        /// </summary>
        [JsonProperty("bbox")]
        public List<double> Bbox { get; set; }

        [JsonProperty("metadata")]
        public Metadata Metadata { get; set; }

     }

    public class Metadata
    {
        [JsonProperty("attribution")]
        public string Attribution { get; set; }

        [JsonProperty("service")]
        public string Service { get; set; }

        /// <summary>
        /// Timestamp is kept as a raw long; no unit conversion happens here.
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty("query")]
        public Query Query { get; set; }

        [JsonProperty("engine")]
        public Engine Engine { get; set; }
    }

    public class Engine
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Newtonsoft parses these date strings into DateTimeOffset values that keep the offset
        /// they carry.
        /// </summary>
        [JsonProperty("build_date")]
        public System.DateTimeOffset BuildDate { get; set; }

        [JsonProperty("graph_date")]
        public System.DateTimeOffset GraphDate { get; set; }
    }

    public class Query
    {
        [JsonProperty("coordinates")]
        public List<List<double>> Coordinates { get; set; }

        [JsonProperty("profile")]
        public string Profile { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }
    }

    public class RouteObject
    {
        [JsonProperty("summary")]
        public Summary Summary { get; set; }

        [JsonProperty("segments")]
        public List<Segment> Segments { get; set; }

        [JsonProperty("bbox")]
        public List<double> Bbox { get; set; }

        [JsonProperty("geometry")]
        public string Geometry { get; set; }

        [JsonProperty("way_points")]
        public List<long> WayPoints { get; set; }
    }

    /// <summary>
    /// Segment is also the element type of CoordinatesPersonalRoute.Segments, so changing it
    /// changes that shape too.
    /// </summary>
    public class Segment
    {
        [JsonProperty("distance")]
        public double Distance { get; set; }

        [JsonProperty("duration")]
        public double Duration { get; set; }

        [JsonProperty("steps")]
        public List<Step> Steps { get; set; }
    }

    public class Step
    {
        [JsonProperty("distance")]
        public double Distance { get; set; }

        [JsonProperty("duration")]
        public double Duration { get; set; }

        /// <summary>
        /// The step type is a plain number rather than an enum, so unlisted values still
        /// deserialize.
        /// </summary>
        [JsonProperty("type")]
        public long Type { get; set; }

        [JsonProperty("instruction")]
        public string Instruction { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("way_points")]
        public List<long> WayPoints { get; set; }
    }

    public class Summary
    {
        [JsonProperty("distance")]
        public double Distance { get; set; }

        [JsonProperty("duration")]
        public double Duration { get; set; }
    }
}
