/*
 * PersonalPoi with an untyped route GeoJSON payload under the key routeGeojson for both
 * serializers.
 */
using System.Text.Json.Serialization;
using LayersDTO;
using Newtonsoft.Json;

namespace LayersDTO
{
    public class RouteGeo : PersonalPoi
    {
        [JsonProperty(PropertyName = "routeGeojson")]
        [JsonPropertyName("routeGeojson")]
        public object RouteGeojson { get; set; }
        /// <summary>
        /// Serializes RouteGeojson again on every read; a null payload gives the text "null".
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string RouteGeojsonString => Newtonsoft.Json.JsonConvert.SerializeObject(RouteGeojson);

    }
}
