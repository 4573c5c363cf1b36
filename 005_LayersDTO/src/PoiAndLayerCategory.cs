namespace LayersDTO;

/// <summary>
/// Shared by POIs and layers. IsPoiSet and IsLayerSet say which of the two use it.
/// </summary>
public class PoiAndLayerCategory
{

    #region Properties

    public int Id { get; set; }

    /// <summary>
    /// Newtonsoft uses camelCase keys here, but Id keeps its default name.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
    public string Name { get; set; }

    [Newtonsoft.Json.JsonProperty(PropertyName = "poiUrl")]
    public string PoiUrl { get; set; }

    [Newtonsoft.Json.JsonProperty(PropertyName = "poiSelectedUrl")]
    public string PoiSelectedUrl { get; set; }

    [Newtonsoft.Json.JsonProperty(PropertyName = "isPoiSet")]
    public bool IsPoiSet { get; set; }

    [Newtonsoft.Json.JsonProperty(PropertyName = "isLayerSet")]
    public bool IsLayerSet { get; set; }

    #endregion
}
