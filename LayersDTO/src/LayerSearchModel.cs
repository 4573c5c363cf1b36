/*
 * Layer search criteria: categories, route, game and event switches, text, an optional date, app
 * and profile type, a place with range or the current position, paging, sort, layer ids, optional
 * length bounds and tags.
 */
using System;
using System.Collections.Generic;

namespace LayersDTO;

public class LayerSearchModel
{
    #region Properties

    public List<PoiAndLayerCategory> Categories { get; set; }
    public LayerTypeProperty LayerTypes { get; set; }
    public string SearchDescription { get; set; }
    public DateTime? When { get; set; }
    public FilteringLayerType FilteringLayerType { get; set; }
    public ProfileType ProfileType { get; set; }
    public bool ShowEducationLayers { get; set; }
    public Position Where { get; set; }
    public int Range { get; set; }

    public bool UseCurrentPosition { get; set; }
    public int Page { get; set; }
    public string Sort { get; set; }
    public List<string> LayerFilter { get; set; }
    /// <summary>
    /// These bounds are nullable, so a missing bound can be told apart from a bound of 0.
    /// </summary>
    public int? MinimumRouteLength { get; set; }
    public int? MaximumRouteLength { get; set; }
    public List<string> Tags { get; set; }

    #endregion
}
