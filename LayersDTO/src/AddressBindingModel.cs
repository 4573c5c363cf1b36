/*
 * Postal address bound from JSON. Each property declares the same key for both Newtonsoft.Json and
 * System.Text.Json, so either serializer reads and writes Street, HouseNumber, ZipCode and City
 * under identical names.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using Cyritra.Translate.Attributes;

namespace LayersDTO;

public class AddressBindingModel
{

    #region Properties

    [JsonProperty("Street")]
    [JsonPropertyName("Street")]
    public string Street { get; set; }

    [JsonProperty("HouseNumber")]
    [JsonPropertyName("HouseNumber")]
    public string HouseNumber { get; set; }

    [JsonProperty("ZipCode")]
    [JsonPropertyName("ZipCode")]
    public string ZipCode { get; set; }

    [JsonProperty("City")]
    [JsonPropertyName("City")]
    public string City { get; set; }

    #endregion
}
