using System.Collections.Generic;

namespace LayersDTO;

/// <summary>
///     A personal poi request a similar to a regular personal poi, except that it only has a category name instead of a category object.
///     This is because in a personal poi request category is not required.
/// </summary>
public class PersonalPoiRequest : PersonalPoi
{
    #region Properties

    /// <summary>
    /// Raw file contents uploaded with the request. They are separate from any URL fields.
    /// </summary>
    public List<byte[]> Binaries { get; set; }

    #endregion
}
