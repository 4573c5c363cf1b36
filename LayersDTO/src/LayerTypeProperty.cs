/*
 * Three booleans, one each for Route, Game and Event.
 */
namespace LayersDTO;

public class LayerTypeProperty
{
    #region Properties

    public bool Route { get; set; }
    
    public bool Game { get; set; }
    
    public bool Event { get; set; }
    #endregion
}
