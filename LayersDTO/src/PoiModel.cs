/*
 * POI built on GeneralPoiData, with address, offer and location texts, a Location point, parent
 * data, translations, flags, AR objects and YouTube links. JsonArray wraps any item list as a type
 * and features pair, and YoutubeInformation holds one video's link and player settings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Cyritra.Translate.Attributes;

namespace LayersDTO;

public class PoiModel : GeneralPoiData
{
    #region Properties

    public string LayerId { get; set; }
    public string WebsiteUrl { get; set; }
    public string Address { get; set; }
    /// <summary>
    /// Keeps the key ImageUrlCoin, the same as the property name, while the four texts below switch
    /// to lower-camel keys such as offerTitle.
    /// </summary>
    [JsonProperty("ImageUrlCoin")]
    public string ImageUrlCoin { get; set; }
    [Translate]
    [JsonProperty("offerTitle")]
    public string OfferTitle { get; set; }
    [Translate]
    [JsonProperty("offerDescription")]
    public string OfferDescription { get; set; }
    /// <summary>
    /// The order of the attributes does not matter; this text is marked [Translate] like the other
    /// three.
    /// </summary>
    [JsonProperty("locationTitle")]
    [Translate]
    public string LocationTitle { get; set; }
    [Translate]
    [JsonProperty("locationDescription")]
    public string LocationDescription { get; set; }
    public Location Location { get; set; }
    public string StreetName { get; set; }
    public string HouseNumber { get; set; }
    public GeneralPoiData Parent { get; set; }
    public string Locale { get; set; }
    public List<PoiTranslate> PoiTranslates { get; set; }
    public List<string> LangCodes { get; set; }
    public bool IsTranslated { get; set; }
    public bool HasCoinOffer { get; set; }
    public List<ArObjectUrl> ArObjects { get; set; }
    public bool IsInventoryCategory { get; set; }
    public List<YoutubeInformation> YoutubeLinks { get; set; }
    #endregion
}

/// <summary>
/// Lower-case property names match the GeoJSON type and features keys directly; a [JsonProperty]
/// without a name only opts them in explicitly.
/// </summary>
public class JsonArray<T>
{
    [JsonProperty]
    public string type { get; set; }
    [JsonProperty]
    public List<T> features { get; set; }
}

public class YoutubeInformation
{
    [JsonProperty]
    public string Link { get; set; }
    [JsonProperty]
    public string Orientation { get; set; }
    [JsonProperty]
    public string LandscapeBottomUrl { get; set; }

    [JsonProperty]
    public string PortraitBottomUrl { get; set; }

    [JsonProperty]
    public string BottomUrl { get; set; }

    [JsonProperty]
    public string PlayerVars { get; set; }
}
