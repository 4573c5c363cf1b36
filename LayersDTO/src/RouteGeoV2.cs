/*
 * Route as a GeoJSON-like feature: an id, a type, the Geometry class shared with GeoJson.cs, and
 * GeoProperties with person id, texts, image files, translate language, route image URL and its
 * POIs.
 */
using System;
using System.Collections.Generic;

namespace LayersDTO;

public class RouteGeoV2
{
    public string Id { get; set; }
    public string Type { get; set; }
    public GeoProperties Properties { get; set; }
    public Geometry Geometry { get; set; }
}

public class GeoProperties
{
    public string PersonId { get; set; }
    public string Name { get; set; }
    public string ShortDescription { get; set; }
    public string Description { get; set; }

    public string ImageFile { get; set; }

    public string OfflineImageFile { get; set; }

    public string TranslateTargetLanguage { get; set; }

    public string RouteImageUrl { get; set; }
    public List<PoiModel> PoiList { get; set; }
}
