using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LayersDTO
{
    /// <summary>
    /// Long Lat object used for google maps
    /// </summary>
    public class Position
    {
        /// <summary>
        /// Both attributes fix the JSON name, so Newtonsoft.Json and System.Text.Json produce the
        /// same keys.
        /// </summary>
        [JsonPropertyName("Longitude")]
        [JsonProperty("Longitude")]
        public double Longitude { get; set; }

        [JsonPropertyName("Latitude")]
        [JsonProperty("Latitude")]
        public double Latitude { get; set; }


    }
}
