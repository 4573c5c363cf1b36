/*
 * Binds an openrouteservice directions reply in GeoJSON form through Newtonsoft.Json, with every
 * key written in lower case. The root holds features, a bounding box and metadata. Each feature
 * holds its own box, properties and a line geometry. The properties split the trip into segments
 * of steps plus one summary, and the metadata echoes the query and engine details.
 */
using System;
using System.Collections.Generic;

namespace LayersDTO;

public class OpenRouteServiceObject
{
        [Newtonsoft.Json.JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "features")]
        public List<FeatureServiceObject> Features { get; set; }

        /// <summary>
        /// Per GeoJSON, the minimums of each axis come first and then the maximums: four numbers
        /// for flat positions, six when heights are present.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "bbox")]
        public List<double> Bbox { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "metadata")]
        public Metadata Metadata { get; set; }
}

public class FeatureServiceObject
{
        [Newtonsoft.Json.JsonProperty(PropertyName = "bbox")]
        public List<double> Bbox { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// A fixed class, not a free dictionary, so keys it does not declare are dropped under
        /// Newtonsoft's default settings.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "properties")]
        public Properties Properties { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "geometry")]
        public GeometryServiceObject Geometry { get; set; }
}

public class GeometryServiceObject
{
    /// <summary>
    /// One inner list per position, so this shape fits a line; a flat Point array or a deeper
    /// Polygon array would not bind.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(PropertyName = "coordinates")]
    public List<List<double>> Coordinates { get; set; }
}

public class Properties
{
        [Newtonsoft.Json.JsonProperty(PropertyName = "segments")]
        public List<Segment> Segments { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "summary")]
        public Summary Summary { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "way_points")]
        public List<long> WayPoints { get; set; }
}

/// <summary>
/// Segment, Step and Summary each carry a distance and duration pair of doubles; Summary appears
/// once per feature, while segments and their steps are lists.
/// </summary>
public class Segment
{
        [Newtonsoft.Json.JsonProperty(PropertyName = "distance")]
        public double Distance { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "duration")]
        public double Duration { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "steps")]
        public List<Step> Steps { get; set; }
}

public class Step
{
        [Newtonsoft.Json.JsonProperty(PropertyName = "distance")]
        public double Distance { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "duration")]
        public double Duration { get; set; }

        /// <summary>
        /// A numeric code kept as long; Instruction holds the readable text.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "type")]
        public long Type { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "instruction")]
        public string Instruction { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "way_points")]
        public List<long> WayPoints { get; set; }
}

public class Summary
{
        [Newtonsoft.Json.JsonProperty(PropertyName = "distance")]
        public double Distance { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "duration")]
        public double Duration { get; set; }
}

public class Metadata
{
        [Newtonsoft.Json.JsonProperty(PropertyName = "attribution")]
        public string Attribution { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "service")]
        public string Service { get; set; }

        /// <summary>
        /// Kept as long, so values beyond the int range still bind; an int property would make
        /// Newtonsoft throw on them.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "timestamp")]
        public long Timestamp { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "query")]
        public Query Query { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "engine")]
        public Engine Engine { get; set; }
}

public class Engine
{
        [Newtonsoft.Json.JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// Parsed from the JSON date text into a DateTimeOffset; text that is not a date makes
        /// deserializing fail.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "build_date")]
        public DateTimeOffset BuildDate { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "graph_date")]
        public DateTimeOffset GraphDate { get; set; }
}

public class Query
{
        /// <summary>
        /// The request positions echoed back, nested the same way as the feature geometry.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "coordinates")]
        public List<List<double>> Coordinates { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "profile")]
        public string Profile { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "format")]
        public string Format { get; set; }
}
