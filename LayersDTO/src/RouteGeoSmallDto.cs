/*
 * Route points only, read from the geometry key as arrays of numbers by either serializer.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using LayersDTO;
using Newtonsoft.Json;

namespace LayersDTO
{
    public class RouteGeoSmallDto
    {
        [JsonProperty(PropertyName = "geometry")]
        [JsonPropertyName("geometry")]
        public List<double[]> RouteGeojson { get; set; }
    }
}
