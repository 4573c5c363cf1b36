/*
 * Base route fields that Layer extends: texts, a Published flag, image and route JSON URLs, a user
 * id, timestamps, a length in meters and RouteNodePoi entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using LayersDTO;
using Newtonsoft.Json;
using Cyritra.Translate.Attributes;

namespace LayersDTO;

public class GeneralRouteData
{
    #region Properties

    public string Id { get; set; }
    /// <summary>
    /// [Translate] is a bare marker attribute; it singles out these three texts for any code that
    /// looks for it.
    /// </summary>
    [Translate]
    public string Name { get; set; }
    [Translate]
    public string Description { get; set; }
    [Translate]
    public string ShortDescription { get; set; }
    public bool Published { get; set; }
    public string ImageUrl { get; set; }
    public string RouteJsonUrl { get; set; }
    public DateTime Created { get; set; }
    public DateTime Updated { get; set; }
    public string UserId { get; set; }
    public int RouteLengthMeters { get; set; }
    public List<RouteNodePoi> RouteNodePois { get; set; }

    #endregion
}
