/*
 * Maps a GeoJSON feature collection for Newtonsoft.Json: the collection and its Crs, then each
 * Feature's FeatureProperties and point Geometry, with JSON keys that differ from the C# names.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LayersDTO;

public class GeoJson
{
    public string Type { get; set; }
    public string Name { get; set; }
    public Crs Crs { get; set; }
    public List<Feature> Features { get; set; }
}

public class Crs
{
    public string Type { get; set; }
    public CrsProperties Properties { get; set; }
}

public class CrsProperties
{
    public string Name { get; set; }
}

public class Feature
{
    public string Type { get; set; }
    public FeatureProperties Properties { get; set; }
    public Geometry Geometry { get; set; }
}

public class Geometry
{
    public string Type { get; set; }
    /// <summary>
    /// A flat list holds a single point, so nested line or polygon arrays will not bind.
    /// </summary>
    public List<double> Coordinates { get; set; }
}

public class FeatureProperties
{
    [JsonProperty(PropertyName = "Knooppuntnr")]
    public string NodeNumber { get; set; }

    /// <summary>
    /// Private and write-only, so the key knooppuntnummer also fills NodeNumber but is never
    /// written out; if both keys appear, the later one wins.
    /// </summary>
    [JsonProperty("knooppuntnummer")]
    private string OtherNodeNumberName { set => NodeNumber = value; }
    [JsonProperty(PropertyName = "Regio")]
    public string Region { get; set; }
    [JsonProperty(PropertyName = "Provincie")]
    public string Province { get; set; }
    [JsonProperty(PropertyName = "SoortKnooppunt")]
    public string NodeType { get; set; }
    [JsonProperty(PropertyName = "Puntid")]
    public long NodeId { get; set; }
}
