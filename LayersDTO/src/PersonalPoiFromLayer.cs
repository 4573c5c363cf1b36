namespace LayersDTO;

/// <summary>
///     A personal poi is pretty much the same as a normal poi.
///     Except that different from the normal Poi a personal Poi has a translateTarget
///     And belongs to a user directly and not to a layer.
/// </summary>
public class PersonalPoiFromLayer : Poi
{
    #region Properties

    /// <summary>
    ///     In this case layerPoi has the same role as the ParentId in Poi.
    /// </summary>
    public string LayerPoiId { get; set; }

    #endregion
}
