/*
 * Holds a Poi before and after a change.
 */
namespace LayersDTO;

public class NewPoiStateModel
{
    public Poi OldState { get; set; }
    public Poi NewState { get; set; }
}
