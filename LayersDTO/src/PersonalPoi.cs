namespace LayersDTO;

/// <summary>
///     A personal poi is pretty much the same as a normal poi.
///     Except that different from the normal Poi a personal Poi has a translateTarget
///     And belongs to a user directly and not to a layer.
/// </summary>
public class PersonalPoi : Poi
{
    #region Properties

    /// <summary>
    ///     The target language that the text of a personal poi is translated to
    /// </summary>
    public string TranslateTargetLanguage { get; set; }

    #endregion
}
